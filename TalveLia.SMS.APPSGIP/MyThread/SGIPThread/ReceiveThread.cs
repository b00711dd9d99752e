/*
 * Routes incoming SGIP packets from two sources. Packets read on the client connection arrive as
 * raw bytes in a shared queue that Run drains on this thread; these are bind replies, unbind
 * requests and submit replies. Packets pushed to the local SGIPServer arrive through its
 * RecvDataEvent, on whichever thread raises it; these are deliver messages, status reports and
 * unbind requests. Deliver and report packets are acknowledged at once, turned into MOInfo or
 * ReportInfo records, enqueued, and their SyncEvents signaled. Submit replies are forwarded
 * unparsed to a third queue.
 */
using System;
using System.Collections.Generic;
using TalveLia.SMS.SGIP;

namespace TalveLia.SMS.APPSGIP.MyThread.SGIPThread
{
	/// <summary>
	/// 用于接收SGIP消息处理
	/// </summary>
    public class ReceiveThread : SGIPThreadBase
    {
        /// <summary>
        /// Source of the packets pushed to this side. RecvDataEvent is subscribed in the
        /// constructor, and its reply methods send each Resp back on the TcpClient that carried the
        /// request.
        /// </summary>
        private SGIPServer _sgipServer = null;

        // MO信息队列
        private Queue<Entity.MOInfo> _moinfoQueue = null;
        private SyncEvents _moinfoEvents = null;

        // 状态报告队列
        private Queue<Entity.ReportInfo> _reportQueue = null;
        private SyncEvents _reportEvents = null;

        // 用于接收SGIP消息队列
        private Queue<byte[]> _sgipReceiveQueue = null;

        // SubmitResp消息队列
        private Queue<byte[]> _submitRespQueue = null;
        private SyncEvents _submitRespEvents = null;

        // SubmitOK消息队列
        private Queue<Entity.SubmitInfo> _submitOKQueue = null;
        private SyncEvents _submitOKEvents = null;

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

        /// <summary>
        /// Get-only because this class only takes items off the receive queue. Returns null once
        /// the queue is empty, which ends Run's inner drain loop.
        /// </summary>
        private byte[] _sgipReceiveData
        {
            get
            {
                lock (((System.Collections.ICollection)_sgipReceiveQueue).SyncRoot)
                {
                    if (_sgipReceiveQueue.Count > 0)
                    {
                        return _sgipReceiveQueue.Dequeue();
                    }
                }

                return null;
            }
        }

        // SubmitResp属性
        private byte[] _submitRespData
        {
            get
            {
                lock (((System.Collections.ICollection)_submitRespQueue).SyncRoot)
                {
                    if (_submitRespQueue.Count > 0)
                    {
                        return _submitRespQueue.Dequeue();
                    }
                }

                return null;
            }

            set
            {
                lock (((System.Collections.ICollection)_submitRespQueue).SyncRoot)
                {
                    _submitRespQueue.Enqueue(value);
                }
            }
        }

        // SubmitOK(RESULT=0)属性
        private Entity.SubmitInfo _submitOKData
        {
            get
            {
                lock (((System.Collections.ICollection)_submitOKQueue).SyncRoot)
                {
                    if (_submitOKQueue.Count > 0)
                    {
                        return _submitOKQueue.Dequeue();
                    }
                }

                return null;
            }

            set
            {
                lock (((System.Collections.ICollection)_submitOKQueue).SyncRoot)
                {
                    _submitOKQueue.Enqueue(value);
                }
            }
        }

        public ReceiveThread(SGIPServer sgipServer, SGIPClient sgipClient, SyncEvents syncEvents, Queue<byte[]> sgipReceiveQueue, Queue<Entity.MOInfo> moinfoQueue, SyncEvents moinfoEvents, Queue<Entity.ReportInfo> reportQueue, SyncEvents reportEvents, Queue<byte[]> submitRespQueue, SyncEvents submitRespEvents) : base(sgipClient, syncEvents)
        {
            // A null among these eight arguments aborts construction before the event handler is
            // attached. Because of this, an instance missing a queue or event never receives
            // server data.
            if (sgipServer == null || sgipReceiveQueue == null || moinfoQueue == null || moinfoEvents == null || reportQueue == null || reportEvents == null || submitRespQueue == null || submitRespEvents == null)
            {
                throw new Exception("ReceiveThread参数不能为空！");
            }

            this._sgipReceiveQueue = sgipReceiveQueue;
            this._moinfoQueue = moinfoQueue;
            this._moinfoEvents = moinfoEvents;
            this._reportQueue = reportQueue;
            this._reportEvents = reportEvents;
            this._submitRespQueue = submitRespQueue;
            this._submitRespEvents = submitRespEvents;
            this._sgipServer = sgipServer;

            // Attached last, after every queue and event is assigned, because the handler can run
            // on the server's thread as soon as it is attached and enqueues into them.
            this._sgipServer.RecvDataEvent += new NetEventDelegate(OnSgipServerRecvData);
        }

