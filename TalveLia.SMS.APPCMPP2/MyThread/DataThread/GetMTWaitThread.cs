/*
 * Fills the shared submit queue from the database until ExitThreadEvent is set, then calls
 * base.Stop on its own thread. Each non-empty batch sets NewItemEvent on the submit events so the
 * sending side wakes. Reading the count, fetching and enqueuing all happen under the suspend lock,
 * so a Suspend call takes effect only between batches.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using TalveLia.SMS.BusinessFactory;
using TalveLia.SMS.CMPP2;
using TalveLia.SMS.Entity;

namespace TalveLia.SMS.APPCMPP2.MyThread.DataThread
{
    /// <summary>
    /// 从 SMS_MT_CM_WAIT 取本程序待发的行（每次至多300行并标记为本程序），放入提交队列；
    /// 有数据时立即再取，没有时等5秒；队列满5000条时等待
    /// </summary>
    public class GetMTWaitThread : ThreadBase
    {
        private const int WaitSeconds = 5;
        private Queue<SubmitInfo> _submitQueue;
        private SyncEvents _submitEvents;
        private string _out_gateway_id;

        public GetMTWaitThread(SyncEvents syncEvents, Queue<SubmitInfo> submitQueue, SyncEvents submitEvents, string out_gateway_id)
            : base(syncEvents)
        {
            if (submitQueue == null || submitEvents == null)
            {
                throw new Exception("GetMTWaitThread参数不能为空！");
            }
            _submitQueue = submitQueue;
            _submitEvents = submitEvents;
            _out_gateway_id = out_gateway_id;
        }

        protected override void Run()
        {
            int wait;
            do
            {
                wait = WaitSeconds;
                lock (_syncSuspendLogLockObject)
                {
                    int count;
                    lock (((ICollection)_submitQueue).SyncRoot)
                    {
                        count = _submitQueue.Count;
                    }
                    // The count is read under the queue lock, but the database call runs outside
                    // that lock. The cap is checked once per batch, not per row: with 4999 queued,
                    // a full batch of 300 brings the queue to 5299.
                    List<MTWaitInfo> list = count < 5000 ? GetMTWaitList() : null;
                    if (list != null && list.Count > 0)
                    {
                        lock (((ICollection)_submitQueue).SyncRoot)
                        {
                            foreach (MTWaitInfo waitInfo in list)
                            {
                                _submitQueue.Enqueue(new SubmitInfo(waitInfo, ShareData.SeqID, 1));
                            }
                        }
                        _submitEvents.NewItemEvent.Set();
                        // With a zero wait, the WaitOne below returns at once unless exit is set,
                        // so the next batch is fetched right away.
                        wait = 0;
                    }
                }
            } while (!_syncEvents.ExitThreadEvent.WaitOne(1000 * wait, false));

            base.Stop();
        }

        private List<MTWaitInfo> GetMTWaitList()
        {
            try
            {
                return MTBusiness.GetMTWaitList(300, ShareData.CurrentISMG, _out_gateway_id);
            }
            catch (Exception ex)
            {
                OnMsg("[GetMTWaitList] " + ex.Message, MsgLevel.Err);
                // A failed fetch returns null, which Run treats like an empty result and answers
                // with the full 5 s wait.
                return null;
            }
        }
    }
}
