/*
 * Holds one TCP link from the SP to the SMG. Connect opens the socket, sends a Bind with login
 * type 1 and starts a receive thread. Run pushes every framed packet it reads into the shared
 * receive queue and signals NewItemEvent, leaving parsing and the Bind_Resp to whoever drains the
 * queue. Submit, UnbindResp and Terminate write on the current socket from the caller's thread.
 * _closing marks an intended shutdown so that losing the link is not reported as an error, and
 * _isConnected is cleared whenever the link fails or closes.
 */
using System;
using System.Collections.Generic;
using System.Net.Sockets;

namespace TalveLia.SMS.SGIP
{
    /// <summary>
    /// SP 到 SMG 的连接：Bind 后发送 Submit；收到的每个数据包放入接收队列并触发 NewItemEvent
    /// </summary>
    public class SGIPClient : SGIPBase
    {
        private TcpClient _tcpClient;
        private bool _isConnected;
        private bool _closing;
        /// <summary>
        /// Used as the source node number in every Bind, Submit and Unbind this client builds; only
        /// Connect sets it.
        /// </summary>
        private uint _srcNodeSequence;
        private string _corpId = "";
        /// <summary>
        /// There is one instance per client and Connect does not replace it, so long-message
        /// reference numbers are kept across reconnects.
        /// </summary>
        private SmsContent _smsContent = new SmsContent();

        public SGIPClient(Queue<byte[]> receiveQueue, SyncEvents syncEvents)
            : base(receiveQueue, syncEvents)
        {
        }

        /// <summary>
        /// 收到成功的 Bind_Resp 后为 true
        /// </summary>
        public bool IsConnected
        {
            get { return _isConnected; }
            set { _isConnected = value; }
        }

        /// <summary>
        /// 连接 SMG 并发送 Bind（登录类型 1），启动接收线程；应答由接收队列送出
        /// </summary>
        public void Connect(string serverIP, int serverPort, string loginName, string password, uint srcNodeSequence, string corpId)
        {
            // 先结束上一个连接的接收线程（挂起的先恢复），新连接才有自己的接收线程
            Stop();
            // Waits at most five seconds. If the old receive thread is still alive after that,
            // Connect goes on anyway, which is why Run compares its socket with _tcpClient.
            if (_thread != null && _thread.IsAlive)
            {
                _thread.Join(5000);
            }
            _srcNodeSequence = srcNodeSequence;
            _corpId = corpId ?? "";
            // TcpClient.Connect throws when the server is refused or unreachable. The exception
            // reaches the caller, _tcpClient stays as before and no receive thread is started.
            TcpClient tc = new TcpClient();
            tc.Connect(serverIP, serverPort);
            // _tcpClient and _closing are set before StartRun, so the new thread captures this
            // socket and reports its own failures.
            _tcpClient = tc;
            _closing = false;
            Send(tc, SGIP_Bind.Build(1, loginName, password, _srcNodeSequence, 1));
            OnMsg(string.Format("连接SMG {0}:{1} 并发送SGIP_Bind", serverIP, serverPort));
            StartRun();
        }

        protected override void Run()
        {
            // Captures the socket once. After a reconnect _tcpClient points to a new socket, and
            // the checks below keep this stale thread from clearing the new link's state or
            // raising errors for it.
            TcpClient tc = _tcpClient;
            try
            {
                byte[] data;
                // A null packet ends the loop as a clean close by the peer. A read failure,
                // including one caused by Close, goes to the catch instead.
                while ((data = ReadPacket(tc.GetStream())) != null)
                {
                    // Queue<T> is not thread-safe, so code that dequeues must lock the same
                    // SyncRoot.
                    lock (((System.Collections.ICollection)_receiveQueue).SyncRoot)
                    {
                        _receiveQueue.Enqueue(data);
                    }
                    // NewItemEvent is an AutoResetEvent, so packets enqueued before the reader
                    // wakes collapse into one signal, and one wake may find several packets.
                    _syncEvents.NewItemEvent.Set();
                }
                if (tc == _tcpClient)
                {
                    _isConnected = false;
                    // Terminate or Close sets _closing, so an expected disconnect is not reported
                    // as an error.
                    if (!_closing)
                    {
                        OnError("SMG关闭了连接");
                    }
                }
            }
            catch (Exception ex)
            {
                if (tc == _tcpClient)
                {
                    _isConnected = false;
                    if (!_closing)
                    {
                        OnError(ex.Message);
                    }
                }
            }
        }

