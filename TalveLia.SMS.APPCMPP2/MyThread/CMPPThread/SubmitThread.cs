/*
 * Sends queued short messages over a CMPP client, using a sliding window, timed resubmission and a
 * per-second send limit. Run waits on the queue's new-item event. On each timeout with an empty
 * queue it sends a link test. When signalled, it calls SlidingWindowSubmit until the queue is
 * empty. SlidingWindowSubmit fills the free window slots through CMPPSubmit, which records each
 * message in the shared dictionary keyed by SeqID. It then waits on the window event and resends
 * the whole window when the wait times out. The queue, the dictionary with its lock object and the
 * events come from the caller and are shared with other threads, which must lock the same objects.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using TalveLia.SMS.CMPP2;
using TalveLia.SMS.Entity;

namespace TalveLia.SMS.APPCMPP2.MyThread.CMPPThread
{
    public class SubmitThread : CMPPThreadBase
    {
        /// <summary>
        /// Counts sends since the last flow-control check; it goes back to 0 each time it reaches
        /// _mtLimit.
        /// </summary>
        private int _submitSeq;
        /// <summary>
        /// Start of the current flow-control batch, compared against the clock in CheckLimit.
        /// </summary>
        private DateTime _lastBatchTime;

        /// <summary>
        /// Number of sent messages still held in the window, read under the shared window lock.
        /// </summary>
        private int _submitDicCount
        {
            get
            {
                lock (_syncSlidingWindowDicObject)
                {
                    return _slidingWindowDic.Count;
                }
            }
        }

        /// <summary>
        /// The getter dequeues the oldest message, or returns null when the queue is empty. The
        /// setter appends at the tail, so a message put back waits behind everything already
        /// queued.
        /// </summary>
        private SubmitInfo _submitData
        {
            get
            {
                lock (((System.Collections.ICollection)_submitQueue).SyncRoot)
                {
                    if (_submitQueue.Count > 0)
                    {
                        return _submitQueue.Dequeue();
                    }
                }
                return null;
            }
            set { lock (((System.Collections.ICollection)_submitQueue).SyncRoot) { _submitQueue.Enqueue(value); } }
        }

        private int _mtLimit = 10;
        private int _slidingWindowSize = 10;

        private int _reSubmitInterval;
        private int _activeTestInterval;

        /// <summary>
        /// CMPPSubmit adds entries here, but nothing in this class removes them, so the window only
        /// drains through other code sharing this lock.
        /// </summary>
        private object _syncSlidingWindowDicObject;
        private Dictionary<ulong, SubmitInfo> _slidingWindowDic;
        private SyncEvents _slidingWindowEvents;

        private Queue<SubmitInfo> _submitQueue;

        private SyncEvents _connectEvents;

        public SubmitThread(CMPPClient cmppClient, SyncEvents syncEvents, Queue<SubmitInfo> submitQueue,
            object syncSlidingWindowDicObject, Dictionary<ulong, SubmitInfo> slidingWindowDic, SyncEvents slidingWindowEvents,
            SyncEvents connectEvents, int mtLimit, int slidingWindowSize, int reSubmitInterval, int activeTestInterval)
            : base(cmppClient, syncEvents)
        {
            if (submitQueue == null || syncSlidingWindowDicObject == null || slidingWindowDic == null 
                || slidingWindowEvents == null || connectEvents==null)
            {
                throw new Exception("SubmitThread参数不能为空！");
            }

            _submitQueue = submitQueue;
            _syncSlidingWindowDicObject = syncSlidingWindowDicObject;
            _slidingWindowDic = slidingWindowDic;
            _slidingWindowEvents = slidingWindowEvents;
            _slidingWindowSize = slidingWindowSize;
            _connectEvents = connectEvents;

            _mtLimit = mtLimit;
            _lastBatchTime = DateTime.Now;

            // Both intervals arrive in seconds and are kept in milliseconds for WaitOne; for
            // example, 30 becomes 30000.
            _reSubmitInterval = reSubmitInterval * 1000;
            _activeTestInterval = activeTestInterval * 1000;
        }

        //Test连接情况
        private void ActiveTest()
        {
            // With the link already down, it only signals the connect event and sends no test.
            if (!_cmppClient.IsConnected)
            {
                _connectEvents.NewItemEvent.Set();
                return;
            }
            // ActiveSeq counts tests sent. Starting from 0 with no reset, seven calls send tests;
            // on the eighth, ActiveSeq is 7, so the link is marked down, a reconnect is signalled
            // and the count restarts at 0.
            if (ShareData.ActiveSeq > 6)
            {
                _cmppClient.IsConnected = false;
                _connectEvents.NewItemEvent.Set();
                ShareData.ActiveSeq = 0;
                return;
            }
            ShareData.ActiveSeq++;
            OnMsg("发送CMPP_ACTIVE_TEST", MsgLevel.Debug);
            _cmppClient.ActiveTest(ShareData.SeqID);
        }

        protected override void Run()
        {
            int submitCount = 0;
            while (true)
            {
                //等待来自队列有数据的事件或链路检测间隔时间
                while (!_syncEvents.NewItemEvent.WaitOne(_activeTestInterval))
                {
                    // A link test goes out only when the wait times out with nothing queued; a
                    // timeout with messages still queued just waits again.
                    lock (((System.Collections.ICollection)_submitQueue).SyncRoot) 
                        submitCount = _submitQueue.Count; 
                    if (submitCount <= 0)
                        ActiveTest();
                }

                //如果队列中有数据则滑动窗口提交，无数据则等待
                do
                {
                    // The loop repeats while messages remain, because one call sends at most one
                    // window's worth.
                    SlidingWindowSubmit();
                    lock (((System.Collections.ICollection)_submitQueue).SyncRoot) 
                        submitCount = _submitQueue.Count; 
                } while (submitCount > 0);
            }
        }

        //滑动窗口提交
        private void SlidingWindowSubmit()
        {
            // Free slots are the window size minus the messages awaiting response. For example,
            // size 10 with 3 outstanding lets at most 7 go out. A full window skips straight to
            // the resend wait.
            int count = _submitDicCount;
            SubmitInfo submit = null;
            int i = 0;
            for (i = 1; i <= _slidingWindowSize - count; i++)
            {
                submit = _submitData;
                if (submit == null)
                {
                    // After at least one send, an empty queue falls through to the window wait;
                    // with nothing sent there is nothing to wait for.
                    if (i > 1)
                    {
                        //发送已调整，窗口未满时直接退出，发送剩余短信
                        break;
                    }
                    else
                    {
                        //第一次就取不到数据时，退出，等待数据到达或超时
                        return;
                    }
                }
                else
                {
                    // A failed send (link down) puts the message back at the queue's tail and ends
                    // this round.
                    if (!CMPPSubmit(submit))
                    {
                        _submitData = submit;
                        return;
                    }
                }
            }

            int resubmitCount = 0;//重发次数
            // A signal on the window event ends the wait. Each timeout with entries outstanding
            // counts as a round: rounds one and two resend the window, and round three marks the
            // link down and signals a reconnect. With a 30 s interval, that gives up after about
            // 90 s without a signal.
            while (!_slidingWindowEvents.NewItemEvent.WaitOne(_reSubmitInterval,false))
            {
                if (_submitDicCount == 0)
                {
                    return;
                }
                resubmitCount++;
                if (resubmitCount <= 2)
                {
                    SlidingWindowReSubmit();
                }
                else
                {
                    _cmppClient.IsConnected = false;
                    _connectEvents.NewItemEvent.Set();
                    return;
                }
            }
        }

        //滑动窗口超时重发
        private void SlidingWindowReSubmit()
        {
            try
            {
                // Copies the window under the lock, so the sends below run without holding it.
                List<SubmitInfo> submitList = new List<SubmitInfo>();
                lock (_syncSlidingWindowDicObject)
                {
                    foreach(var item in _slidingWindowDic )
                    {
                        submitList.Add(item.Value);
                    }
                }
                
                foreach(var submit in submitList )
                {
                    // An entry whose response came in since the copy is not sent again.
                    lock (_syncSlidingWindowDicObject)
                    {
                        if (!_slidingWindowDic.ContainsKey(submit.SeqID)) continue;
                    }
                    // Stops at the first failed send, leaving the remaining entries for the next
                    // timeout round.
                    if (!CMPPSubmit(submit))
                    {
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged; the caller's timeout loop goes on counting rounds.
                OnMsg("[SlidingWindowReSubmit]" + ex.Message, MsgLevel.Err);
            }
        }

        //发送短信
        private bool CMPPSubmit(SubmitInfo submit)
        {
            if (!_cmppClient.IsConnected)
            {
                _connectEvents.NewItemEvent.Set();
                // Pauses up to one second, returning early if exit is signalled, so a down link
                // isn't polled in a tight loop.
                _syncEvents.ExitThreadEvent.WaitOne(1000, false);
                return false;
            }
            //加入滑动窗口
            try
            {
                // Dictionary.Add throws on a duplicate SeqID. Swallowing it lets a resubmit reuse
                // the entry already in the window.
                lock (_syncSlidingWindowDicObject)
                {
                    _slidingWindowDic.Add(submit.SeqID, submit);
                }
            }
            catch (Exception)
            {
                //已存在
            }

            _cmppClient.Submit(0, submit.MTWait.MOBILE_NO, submit.MTWait.SMS_CONTENT,
                submit.SeqID, submit.MTWait.SERV_CODE, submit.MTWait.FEE_TYPE, submit.MTWait.FEE, submit.MTWait.LONG_SERV_NO,
                submit.MTWait.WapURL, submit.MTWait.MSG_SUM, submit.MTWait.MSG_SUB);

            string msg = string.Format("发送短信 手机号码=[{0}] 发送号码=[{1}] 内容=[{2}]", 
                submit.MTWait.MOBILE_NO, submit.MTWait.LONG_SERV_NO, submit.MTWait.SMS_CONTENT);
            OnMsg(msg, MsgLevel.Msg);
            submit.SubmitTime = DateTime.Now;

            //流控制
            _submitSeq++;
            // Resubmits count too. With a limit of 1 or less, CheckLimit runs after every send.
            if (_submitSeq >= _mtLimit)
            {
                CheckLimit();
                _submitSeq = 0;
            }
            return true;
        }

        private void CheckLimit()
        {
            OnMsg(string.Format("----------------------------------------------------------------------------{0}----已发送{1}", _lastBatchTime.Second, _submitSeq), MsgLevel.Debug);
            // For example, with a limit of 10 and ten sends in 400 ms, it sleeps 600 ms, capping
            // the rate near ten per second. The batch start is reset here only in the sleep
            // branch.
            int spanTime = Common.Utils.DateDiffMilliseconds(ref _lastBatchTime);
            if (spanTime < 1000)
            {
                Thread.Sleep(1000 - spanTime);
                _lastBatchTime = DateTime.Now;
            }
        }
    }
}
