/*
 * Drains the queue of answered submissions on a worker thread. Each wake-up empties the answered
 * queue one item at a time. A rejected item goes back to the submit queue for another try, and
 * every other item is written to the database through MTBusiness. Both queues belong to the caller
 * and are shared with other threads, so every access locks the queue's SyncRoot.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TalveLia.SMS.CMPP2;
using TalveLia.SMS.Entity;
using TalveLia.SMS.BusinessFactory;

namespace TalveLia.SMS.APPCMPP2.MyThread.DataThread
{
    /// <summary>
    /// 记录已应答的提交：写入SMS_MT并删除等待行；被拒绝的提交放回提交队列重发，
    /// 发满 MaxSend 次后按最后的结果记录
    /// </summary>
    public class SubmitOKThread : ThreadBase
    {
        /// <summary>
        /// A rejected item is put back in the submit queue only while its ReSend is below this
        /// value.
        /// </summary>
        public const int MaxSend = 3;

        private Queue<SubmitInfo> _submitQueue;
        private Queue<SubmitInfo> _submitOKQueue;

        public SubmitOKThread(SyncEvents syncEvents, Queue<SubmitInfo> submitQueue, Queue<SubmitInfo> submitOKQueue)
            : base(syncEvents)
        {
            if (submitQueue == null || submitOKQueue == null)
            {
                throw new Exception("SubmitOKThread参数不能为空！");
            }
            _submitQueue = submitQueue;
            _submitOKQueue = submitOKQueue;
        }

        public override void Stop()
        {
            StopByExitEvent();
        }

        protected override void Run()
        {
            SubmitInfo submit;
            // WaitAny returns the index of the signalled event. Index 1 ends the loop and stops
            // the thread, and any other index starts a drain of the answered queue.
            while (System.Threading.WaitHandle.WaitAny(_syncEvents.EventArray) != 1)
            {
                while (true)
                {
                    // The suspend lock is held for one item at a time, so a pause waits for the
                    // item in hand. The queue lock is released before DealData runs, because
                    // DealData takes the queue locks itself.
                    lock (_syncSuspendLogLockObject)
                    {
                        submit = null;
                        lock (((ICollection)_submitOKQueue).SyncRoot)
                        {
                            if (_submitOKQueue.Count > 0)
                            {
                                submit = _submitOKQueue.Dequeue();
                            }
                        }
                        if (submit == null)
                        {
                            break;
                        }
                        DealData(submit);
                    }
                }
            }

            base.Stop();
        }

        private void DealData(SubmitInfo submit)
        {
            // Example: a rejected item with ReSend 2 becomes 3 and is queued again. If it is
            // rejected once more, 3 < 3 fails and the rejection is recorded. A Result of 0 is
            // recorded at once.
            if (submit.Result != 0 && submit.ReSend < MaxSend)
            {
                submit.ReSend = submit.ReSend + 1;
                lock (((ICollection)_submitQueue).SyncRoot)
                {
                    _submitQueue.Enqueue(submit);
                }
                OnMsg(string.Format("提交被拒绝 结果={0} 手机号码=[{1}]，第{2}次发送", submit.Result, submit.MTWait.MOBILE_NO, submit.ReSend), MsgLevel.Msg);
                return;
            }
            try
            {
                MTBusiness.UpdateMTInfo(submit);
                MTBusiness.DeleteMTWait(submit.MTWait, ShareData.CurrentISMG);
            }
            catch (Exception ex)
            {
                // The item goes back to the tail of the answered queue. The one-second pause still
                // holds the suspend lock, and the drain loop picks the item up again afterwards,
                // so a failing database is retried about once a second.
                OnMsg("记录提交结果错误:" + ex.Message, MsgLevel.Err);
                lock (((ICollection)_submitOKQueue).SyncRoot)
                {
                    _submitOKQueue.Enqueue(submit);
                }
                System.Threading.Thread.Sleep(1000);
            }
        }
    }
}
