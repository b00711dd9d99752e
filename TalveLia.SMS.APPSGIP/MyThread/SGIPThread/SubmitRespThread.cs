/*
 * Drains raw Submit_Resp packets from a shared queue and matches each one to its pending
 * submission in the shared sliding-window dictionary by sequence ID. The matched record gets its
 * result and message ID and goes onto the submit-OK queue, whose event is then set. The dictionary
 * is guarded by a lock object passed in from outside, which every other user of the dictionary
 * must also lock. When a response leaves the window empty, the sliding-window event is set so a
 * worker waiting on it can resume. A response with no matching entry is dropped without a log
 * entry.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using TalveLia.SMS.SGIP;
using TalveLia.SMS.Entity;

namespace TalveLia.SMS.APPSGIP.MyThread.SGIPThread
{
    /// <summary>
    /// 处理SMG的Submit_Resp：从滑动窗口取出对应的提交，记下结果和消息编号后送入提交成功队列；
    /// 窗口空时触发滑动窗口事件，让提交线程发送下一批
    /// </summary>
    public class SubmitRespThread : SGIPThreadBase
    {
        private object _syncSlidingWindowDicObject;
        private Dictionary<ulong, SubmitInfo> _slidingWindowDic;
        private SyncEvents _slidingWindowEvents;
        private Queue<SubmitInfo> _submitOKQueue;
        private SyncEvents _submitOKEvents;
        private Queue<byte[]> _submitRespQueue;

        public SubmitRespThread(SGIPClient sgipClient, SyncEvents syncEvents,
            object syncSlidingWindowDicObject, Dictionary<ulong, SubmitInfo> slidingWindowDic,
            SyncEvents slidingWindowEvents, Queue<SubmitInfo> submitOKQueue,
            SyncEvents submitOKEvents, Queue<byte[]> submitRespQueue)
            : base(sgipClient, syncEvents)
        {
            if (syncSlidingWindowDicObject == null
                || slidingWindowDic == null
                || submitOKQueue == null
                || submitOKEvents == null
                || submitRespQueue == null)
            {
                throw new Exception("SubmitRespThread参数不能为空！");
            }
            _syncSlidingWindowDicObject = syncSlidingWindowDicObject;
            _slidingWindowDic = slidingWindowDic;
            _slidingWindowEvents = slidingWindowEvents;
            _submitOKQueue = submitOKQueue;
            _submitOKEvents = submitOKEvents;
            _submitRespQueue = submitRespQueue;
        }

        protected override void Run()
        {
            byte[] data;
            // Index 1 of EventArray is the exit event; any other signal drains the whole response
            // queue before waiting again.
            while (WaitHandle.WaitAny(_syncEvents.EventArray) != 1)
            {
                do
                {
                    // Resetting to null each pass makes an empty queue end the inner loop.
                    data = null;
                    lock (((ICollection)_submitRespQueue).SyncRoot)
                    {
                        if (_submitRespQueue.Count > 0)
                        {
                            data = _submitRespQueue.Dequeue();
                        }
                    }
                    if (data != null)
                    {
                        DealData(data);
                    }
                } while (data != null);
            }

            base.Stop();
        }

        public override void Stop()
        {
            // A suspended thread cannot see the exit event, so it is resumed before exit is
            // signalled.
            if (_thread != null && (_thread.ThreadState & (ThreadState.Suspended | ThreadState.SuspendRequested)) != 0)
            {
                StartRun();
            }
            _syncEvents.ExitThreadEvent.Set();
        }

        private void DealData(byte[] data)
        {
            try
            {
                SGIP_Submit_Resp response = new SGIP_Submit_Resp(data);
                SubmitInfo submit;
                int slidingWindowNum;
                // Lookup, removal and count happen under one lock, so the count reflects this
                // removal.
                lock (_syncSlidingWindowDicObject)
                {
                    // 与发送时放入窗口的键相同：序列号第三段
                    if (!_slidingWindowDic.TryGetValue(response.Header.Sequence_Id, out submit))
                    {
                        return;
                    }
                    _slidingWindowDic.Remove(response.Header.Sequence_Id);
                    slidingWindowNum = _slidingWindowDic.Count;
                }

                submit.Result = response.Result;
                submit.RespMsgID = response.MsgID;
                OnMsg(string.Format("收到SUBMIT反馈  MsgID={0} State={1}", submit.RespMsgID, submit.Result), MsgLevel.Debug);

                lock (((ICollection)_submitOKQueue).SyncRoot)
                {
                    _submitOKQueue.Enqueue(submit);
                }
                // Enqueued before signalling, so the woken consumer finds the item.
                _submitOKEvents.NewItemEvent.Set();

                // With one entry left, removing it gives a count of 0 and the event is set; with
                // three left, the count is 2 and nothing is signalled.
                if (slidingWindowNum <= 0)
                {
                    _slidingWindowEvents.NewItemEvent.Set();
                }
            }
            catch (Exception ex)
            {
                // A malformed packet is logged and skipped, so Run keeps draining the queue.
                OnMsg("[SGIP_SUBMIT_RESP]:" + ex.Message, MsgLevel.Err);
            }
        }
    }
}
