/*
 * Drains a shared queue of status reports on a worker thread and uses each one to update its
 * matching MT record through BusinessFactory.MTBusiness.UpdateMTInfo. Run wakes on the queue's
 * SyncEvents, empties the queue, and ends once Stop sets the exit event. A report that does not
 * update is retried by requeueing and is finally stored with AddReportWait. A report whose
 * processing throws is retried on a separate counter and then dropped.
 */
using System;
using System.Collections.Generic;
using TalveLia.SMS.SGIP;

namespace TalveLia.SMS.APPSGIP.MyThread.DataThread
{
    public class ReportThread : ThreadBase
    {
        private Queue<Entity.ReportInfo> _reportQueue = null;
        private SyncEvents _reportEvents = null;

        // 状态报告属性
        private Entity.ReportInfo _reportData
        {
            get
            {
                lock (((System.Collections.ICollection)_reportQueue).SyncRoot)
                {
                    if (_reportQueue.Count > 0)
                    {
                        return _reportQueue.Dequeue();
                    }
                }

                return null;
            }

            set
            {
                lock (((System.Collections.ICollection)_reportQueue).SyncRoot)
                {
                    _reportQueue.Enqueue(value);
                }
            }
        }

        public ReportThread(SyncEvents syncEvents, Queue<Entity.ReportInfo> reportQueue)
            : base(syncEvents)
        {
            if (reportQueue == null)
            {
                throw new Exception("ReportThread参数不能为空！");
            }
            this._reportQueue = reportQueue;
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
            Entity.ReportInfo reportdata = null;

            // 等待NewItemEvent,或ExitThreadEvent消息
            while (System.Threading.WaitHandle.WaitAny(_syncEvents.EventArray) != 1)
            {
                while (true)
                {
                    // The lock is held for the whole DealData call, including its 500 ms or
                    // one-second sleep.
                    lock (_syncSuspendLogLockObject)
                    {
                        reportdata = _reportData;
                        if (reportdata == null)
                        {
                            break;
                        }
                        DealData(reportdata);
                    }
                }
            }

            base.Stop();
        }

        private void DealData(Entity.ReportInfo report)
        {
            try
            {
                if( BusinessFactory.MTBusiness.UpdateMTInfo(report))
                {
                    return;
                }
                else
                {
                    // A false result counts against UpdateRetry. From 0, the report is requeued
                    // ten times with 500 ms sleeps between tries. On the eleventh false it is
                    // passed to AddReportWait, tagged with the current ISMG, instead of being
                    // dropped.
                    if (report.UpdateRetry < 10)
                    {
                        report.UpdateRetry = report.UpdateRetry + 1;
                        _reportData = report;
                        System.Threading.Thread.Sleep(500);
                    }
                    else
                    {
                        BusinessFactory.MTBusiness.AddReportWait(report, ShareData.CurrentISMG);
                        string msg = string.Format("更新Report数据超过最大操作次数，记录Report数据 MsgID={0}", report.MSGID);
                        OnMsg(msg, MsgLevel.Debug);
                    }
                }
            }
            catch (Exception ex)
            {
                string msg = string.Format("记录Report数据错误:{0}", ex.Message);
                // Exceptions use the separate DBRetry counter, and this includes an exception
                // thrown by AddReportWait. From 0, the report is requeued ten times one second
                // apart, then it is discarded and only the error is logged.
                if (report.DBRetry < 10)
                {
                    report.DBRetry = report.DBRetry + 1;
                    _reportData = report;
                    System.Threading.Thread.Sleep(1000);
                }
                else
                {
                    msg = string.Format("记录Report数据错误:{0},超过最大操作次数，放弃数据", ex.Message);
                }
                OnMsg(msg, MsgLevel.Err);
            }
        }
    }
}
