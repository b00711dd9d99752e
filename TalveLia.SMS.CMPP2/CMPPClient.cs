/*
 * Keeps one TCP connection to an ISMG and speaks CMPP over it. Connect opens the socket, sends
 * CONNECT and starts a receive thread, and the send methods wrap each command with
 * MessageHeader.Pack. The receive thread only queues raw packets and signals NewItemEvent, so
 * replies, including the CONNECT_RESP, are read by whatever consumes the receive queue. _closing
 * tells the receive thread whether the end of the link was asked for, so only unexpected ends
 * reach OnError.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;
using TalveLia.SMS.SGIP;

namespace TalveLia.SMS.CMPP2
{
    /// <summary>
    /// SP 到 ISMG 的长连接：CONNECT 后发送 SUBMIT 和链路检测；收到的每个数据包放入接收队列并触发 NewItemEvent。
    /// 工作线程、事件和短信内容编码与 SGIP 客户端共用。
    /// </summary>
    public class CMPPClient : SGIPBase
    {
        /// <summary>
        /// Replaced on every Connect. The receive thread compares its own copy with this field to
        /// tell whether a newer connection has taken over.
        /// </summary>
        private TcpClient _tcpClient;
        private bool _isConnected;
        /// <summary>
        /// Set by Terminate and Close and cleared by Connect. While it is true, the end of the
        /// receive loop is not reported as an error.
        /// </summary>
        private bool _closing;
        /// <summary>
        /// Used as the CONNECT source address and as Msg_src in every SUBMIT. A null spId is stored
        /// as empty.
        /// </summary>
        private string _spId = "";
        private SmsContent _smsContent = new SmsContent();

        public CMPPClient(Queue<byte[]> receiveQueue, SyncEvents syncEvents)
            : base(receiveQueue, syncEvents)
        {
        }

        /// <summary>
        /// 收到状态为 0 的 CONNECT_RESP 后为 true
        /// </summary>
        public bool IsConnected
        {
            // The client itself only clears this flag, when the link ends or a send fails. Setting
            // it to true is left to callers of the setter.
            get { return _isConnected; }
            set { _isConnected = value; }
        }

        /// <summary>
        /// 连接 ISMG 并发送 CONNECT（版本 0x20，以当前时间为时间戳），启动接收线程；应答由接收队列送出
        /// </summary>
        public void Connect(string serverIP, int serverPort, string spId, string secret, uint sequenceId)
        {
            // 先结束上一个连接的接收线程（挂起的先恢复），新连接才有自己的接收线程
            Stop();
            // The wait is capped at 5 seconds, after which the connect goes ahead anyway. An old
            // thread that ends later finds that its connection is no longer _tcpClient.
            if (_thread != null && _thread.IsAlive)
            {
                _thread.Join(5000);
            }
            _spId = spId ?? "";
            TcpClient tc = new TcpClient();
            // A failed TCP connect throws out of Connect before any receive thread is started.
            tc.Connect(serverIP, serverPort);
            _tcpClient = tc;
            _closing = false;
            // The MMddHHmmss timestamp is parsed to a uint, and its largest value, 1231235959,
            // fits. This send uses the base Send directly, so a failure throws to the caller
            // instead of being only logged.
            Send(tc, CMPP_CONNECT.Build(_spId, secret ?? "", uint.Parse(DateTime.Now.ToString("MMddHHmmss")), sequenceId));
            OnMsg(string.Format("连接ISMG {0}:{1} 并发送CMPP_CONNECT", serverIP, serverPort));
            StartRun();
        }

        protected override void Run()
        {
            // The connection is captured at start so that a later reconnect cannot change which
            // socket this thread reads.
            TcpClient tc = _tcpClient;
            string error;
            try
            {
                byte[] data;
                // ReadPacket returning null is treated as the ISMG closing the link.
                while ((data = ReadPacket(tc.GetStream(), MessageHeader.Length)) != null)
                {
                    lock (((System.Collections.ICollection)_receiveQueue).SyncRoot)
                    {
                        _receiveQueue.Enqueue(data);
                    }
                    // The event is set after the enqueue, so a woken reader finds the packet
                    // already waiting.
                    _syncEvents.NewItemEvent.Set();
                }
                error = "ISMG关闭了连接";
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }
            // Only the current connection's thread clears IsConnected and reports. A thread left
            // over from before a reconnect exits without touching the new state.
            if (tc == _tcpClient)
            {
                _isConnected = false;
                if (!_closing)
                {
                    OnError(error);
                }
            }
        }

        /// <summary>
        /// Send failures do not propagate. They mark the link down and go to OnError with the
        /// command name.
        /// </summary>
        private void Send(byte[] data, string what)
        {
            try
            {
                Send(_tcpClient, data);
            }
            catch (Exception ex)
            {
                _isConnected = false;
                OnError("发送" + what + "失败：" + ex.Message);
            }
        }

        /// <summary>
        /// 发送一条短信（要求状态报告），序列号为 seqId；内容编码见 SmsContent
        /// </summary>
        public void Submit(ulong msgId, string mobileNo, string content, uint seqId, string servCode, string feeType, string fee,
            string longServNo, string wapUrl, uint msgSum, uint msgSub)
        {
            uint fmt, udhi;
            byte[] body = _smsContent.Encode(mobileNo, content, wapUrl, msgSum, msgSub, out fmt, out udhi);
            // Math.Max turns a 0 into 1 for both packet fields, so a single message can pass
            // msgSum and msgSub as 0 or 1.
            Send(CMPP_SUBMIT.Build(msgId, Math.Max(msgSum, 1), Math.Max(msgSub, 1), servCode, udhi, fmt, _spId, feeType, fee, longServNo, mobileNo, body, seqId),
                "CMPP_SUBMIT");
        }

        /// <summary>
        /// 链路检测
        /// </summary>
        public void ActiveTest(uint sequenceId)
        {
            Send(MessageHeader.Pack(CMPP_Command_Id.CMPP_ACTIVE_TEST, sequenceId, new byte[0]), "CMPP_ACTIVE_TEST");
        }

        /// <summary>
        /// 应答 ISMG 的链路检测
        /// </summary>
        public void ActiveTestResp(uint sequenceId)
        {
            // The response body is a single zero byte.
            Send(MessageHeader.Pack(CMPP_Command_Id.CMPP_ACTIVE_TEST_RESP, sequenceId, new byte[1]), "CMPP_ACTIVE_TEST_RESP");
        }

        /// <summary>
        /// 应答 ISMG 送来的 DELIVER（上行短信或状态报告）
        /// </summary>
        public void DeliverResp(ulong msgId, uint result, uint sequenceId)
        {
            byte[] body = new byte[9];
            MessageHeader.WriteMsgId(body, 0, msgId);
            body[8] = (byte)result;
            Send(MessageHeader.Pack(CMPP_Command_Id.CMPP_DELIVER_RESP, sequenceId, body), "CMPP_DELIVER_RESP");
        }

        /// <summary>
        /// 应答 ISMG 的拆除连接请求
        /// </summary>
        public void TerminateResp(uint sequenceId)
        {
            Send(MessageHeader.Pack(CMPP_Command_Id.CMPP_TERMINATE_RESP, sequenceId, new byte[0]), "CMPP_TERMINATE_RESP");
        }

        /// <summary>
        /// 请求拆除连接；ISMG 应答后关闭连接，这不是错误
        /// </summary>
        public void Terminate(uint sequenceId)
        {
            // _closing is set before sending, so the close that follows the ISMG's reply is not
            // reported. A failed send is still reported through OnError.
            _closing = true;
            Send(MessageHeader.Pack(CMPP_Command_Id.CMPP_TERMINATE, sequenceId, new byte[0]), "CMPP_TERMINATE");
        }

        /// <summary>
        /// The close is marked as intended before the socket is closed, so the receive thread's
        /// exit is not treated as an error.
        /// </summary>
        protected override void Close()
        {
            _closing = true;
            _isConnected = false;
            if (_tcpClient != null)
            {
                _tcpClient.Close();
            }
        }
    }
}
