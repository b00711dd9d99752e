/*
 * Drains a shared queue of outgoing SMS messages and sends each through the SGIP client under a
 * sliding window. Every send also records the message in a shared dictionary keyed by its sequence
 * id, and the window size caps how many entries may sit there at once. Run wakes on the shared
 * events, and SlidingWindowSubmit fills the free slots and then waits on the sliding-window
 * events. After each timeout with entries still present it resends them, and on the third timeout
 * it marks the client disconnected and signals the connect events. SGIPSubmit also throttles to
 * about _mtLimit sends per second through CheckLimit.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using TalveLia.SMS.SGIP;
using TalveLia.SMS.Entity;
using Common;

namespace TalveLia.SMS.APPSGIP.MyThread.SGIPThread
{
    /// <summary>
    /// 提交线程类
    /// </summary>
    public class SubmitThread : SGIPThreadBase
    {

        #region 自定义方法

        /// <summary>
        /// 提交数量计数器
        /// </summary>
        private int _submitSeq = 0;

        /// <summary>
        /// 最后一批的时间（主要用于限制单位时间内发送短信的数量——批）
        /// </summary>
        private DateTime _lastBatchTime;

        //MT限制
        private int _mtLimit = 10;

        //滑动窗口尺寸
        private int _slidingWindowSize = 10;

        //重发间隔
        private int _reSubmitInterval;

        /// <summary>
        /// Passed unchanged as the second argument of every SGIPClient.Submit call, the same for
        /// all messages.
        /// </summary>
        private string _feeMobile;

        #region 滑动窗口元素

        //锁对象
        private object _syncSlidingWindowDicObject;

        /// <summary>
        /// 滑动窗口集合
        /// </summary>
        private Dictionary<UInt64, SubmitInfo> _slidingWindowDic;

        /// <summary>
        /// SlidingWindowSubmit waits on its NewItemEvent after filling the window: a signal ends
        /// the wait, and a timeout counts toward a resend.
        /// </summary>
        private SyncEvents _slidingWindowEvents;
        #endregion

        /// <summary>
        /// 获取缓存集合中的数量
        /// </summary>
        private int _submitDicCount
        {
            get
            {
                // The count is read under the lock passed to the constructor, because the
                // dictionary and its lock are shared with the caller that supplied them.
                lock (_syncSlidingWindowDicObject)//相当于手工Monitor.Enter和Monitor.Exit
                {
                    return _slidingWindowDic.Count;
                }
            }
        }

        #region 提交队列元素

        /// <summary>
        /// 数据提交队列
        /// </summary>
        private Queue<SubmitInfo> _submitQueue;

        /// <summary>
        /// 数据 get库入队，出对
        /// </summary>
        private SubmitInfo _submitData
        {
            get
            {
                // Returns null instead of throwing when the queue is empty, which is how
                // SlidingWindowSubmit finds out there is nothing left to send.
                lock (((System.Collections.ICollection)_submitQueue).SyncRoot)
                {
                    if (_submitQueue.Count > 0)
                    {
                        return _submitQueue.Dequeue();
                    }
                }
                return null;
            }
            set
            {
                lock (((System.Collections.ICollection)_submitQueue).SyncRoot)
                {
                    // Setting the property appends at the tail, so a message put back after a
                    // failed send goes behind everything already queued.
                    _submitQueue.Enqueue(value);
                }

            }
        }
        #endregion

        /// <summary>
        /// 连接事件
        /// </summary>
        private SyncEvents _connectEvents;
        #endregion

        /// <summary>
        /// 构造
        /// </summary>
        /// <param name="sgipClient"></param>		
        /// <param name="syncEvents"></param>
        /// <param name="mtLimit"></param>
        /// <param name="slidingWindowSize"></param>
        /// <param name="reSubmitInterval"></param>
        /// <param name="feemobile"></param>
        public SubmitThread(SGIPClient sgipClient, SyncEvents syncEvents, Queue<SubmitInfo> submitQueue, Object syncSlidingWindowDicObject, Dictionary<UInt64, SubmitInfo> slidingWindowDic, SyncEvents slidingWindowEvents, SyncEvents connectEvents, int mtLimit, int slidingWindowSize, int reSubmitInterval, string feemobile)
            : base(sgipClient, syncEvents)
        {

            // Only these five are checked here; the base constructors check sgipClient and
            // syncEvents, and feemobile may be null.
            if (submitQueue == null || syncSlidingWindowDicObject == null || slidingWindowDic == null || slidingWindowEvents == null || connectEvents == null)
            {
                throw (new Exception("SubmitThread参数不能为空！"));
            }
            _submitQueue = submitQueue;
            _syncSlidingWindowDicObject = syncSlidingWindowDicObject;
            _slidingWindowDic = slidingWindowDic;
            _slidingWindowEvents = slidingWindowEvents;
            _slidingWindowSize = slidingWindowSize;
            _connectEvents = connectEvents;
            _mtLimit = mtLimit;
            _lastBatchTime = DateTime.Now;
            // Given in seconds and kept in milliseconds for WaitOne, so 30 becomes 30000.
            _reSubmitInterval = reSubmitInterval * 1000;
            _feeMobile = feemobile;
        }

        /// <summary>
        /// 线程方法
        /// </summary>
        protected override void Run()
        {
            int submitCount = 0; //提交队列个数

            // WaitAny returns the index of the signaled handle; any index other than 1 starts a
            // send round, and index 1 ends the loop.
            while (WaitHandle.WaitAny(_syncEvents.EventArray) != 1) //接受到退出信号时结束
            {
                #region 发送数据

                // Keeps filling the window until the queue is empty, so one wake-up drains the
                // whole backlog; the exit signal ends it early.
                do
                {
                    SlidingWindowSubmit(); //滑动发送（提交到滑动窗口）

                    lock (((System.Collections.ICollection)_submitQueue).SyncRoot)
                    {
                        // Read under the queue's SyncRoot, the same lock that _submitData uses.
                        submitCount = _submitQueue.Count;
                    }
                }
                while (submitCount > 0 && !_syncEvents.ExitThreadEvent.WaitOne(0, false));

                #endregion
            }
            // Aborting from inside Run raises ThreadAbortException on this thread, and Stop's
            // finally still reports the Stopped state.
            base.Stop();
        }

        #region 滑窗方法

        /// <summary>
        /// 滑窗提交
        /// </summary>
        private void SlidingWindowSubmit()
        {
            // Snapshot of the occupied slots: with a window of 10 and 3 entries, at most 7
            // messages are taken from the queue this round.
            int count = _submitDicCount;
            SubmitInfo submitInfo = null;

            // 剩下的窗口量，滑动发送，提交到滑动窗口
            for (int i = 1; i <= _slidingWindowSize - count; i++)
            {
                submitInfo = _submitData;
                if (submitInfo == null)
                {
                    // If the queue is empty on the first try, nothing was sent and there is
                    // nothing to wait for; once at least one message went out, the loop stops and
                    // the wait below still runs.
                    if (i == 1)   //即一条都没发
                    {
                        return;
                    }
                    else
                    {
                        break; //跳出循环
                    }
                }

                if (!SGIPSubmit(submitInfo))
                {
                    // The message goes back into the queue for a later round, and the resend wait
                    // is skipped.
                    _submitData = submitInfo;
                    return;
                }
            }

            //重发计时器
            int resubmitCount = 0;

            // A signal on NewItemEvent ends the wait and the method, and each timeout of
            // _reSubmitInterval counts once. With 30 seconds, the first two timeouts trigger
            // resends and the third, at 90 seconds, drops the connection.
            while (!_slidingWindowEvents.NewItemEvent.WaitOne(_reSubmitInterval, false))
            {
                // The window is empty, so there is nothing to resend.
                if (_submitDicCount == 0)
                {
                    return;
                }

                //累加重发计数器
                resubmitCount++;

                if (resubmitCount <= 2)
                {
                    SlidingWindowReSubmit(); //滑动重发（从滑动窗口发送）
                }
                else  //重发三次，确定网络断
                {
                    #region 网络断掉的情况下

                    // With the flag cleared, later SGIPSubmit calls fail fast and keep signaling
                    // the connect events until IsConnected is true again.
                    _sgipClient.IsConnected = false;

                    _connectEvents.NewItemEvent.Set();

                    return;
                    #endregion
                }
            }
        }

        /// <summary>
        /// 滑动重发，从滑动窗口发送数据到应用程序
        /// 再交给滑窗提交
        /// </summary>
        private void SlidingWindowReSubmit()
        {
            try
            {
                //1.拷贝要滑动的数据
                List<SubmitInfo> submitList = new List<SubmitInfo>();
                // The values are copied under the lock so the sends below run without holding it.
                lock (_syncSlidingWindowDicObject)
                {
                    foreach (KeyValuePair<UInt64, SubmitInfo> kv in _slidingWindowDic)
                    {
                        submitList.Add(kv.Value);
                    }
                }

                foreach (SubmitInfo submitInfo in submitList)
                {
                    // An entry whose response came in since the copy is not sent again.
                    lock (_syncSlidingWindowDicObject)
                    {
                        if (!_slidingWindowDic.ContainsKey(submitInfo.SeqID)) continue;
                    }
                    if (!SGIPSubmit(submitInfo))
                    {
                        // The first failed send ends the pass, and the remaining entries stay in
                        // the window for the next timeout.
                        return;
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors are only logged, so SlidingWindowSubmit carries on with its wait loop.
                OnMsg("[SlidingWindowReSubmit]" + ex.Message, MsgLevel.Err);
            }
        }

        /// <summary>
        /// 进行pack提交
        /// </summary>
        /// <param name="submit"></param>
        /// <returns></returns>
        private bool SGIPSubmit(SubmitInfo submit)
        {
            // When disconnected, it signals the connect events and pauses up to one second,
            // returning early if the exit event is set, so callers do not spin.
            if (!_sgipClient.IsConnected)
            {
                _connectEvents.NewItemEvent.Set();

                //检查退出信号
                _syncEvents.ExitThreadEvent.WaitOne(1000, false);

                return false;
            }

            try
            {
                lock (_syncSlidingWindowDicObject)
                {
                    // On a resend the SeqID is already present, so Add throws; the catch keeps the
                    // existing entry and the message is still sent.
                    _slidingWindowDic.Add(submit.SeqID, submit);
                }
            }
            catch (Exception)
            {
            }
            _sgipClient.Submit(submit.MTWait.LONG_SERV_NO, _feeMobile, submit.MTWait.MOBILE_NO, submit.MTWait.SMS_CONTENT, submit.MTWait.LINKID, submit.SeqID,submit.MTWait.WapURL,submit.MTWait.MSG_SUM, submit.MTWait.MSG_SUB);
            string msg = string.Format("发送短信 手机号码=[{0}] 发送号码=[{1}] 内容=[{2}]",
                submit.MTWait.MOBILE_NO, submit.MTWait.LONG_SERV_NO, submit.MTWait.SMS_CONTENT
                );
            OnMsg(msg, MsgLevel.Msg);
            // Set after Submit returns, and set again on each resend.
            submit.SubmitTime = DateTime.Now;

            // Every _mtLimit sends, for example 10, CheckLimit may pause so that the batch takes
            // at least one second.
            _submitSeq++;

            //达到数量，限制发送频率
            if (_submitSeq >= _mtLimit)
            {
                //限制发送间隔
                CheckLimit();
                _submitSeq = 0;
            }
            return true;
        }

        //核查发送批数
        private void CheckLimit()
        {
            // Logs the seconds part of the previous batch start and the send count, before the
            // caller resets the count.
            OnMsg(string.Format("----------------------------------------------------------------------------{0}----已发送{1}", _lastBatchTime.Second, _submitSeq), MsgLevel.Debug);

            // Milliseconds since _lastBatchTime, worked out by Utils; if 10 sends took 400 ms, the
            // thread sleeps 600 ms.
            int spanTime = Utils.DateDiffMilliseconds(ref _lastBatchTime);
            if (spanTime < 1000)
            {
                Thread.Sleep(1000 - spanTime);
                // The next batch is timed from the end of the sleep.
                _lastBatchTime = DateTime.Now;
            }
        }

        #endregion
    }
}