        /// <summary>
        /// 发送一条短信。文本含非ASCII字符时按UCS2编码；msgSum 大于 1 时带长短信用户数据头；
        /// wapUrl 不为空时发送以 content 为提示文字的 WAP Push。序列号的第三段为 seqId。
        /// </summary>
        public void Submit(string spNumber, string chargeNumber, string userNumber, string content, string linkId, uint seqId, string wapUrl, uint msgSum, uint msgSub)
        {
            // Encoding runs outside the try, so its exceptions reach the caller; only send
            // failures go to OnError.
            byte[] packet = BuildSubmit(spNumber, chargeNumber, userNumber, content, linkId, seqId, wapUrl, msgSum, msgSub);
            try
            {
                Send(_tcpClient, packet);
            }
            catch (Exception ex)
            {
                // A failed write marks the link down. The caller learns of it only through OnError
                // and IsConnected.
                _isConnected = false;
                OnError("发送SGIP_Submit失败：" + ex.Message);
            }
        }

        private byte[] BuildSubmit(string spNumber, string chargeNumber, string userNumber, string content, string linkId, uint seqId, string wapUrl, uint msgSum, uint msgSub)
        {
            uint coding, udhi;
            // Encode also returns the data coding and udhi chosen for the body, and these go into
            // the Submit header so they match the bytes.
            byte[] body = _smsContent.Encode(userNumber, content, wapUrl, msgSum, msgSub, out coding, out udhi);
            return SGIP_Submit.Build(spNumber, chargeNumber, userNumber, _corpId, udhi, coding, body, linkId, _srcNodeSequence, seqId);
        }

        /// <summary>
        /// 应答 SMG 发来的 Unbind
        /// </summary>
        public void UnbindResp(uint srcNodeSequence, uint dateSequence, uint sequenceId)
        {
            try
            {
                Send(_tcpClient, Codec.Pack(SGIP_Command_Id.SGIP_UNBIND_RESP, srcNodeSequence, dateSequence, sequenceId, new byte[0]));
            }
            catch (Exception ex)
            {
                OnError("发送SGIP_Unbind_Resp失败：" + ex.Message);
            }
        }

        /// <summary>
        /// 发送 Unbind 断开连接
        /// </summary>
        public void Terminate(int sequenceId)
        {
            try
            {
                // SMG 应答后关闭连接，这不是错误
                _closing = true;
                // The int sequenceId is cast to uint, so a negative value wraps to a large
                // sequence number.
                Send(_tcpClient, Codec.Pack(SGIP_Command_Id.SGIP_UNBIND, _srcNodeSequence, MessageHeader.NowSequence(), (uint)sequenceId, new byte[0]));
                OnMsg("发送SGIP_Unbind");
            }
            catch (Exception ex)
            {
                OnError("发送SGIP_Unbind失败：" + ex.Message);
            }
        }

        /// <summary>
        /// 停止接收线程
        /// </summary>
        public void StopReceive()
        {
            Stop();
        }

        /// <summary>
        /// 释放连接
        /// </summary>
        public void Exit()
        {
            Close();
        }

        protected override void Close()
        {
            // _closing is set before the socket closes, so the receive thread treats its resulting
            // read failure as expected.
            _closing = true;
            _isConnected = false;
            if (_tcpClient != null)
            {
                _tcpClient.Close();
            }
        }
    }
}
