/*
 * Consumes raw CMPP submit-response packets from a shared byte-array queue, matches each to its
 * pending submission in the sliding-window dictionary by sequence id, and passes the completed
 * submission on to the billing queue. The run loop wakes on the thread's sync events and drains
 * the response queue one packet at a time, holding the queue's SyncRoot only while dequeuing.
 * Dictionary access goes through the lock object handed in by the creator, so every other user of
 * the dictionary must lock that same object. After a match, the submit-OK event is signalled every
 * time, but the sliding-window event only once the window has emptied.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using TalveLia.SMS.CMPP2;
using TalveLia.SMS.Entity;

namespace TalveLia.SMS.APPCMPP2.MyThread.CMPPThread
{
    public class SubmitRespThread: CMPPThreadBase
    {
        #region 对象属性
        /// <summary>
        /// 提交短信对象,发送滑动窗口中的短信
        /// </summary>
        private SubmitInfo submit = null;
        /// <summary>
        /// resp回应消息结构
        /// </summary>
        private CMPP_SUBMIT_RESP response;

        /// <summary>
        /// 同步访问的锁对象
        /// </summary>
        private object _syncSlidingWindowDicObject;
        /// <summary>
        /// 滑动窗口字典表
        /// </summary>
        private Dictionary<ulong, SubmitInfo> _slidingWindowDic;
        /// <summary>
        /// 滑动窗口事件, 需要用该事件触发发送
        /// </summary>
        private SyncEvents _slidingWindowEvents;
        /// <summary>
        /// 提交响应之后的账单入库队列
        /// </summary>
        private Queue<SubmitInfo> _submitOKQueue;
        /// <summary>
        /// 提交响应之后的账单入库队列事件
        /// </summary>
        private SyncEvents _submitOKEvents;
        /// <summary>
        /// 收到的Submit回应队列
        /// </summary>
        private Queue<byte[]> _submitRespQueue;
        #endregion 

        #region 属性
        /// <summary>
        /// 滑动窗口提交队列大小
        /// </summary>
        private int _submitDicCount
        {
            get
            {
                // Taken under the shared dictionary lock, so the count is never read in the middle
                // of a change made under that lock.
                lock (_syncSlidingWindowDicObject)
                {
                    return _slidingWindowDic.Count;
                }
            }
        }
        /// <summary>
        /// 提交响应之后，账单入库队列
        /// </summary>
        private SubmitInfo _submitOKData
        {
            get
            {
                lock (((ICollection)_submitOKQueue).SyncRoot)
                {
                    // Returns null on an empty queue instead of throwing, so a caller can loop
                    // until null.
                    if (_submitOKQueue.Count > 0)
                    {
                        return _submitOKQueue.Dequeue();
                    }
                }
                return null;
            }
            set
            {
                //加互斥量
                lock (((ICollection)_submitOKQueue).SyncRoot)
                {
                    _submitOKQueue.Enqueue(value);
                }
            }
        }
        /// <summary>
        /// 收到的Submit回应队列
        /// </summary>
        private byte[] _submitRespData
        {
            get
            {
                lock (((ICollection)_submitRespQueue).SyncRoot)
                {
                    if (_submitRespQueue.Count > 0)
                    {
                        return _submitRespQueue.Dequeue();
                    }
                }
                return null;
            }
        }
        #endregion


        #region 构造函数
        public SubmitRespThread(CMPPClient cmppClient, SyncEvents syncEvents,
            object syncSlidingWindowDicObject, Dictionary<ulong, SubmitInfo> slidingWindowDic,
            SyncEvents slidingWindowEvents, Queue<SubmitInfo> submitOKQueue, 
            SyncEvents submitOKEvents ,Queue<byte[]> submitRespQueue
            )
            : base(cmppClient, syncEvents)
        {
            // The lock object, the dictionary, both queues and the submit-OK events must be
            // non-null, otherwise a plain Exception is thrown before any field is stored.
            if (syncSlidingWindowDicObject == null 
                || slidingWindowDic == null
                || submitOKQueue == null
                || submitOKEvents == null
                || submitRespQueue == null)
            {
                throw new Exception("SubmitRespThread参数不能为空！");
            }
            this._syncSlidingWindowDicObject = syncSlidingWindowDicObject;
            this._slidingWindowDic = slidingWindowDic;
            this._slidingWindowEvents = slidingWindowEvents;
            this._submitOKQueue = submitOKQueue;
            this._submitOKEvents = submitOKEvents;
            this._submitRespQueue = submitRespQueue;


        }
        #endregion

        #region 功能函数
        /// <summary>
        /// where 0:启动线程接收数据
        /// where 1:线程关掉退出线程
        /// </summary>
        protected override void Run()
        {
            byte[] dealdata = null;
            // WaitAny blocks until one of the events is signalled; any index other than 1 starts a
            // drain pass, while index 1 leaves the loop and base.Stop runs.
            while (WaitHandle.WaitAny(_syncEvents.EventArray) != 1)
            {
                do
                {
                    // The lock covers only the dequeue, so DealData runs without holding the
                    // queue, and the do-while repeats until a pass finds the queue empty.
                    dealdata = null;
                    //用互斥量取数据
                    lock (((ICollection)_submitRespQueue).SyncRoot)
                    {
                        if (_submitRespQueue.Count > 0)
                        {
                            dealdata = _submitRespQueue.Dequeue();
                        }
                    }
                    //处理取出的数据
                    if (dealdata != null)
                    {
                        this.DealData(dealdata);
                    }
                } while (dealdata != null);

            }

            base.Stop();
        }

        /// <summary>
        /// 外部调用退出线程,使线程退出循环,运行结束
        /// </summary>
        public override void Stop()
        {
            //如果线程正在挂起,继续运行它,使线程结束运行分配的资源,否则不能终止该线程
            if (_thread != null && (_thread.ThreadState & (ThreadState.Suspended | ThreadState.SuspendRequested)) != 0)
            {
                StartRun();
            }
            _syncEvents.ExitThreadEvent.Set();
        }
        /// <summary>
        /// 接收到resp数据，处理
        /// </summary>
        /// <param name="data">接收的resp数据</param>
        private void DealData(byte[] data)
        {
            try
            {
                int slidingWindowNum = 0;
                CMPP_SUBMIT_RESP response = new CMPP_SUBMIT_RESP(data);
                lock (_syncSlidingWindowDicObject)
                {
                    // When the sequence id is not in the window, TryGetValue writes null into the
                    // submit field, and the null check below relies on that.
                    _slidingWindowDic.TryGetValue(response.Header.Sequence_Id, out submit);
                }
                //匹配不上submit发送记录
                if (submit==null)
                {
                    // A response with no pending entry, for example one whose entry was already
                    // matched and removed, is dropped without logging.
                    return;
                }
                lock (_syncSlidingWindowDicObject)
                {
                    _slidingWindowDic.Remove(response.Header.Sequence_Id);
                    // The count is read inside the same lock as the removal, so the empty-window
                    // test below sees the size right after this entry left. Example: with three
                    // submits outstanding, the first two responses leave counts 2 and 1, and only
                    // the third, leaving 0, sets the sliding-window event.
                    slidingWindowNum = _slidingWindowDic.Count;
                }

                // Result and Msg_Id from the parsed response are copied onto the stored submission
                // before it moves to the billing queue.
                submit.Result = response.Result;
                submit.RespMsgID = response.Msg_Id;
                
                string msgstr = string.Format("收到SUBMIT反馈  MsgID={0} State={1}", 
                                                submit.RespMsgID, 
                                                submit.Result);
                OnMsg(msgstr, MsgLevel.Debug);

                //submit响应成功的加入响应成功后队列，等待入账务库
                _submitOKData = submit;
                // Every matched response is enqueued and signalled here, whatever its Result
                // value; the enqueue through the property setter happens under the queue's
                // SyncRoot.
                _submitOKEvents.NewItemEvent.Set();

                //滑动窗口里消息反馈完之后，触发滑动窗口事件，提交新消息
                if (slidingWindowNum <= 0)
                {
                    _slidingWindowEvents.NewItemEvent.Set();
                }
            }
            catch (Exception ex)
            {
                // Any exception from parsing or handling is logged at Err level with a tag, and
                // the packet is not put back in the queue.
                OnMsg("[CMPP_SUBMIT_RESP]:" + ex.Message, MsgLevel.Err);
            }
        }
        #endregion


    }
}
