/*
 * Accepts SMG connections on one listening port and serves each one on its own background thread.
 * A connection must first Bind with the configured SPID and password; a failed Bind gets result 1
 * and the connection is closed. After a successful Bind, every other packet is handed raw to
 * RecvDataEvent together with its TcpClient, so the handler answers through DeliverResp,
 * ReportResp or UnbindResp on that same connection. Open connections are kept in _clients so Close
 * can end them all.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace TalveLia.SMS.SGIP
{
    /// <summary>
    /// SP 的监听端：SMG 连接后以本地帐号 Bind，再发来 Deliver、Report、Unbind；
    /// 除 Bind 外的每个数据包由 RecvDataEvent 交出，空闲超过 terminateFreeInterval 秒的连接被关闭
    /// </summary>
    public class SGIPServer : SGIPBase
    {
        public event NetEventDelegate RecvDataEvent;

        private string _localIP;
        private int _listenPort;
        private string _localSPID;
        private string _localPASSWD;
        private uint _srcNodeSequence;
        /// <summary>
        /// In seconds. Zero or less leaves the socket read timeout at its default, so idle
        /// connections are then never timed out here.
        /// </summary>
        private int _terminateFreeInterval;
        private TcpListener _listener;
        private List<TcpClient> _clients = new List<TcpClient>();

        public SGIPServer(Queue<byte[]> receiveQueue, SyncEvents syncEvents, string localIP, int listenPort, string localSPID, string localPASSWD, uint srcNodeSequence, int terminateFreeInterval)
            : base(receiveQueue, syncEvents)
        {
            _localIP = localIP;
            _listenPort = listenPort;
            _localSPID = localSPID;
            _localPASSWD = localPASSWD;
            _srcNodeSequence = srcNodeSequence;
            _terminateFreeInterval = terminateFreeInterval;
        }

        protected override void Run()
        {
            // A null or empty local IP listens on all interfaces. A malformed one makes
            // IPAddress.Parse throw before listening starts.
            IPAddress address = string.IsNullOrEmpty(_localIP) ? IPAddress.Any : IPAddress.Parse(_localIP);
            _listener = new TcpListener(address, _listenPort);
            _listener.Start();
            OnMsg(string.Format("SGIP服务端在 {0}:{1} 监听", address, _listenPort));
            try
            {
                while (true)
                {
                    // AcceptTcpClient blocks. Close stops the listener, which makes this call
                    // throw and ends the loop through the catches below.
                    TcpClient tc = _listener.AcceptTcpClient();
                    // Each connection gets its own background thread, so one slow SMG cannot block
                    // accepting others, and these threads do not keep the process alive.
                    Thread thread = new Thread(() => Serve(tc));
                    thread.IsBackground = true;
                    thread.Start();
                }
            }
            catch (SocketException)
            {
                // 监听已关闭
            }
            catch (ObjectDisposedException)
            {
            }
        }

        private void Serve(TcpClient tc)
        {
            lock (_clients)
            {
                _clients.Add(tc);
            }
            if (_terminateFreeInterval > 0)
            {
                // Example: an interval of 60 sets a 60000 ms read timeout. A read that waits
                // longer fails with IOException, which ends the loop and closes the connection.
                tc.ReceiveTimeout = _terminateFreeInterval * 1000;
            }
            bool bound = false;
            try
            {
                byte[] data;
                while ((data = ReadPacket(tc.GetStream())) != null)
                {
                    MessageHeader header = new MessageHeader(data);
                    // Packets that arrive before a successful Bind match neither branch and are
                    // dropped without a reply.
                    if (header.Command_Id == SGIP_Command_Id.SGIP_BIND)
                    {
                        SGIP_Bind bind = new SGIP_Bind(data);
                        // A later Bind on the same connection checks the credentials again. A
                        // wrong one ends the connection even if an earlier Bind succeeded.
                        bound = bind.LoginName == _localSPID && bind.LoginPassword == _localPASSWD;
                        // Result 0 accepts and 1 rejects; the reply echoes the request's three
                        // sequence parts.
                        Send(tc, SGIP_Resp.Build(SGIP_Command_Id.SGIP_BIND_RESP, bound ? 0u : 1u, header.SrcNodeSequence, header.DateSequence, header.Sequence_Id));
                        OnMsg(bound ? "SMG登录成功" : "SMG登录失败：" + bind.LoginName);
                        if (!bound)
                        {
                            break;
                        }
                    }
                    else if (bound && RecvDataEvent != null)
                    {
                        // The handler runs on this connection's thread, so a slow handler delays
                        // reading further packets from this SMG.
                        RecvDataEvent(data, data.Length, tc);
                    }
                }
            }
            catch (IOException)
            {
                OnMsg("SMG连接空闲超时或已断开");
            }
            catch (Exception ex)
            {
                OnError(ex.Message);
            }
            finally
            {
                // Runs on every exit path, including a rejected Bind, an idle timeout and a Close
                // from another thread.
                tc.Close();
                // Removal takes the lock, so it waits while Close is looping over _clients rather
                // than changing the list mid-loop.
                lock (_clients)
                {
                    _clients.Remove(tc);
                }
            }
        }

        public void DeliverResp(uint result, uint srcNodeSequence, uint dateSequence, uint sequenceId, TcpClient tc)
        {
            Reply(tc, SGIP_Resp.Build(SGIP_Command_Id.SGIP_DELIVER_RESP, result, srcNodeSequence, dateSequence, sequenceId));
        }

        public void ReportResp(uint result, uint srcNodeSequence, uint dateSequence, uint sequenceId, TcpClient tc)
        {
            Reply(tc, SGIP_Resp.Build(SGIP_Command_Id.SGIP_REPORT_RESP, result, srcNodeSequence, dateSequence, sequenceId));
        }

        public void UnbindResp(uint srcNodeSequence, uint dateSequence, uint sequenceId, TcpClient tc)
        {
            Reply(tc, Codec.Pack(SGIP_Command_Id.SGIP_UNBIND_RESP, srcNodeSequence, dateSequence, sequenceId, new byte[0]));
        }

        private void Reply(TcpClient tc, byte[] data)
        {
            try
            {
                // Failures are reported but not thrown, so a handler answering a connection that
                // has already closed does not fail.
                Send(tc, data);
            }
            catch (Exception ex)
            {
                OnError("SGIP服务端应答失败：" + ex.Message);
            }
        }

        protected override void Close()
        {
            if (_listener != null)
            {
                _listener.Stop();
            }
            lock (_clients)
            {
                foreach (TcpClient tc in _clients)
                {
                    tc.Close();
                }
            }
        }
    }
}