        protected override void Run()
        {
            byte[] data = null;

            // 等待NewItemEvent,或ExitThreadEvent消息
            while (System.Threading.WaitHandle.WaitAny(_syncEvents.EventArray) != 1)
            {
                // Index 1 ends the outer loop. Otherwise the receive queue is drained completely
                // on each wake-up, so several packets behind one signal are all dispatched.
                while ((data = _sgipReceiveData) != null)
                {
                    DistributeData(data);
                }
            }

            base.Stop();
        }

        public override void Stop()
        {
            if (_thread != null && (_thread.ThreadState & (System.Threading.ThreadState.Suspended | System.Threading.ThreadState.SuspendRequested)) != 0)
            {
                // A suspended thread is passed to StartRun before ExitThreadEvent is set. Once
                // Run's WaitAny returns index 1, the loop ends and base.Stop runs.
                StartRun();
            }

            _syncEvents.ExitThreadEvent.Set();
        }

        /// <summary>
        /// 分发SGIP数据
        /// </summary>
        /// <param name="data"></param>
        private void DistributeData(byte[] data)
        {
            try
            {
                // Only the header is parsed here to pick a handler, and each handler parses the
                // full packet itself. Other command IDs are ignored. A parse or handler exception
                // is logged, so one bad packet does not end the drain loop.
                MessageHeader header = new MessageEventArgs(data).Header;
                switch (header.Command_Id)
                {
                    case SGIP_Command_Id.SGIP_BIND_RESP:    // 处理连接SGIP请求
                        DealConnResp(data);
                        break;
                    case SGIP_Command_Id.SGIP_UNBIND:		// 断开连接
                        DealTerminate(data);
                        break;
                    case SGIP_Command_Id.SGIP_SUBMIT_RESP:	// 发送请求返回
                        DealSubmitResp(data);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                OnMsg(ex.Message, MsgLevel.Err);
            }
        }

        /// <summary>
        /// 处理服务端主动推送的数据
        /// </summary>
        /// <param name="data"></param>
        /// <param name="recvCount"></param>
        /// <param name="tc"></param>
        private void OnSgipServerRecvData(byte[] data, int recvCount, System.Net.Sockets.TcpClient tc)
        {
            try
            {
                // Runs on the thread that raises RecvDataEvent, not in Run's loop. recvCount is
                // not read. Exceptions are logged here instead of propagating back into the
                // server.
                MessageHeader header = new MessageEventArgs(data).Header;
                switch (header.Command_Id)
                {
                    case SGIP_Command_Id.SGIP_DELIVER:			//接收MO消息
                        DealDeliver(data, tc);
                        break;
                    case SGIP_Command_Id.SGIP_REPORT:			//接收状态报告
                        DealReport(data, tc);
                        break;
                    case SGIP_Command_Id.SGIP_UNBIND:		// 处理连接SGIP_Unbind请求
                        DealUnBind(header, tc);
                        break;
                    default:
                        break;
                }
            }
            catch (Exception ex)
            {
                OnMsg(ex.Message, MsgLevel.Err);
            }
        }

        /// <summary>
        /// 处理连接SGIP_Unbind请求
        /// </summary>
        /// <param name="header"></param>
        /// <param name="tc"></param>
        private void DealUnBind(MessageHeader header, System.Net.Sockets.TcpClient tc)
        {
            string msg = string.Format("收到服务器SGIP_Unbind并返回SGIP_Unbind_Resp");
            OnMsg(msg, MsgLevel.Debug);
            // The reply echoes the three sequence fields of the request's header and goes back on
            // the same TcpClient that carried the request.
            _sgipServer.UnbindResp(header.SrcNodeSequence, header.DateSequence, header.Sequence_Id, tc);
        }

        /// <summary>
        /// 处理手机上行信息
        /// </summary>
        /// <param name="data"></param>
        private void DealDeliver(byte[] data, System.Net.Sockets.TcpClient tc)
        {
            // The Resp with result 0 is sent before the MO record is built, so the acknowledgement
            // goes out even if building or enqueuing the record fails below. A parse failure in
            // the SGIP_DELIVER constructor throws before any reply is sent, and
            // OnSgipServerRecvData logs it.
            SGIP_DELIVER deliver = new SGIP_DELIVER(data);
            _sgipServer.DeliverResp(0, deliver.Header.SrcNodeSequence, deliver.Header.DateSequence, deliver.Header.Sequence_Id, tc);
            // 处理SGIP_Deliver
            try
            {
                // 构造MO信息
                Entity.MOInfo moinfo = new TalveLia.SMS.Entity.MOInfo(Guid.NewGuid().ToString(), 0, DateTime.Now,
                    deliver.SPNumber, "", deliver.UserNumber, ShareData.CurrentISMG, deliver.MessageContent, 
                    deliver.LinkID, SysConf.Instance.ProgramID);
                // The record is enqueued before NewItemEvent is set, so the woken consumer finds
                // it. Each record carries a fresh Guid, the current ISMG code and SysConf's
                // ProgramID.
                _moinfoData = moinfo;
                _moinfoEvents.NewItemEvent.Set();

                string msg = string.Format("收到MO信息  手机号码=[{0}] 目的号码=[{1}] 内容=[{2}]", moinfo.MOBILE_NO, moinfo.LONG_SERV_NO, moinfo.SMS_CONTENT);
                OnMsg(msg, MsgLevel.Msg);
            }
            catch (Exception ex)
            {
                OnMsg("[收到DELIVER数据错误]:" + ex.Message, MsgLevel.Err);
            }
        }

        /// <summary>
        /// 处理状态报告
        /// </summary>
        /// <param name="data"></param>
        private void DealReport(byte[] data, System.Net.Sockets.TcpClient tc)
        {
            SGIP_Report report = new SGIP_Report(data);
            // As with deliver, the acknowledgement with result 0 is sent before the report is
            // converted. A parse failure in the SGIP_Report constructor throws before any reply is
            // sent.
            _sgipServer.ReportResp(0, report.Header.SrcNodeSequence, report.Header.DateSequence, report.Header.Sequence_Id, tc);
            
            // 处理SGIP_Report
            try
            {
                bool stat = false;
                // Only State 0 marks the report as successful. Any other state leaves stat false,
                // and ErrorCode is passed on as text.
                if (report.State == 0)
                {
                    stat = true;
                }

                // MSGID is the decimal text of the three sequence fields joined with no separator.
                // For example, 7, 15 and 42 give "71542".
                string msgID = report.SrcNodeSequence.ToString() + report.DateSequence.ToString() + report.Sequence_Id.ToString();
                Entity.ReportInfo reportData = new TalveLia.SMS.Entity.ReportInfo(msgID, report.ErrorCode.ToString(), stat, "", DateTime.Now,
                    report.UserNumber);
                _reportData = reportData;
                _reportEvents.NewItemEvent.Set();
                string msg = string.Format("收到Report信息 MsgID={0} State={1} mobile={2}", reportData.MSGID, reportData.STAT, reportData.MOBILE_NO);
                OnMsg(msg, MsgLevel.Debug);
            }
            catch (Exception ex)
            {
                OnMsg("[收到Report数据错误]:" + ex.Message, MsgLevel.Err);
            }
        }

        #region SGIP应答处理
        private void DealSubmitResp(byte[] data)
        {
            // The raw bytes are forwarded without parsing. Decoding is left to whoever drains
            // _submitRespQueue after NewItemEvent is set.
            _submitRespData = data;
            _submitRespEvents.NewItemEvent.Set();
        }

        /// <summary>
        /// 处理连接SGIP请求返回
        /// </summary>
        /// <param name="data"></param>
        private void DealConnResp(byte[] data)
        {
            SGIP_Bind_Resp resp = new SGIP_Bind_Resp(data);
            // The client counts as connected only when the bind reply's Result is 0. Any other
            // code clears the flag. The logged text is looked up in StateDictionary for that code.
            _sgipClient.IsConnected = (resp.Result == 0);
            string msg = StateDictionary.stateRespDictionary(resp.Result);            
            OnMsg(msg, MsgLevel.Msg);
        }

        /// <summary>
        /// 断开Sgip连接
        /// </summary>
        private void DealTerminate(byte[] data)
        {
            // Marks the link down before replying. The UnbindResp sent on the client connection
            // echoes the request's three sequence fields.
            _sgipClient.IsConnected = false;

            MessageHeader header = new MessageEventArgs(data).Header;
            _sgipClient.UnbindResp(header.SrcNodeSequence, header.DateSequence, header.Sequence_Id);

            _sgipClient.IsConnected = false;
            OnMsg("服务器主动断开连接", MsgLevel.Msg);
        }
        #endregion
    }
}
