/*
 * Writes uplink (MO) messages from a shared queue to the database through MOBusiness.AddMOInfo on
 * a background thread. The run loop waits on the thread's sync events and then drains the queue. A
 * failed write sends the message back to the tail of the queue after a one-second pause, until a
 * retry limit is reached.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using TalveLia.SMS.BusinessFactory;
using TalveLia.SMS.CMPP2;
using TalveLia.SMS.Entity;

namespace TalveLia.SMS.APPCMPP2.MyThread.DataThread
{
    /// <summary>
    /// 把上行短信转入数据库的线程，只记录post消息不用立即回相应，可以快些
    /// </summary>
    public class MOInfoThread : ThreadBase
    {
        #region 对象属性
        /// <summary>
        /// 上行短信队列
        /// </summary>
        private Queue<MOInfo> _moinfoQueue;
        /// <summary>
        /// 上行短信队列事件
        /// </summary>
        private SyncEvents _moinfoEvents;
        #endregion 

        #region 属性
        /// <summary>
        /// 上行短信队列 插入，取出操作
        /// </summary>
        private MOInfo _moinfoData
        {
            get
            {
                lock (((ICollection)_moinfoQueue).SyncRoot)
                {
                    // Returns null on an empty queue, which is what ends the drain loop in Run.
                    if (_moinfoQueue.Count > 0)
                    {
                        return _moinfoQueue.Dequeue();
                    }
                }
                return null;
            }
            set
            {
                //互斥量访问队列入队过程
                lock (((ICollection)_moinfoQueue).SyncRoot)
                {
                    _moinfoQueue.Enqueue(value);
                }
            }
        }
        #endregion


        #region 构造函数
        public MOInfoThread(SyncEvents syncEvents, Queue<MOInfo> moinfoQueue)
            : base(syncEvents)
        {
            if (moinfoQueue == null)
            {
                throw new Exception("MOInfoThread参数不能为空！");
            }
            this._moinfoQueue = moinfoQueue;
        }
        #endregion

        #region 功能函数
        /// <summary>
        /// 外部调用退出线程,使线程退出循环,运行结束
        /// </summary>
        public override void Stop()
        {
            //如果线程正在挂起,继续运行它,使线程结束运行分配的资源,否则不能终止该线程
            if (_thread != null && (_thread.ThreadState & (ThreadState.Suspended | ThreadState.SuspendRequested)) != 0)
            {
                base.Stop();
            }
            _syncEvents.ExitThreadEvent.Set();

        }
        /// <summary>
        /// where 0:启动线程接收数据
        /// where 1:线程关掉退出线程
        /// </summary>
        protected override void Run()
        {
            MOInfo moinfodata = null;
            while (WaitHandle.WaitAny(_syncEvents.EventArray) != 1)
            {
                do
                {
                    //插入互斥量
                    lock (_syncSuspendLogLockObject)
                    {
                        
                        // Each dequeue and its database write run while holding
                        // _syncSuspendLogLockObject, including the one-second sleep after a
                        // failure, so anything else locking that object waits for the whole pass.
                        moinfodata = _moinfoData;
                        if (moinfodata != null)
                        {
                            DealData(moinfodata);
                        }
                    }
                } while (moinfodata != null);
                
            }

            base.Stop();
        }
        /// <summary>
        /// 处理上行数据包到数据库
        /// </summary>
        private void DealData(MOInfo moinfo)
        {
            try
            {
                MOBusiness.AddMOInfo(moinfo);
            }
            catch (Exception e)
            {
                string msg = string.Format("记录MO数据错误:{0}", e.Message);
                // DBRetry counts failed attempts, and retrying continues while it is below 11, so
                // a message that starts at 0 is tried 12 times in all before it is dropped.
                if (moinfo.DBRetry < 11)
                {
                    moinfo.DBRetry++;
                    // Re-enqueuing puts the message behind any already waiting, and because the
                    // queue is then non-empty, the drain loop in Run picks it up again in the same
                    // pass.
                    _moinfoData = moinfo;
                    //操作出现异常，暂时挂起指定毫秒
                    Thread.Sleep(1000);
                }
                else
                {
                    msg = string.Format("记录MO数据错误:{0}, 操过最大操作次数，放弃数据",e.Message);
                }
                // Both the retry case and the give-up case log at Err level.
                OnMsg(msg, MsgLevel.Err);
                
            }
        }

        #endregion
    }
}
