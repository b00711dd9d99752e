/*
 * Writes queued status reports to the database on a worker thread. Run wakes on any event in the
 * base's EventArray and stops when index 1, the exit event, fires; otherwise it handles reports
 * until the queue is empty. DealData updates the matching record. If the update returns false, the
 * report is requeued while its UpdateRetry is under 10 and is then stored through AddReportWait.
 * If the update throws, the report is requeued while its DBRetry is under 11 and is then dropped.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using TalveLia.SMS.CMPP2;
using TalveLia.SMS.Entity;
using TalveLia.SMS.BusinessFactory;

namespace TalveLia.SMS.APPCMPP2.MyThread.DataThread
{
    public class ReportThread : ThreadBase
    {
        private Queue<ReportInfo> _reportQueue;
        /// <summary>
        /// The getter returns null on an empty queue. The setter appends at the tail, so a requeued
        /// report is retried after those already waiting.
        /// </summary>
        private ReportInfo _reportData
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

        private SyncEvents _reportEvents;

        public ReportThread(SyncEvents syncEvents, Queue<ReportInfo> reportQueue):base(syncEvents)
        {
            if (reportQueue == null)
            {
                throw new Exception("ReportThread参数不能为空！");
            }
            _reportQueue = reportQueue;
        }

        /// <summary>
        /// base.Stop is called here only for a thread that is suspended or has a suspend pending;
        /// otherwise setting the exit event lets Run leave its loop and call base.Stop itself.
        /// </summary>
        public override void Stop()
        {
            if (_thread != null && (_thread.ThreadState & (ThreadState.Suspended | ThreadState.SuspendRequested)) != 0)
            {
                base.Stop();
            }
            _syncEvents.ExitThreadEvent.Set();
        }

        protected override void Run()
        {
            ReportInfo report = null;
            // WaitAny returns the index of the signalled event; any index other than 1 means
            // reports may be waiting.
            while (WaitHandle.WaitAny(_syncEvents.EventArray) != 1)//Event[1]-ExitThread
            {
                while (true)
                {
                    // The lock is taken per report, so other holders of it can run between
                    // reports.
                    lock (_syncSuspendLogLockObject)
                    {
                        report = _reportData;
                        if (report == null)
                        {
                            break;
                        }
                        DealData(report);
                    }
                }
            }
            base.Stop();
        }

        private void DealData(ReportInfo report)
        {
            try
            {
                if (MTBusiness.UpdateMTInfo(report))
                {
                    return;
                }
                else
                {
                    //update Retry
                    if (report.UpdateRetry < 10)
                    {
                        report.UpdateRetry += 1;
                        _reportData = report;
                        // This sleep runs inside Run's lock. A lone report whose updates keep
                        // failing is retried every 500 ms about ten times before being saved as
                        // waiting.
                        Thread.Sleep(500);
                        return;//retry
                    }
                    else
                    {
                        //save ReportWait
                        MTBusiness.AddReportWait(report, ShareData.CurrentISMG);
                        string msg = string.Format("更新Report数据超过最大操作次数，记录Report数据 MsgID={0}", report.MSGID);
                        OnMsg(msg, MsgLevel.Debug);
                    }
                }
            }
            catch (Exception ex)
            {
                //retry
                string msg = string.Format("记录Report数据错误:{0}", ex.Message);
                // This branch is also reached when AddReportWait throws. The error is logged
                // whether the report is requeued or dropped.
                if (report.DBRetry < 11)
                {
                    report.DBRetry += 1;
                    _reportData = report;
                    Thread.Sleep(1000);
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
