/*
 * Drains a shared queue of MO records on a worker thread and hands each one to
 * BusinessFactory.MOBusiness.AddMOInfo. Producers enqueue records and signal a SyncEvents handle.
 * Run wakes on that signal, empties the queue, and keeps looping until Stop sets the exit event. A
 * record whose insert throws is put back on the same queue for another try.
 */
using System;
using System.Collections.Generic;
using TalveLia.SMS.SGIP;

namespace TalveLia.SMS.APPSGIP.MyThread.DataThread
{
    public class MOInfoThread : ThreadBase
    {

        // MO信息队列
        private Queue<Entity.MOInfo> _moinfoQueue = null;
        private SyncEvents _moinfoEvents = null;

        // MO消息属性
        private Entity.MOInfo _moinfoData
        {
            get
            {
                lock (((System.Collections.ICollection)_moinfoQueue).SyncRoot)
                {
                    if (_moinfoQueue.Count > 0)
                    {
                        return _moinfoQueue.Dequeue();
                    }
                }

                return null;
            }

            set
            {
                lock (((System.Collections.ICollection)_moinfoQueue).SyncRoot)
                {
                    _moinfoQueue.Enqueue(value);
                }
            }
        }

        public MOInfoThread(SyncEvents syncEvents, Queue<Entity.MOInfo> moinfoQueue)
            : base(syncEvents)
        {
            if (moinfoQueue == null)
            {
                throw new Exception("MOInfoThread参数不能为空！");
            }
            this._moinfoQueue = moinfoQueue;
        }

        public override void Stop()
        {
            if (_thread != null && (_thread.ThreadState & (System.Threading.ThreadState.Suspended | System.Threading.ThreadState.SuspendRequested)) != 0)
            {
                base.Stop();
            }
            _syncEvents.ExitThreadEvent.Set();
        }

        protected override void Run()
        {
            Entity.MOInfo moinfodata = null;

            // 等待NewItemEvent,或ExitThreadEvent消息
            while (System.Threading.WaitHandle.WaitAny(_syncEvents.EventArray) != 1)
            {
                while (true)
                {
                    // The lock is held across DealData, including its one-second retry sleep, so
                    // anything else taking _syncSuspendLogLockObject waits for each record.
                    lock (_syncSuspendLogLockObject)
                    {
                        moinfodata = _moinfoData;
                        if (moinfodata == null)
                        {
                            break;
                        }
                        DealData(moinfodata);
                    }
                }
            }

            base.Stop();
        }

        private void DealData(Entity.MOInfo moinfo)
        {
            try
            {
                BusinessFactory.MOBusiness.AddMOInfo(moinfo);
            }
            catch (Exception ex)
            {
                string msg = string.Format("记录MO数据错误:{0}", ex.Message);
                // A requeued record goes to the back of the queue and is picked up again in the
                // same drain. Starting from DBRetry 0, failures at counts 0 through 10 are
                // retried. The twelfth failure drops the record and only the error is logged.
                if (moinfo.DBRetry < 11)
                {
                    moinfo.DBRetry = moinfo.DBRetry + 1;
                    _moinfoData = moinfo;
                    System.Threading.Thread.Sleep(1000);
                }
                else
                {
                    msg = string.Format("记录MO数据错误:{0}, 操过最大操作次数，放弃数据", ex.Message);
                }
                OnMsg(msg, MsgLevel.Err);
            }
        }
    }
}
