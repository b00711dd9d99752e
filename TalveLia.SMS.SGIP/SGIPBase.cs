/*
 * Provides the thread and stream handling shared by the SGIP subclasses. StartRun runs the
 * subclass's Run loop on a single background thread. Thread changes are reported through
 * ThreadStateEvent as Running, Suspended and Stopped, and any exception that escapes Run is
 * reported through ErrorEvent. Stop relies on the subclass's Close to end whatever Run is blocked
 * on, while StopImmediately also aborts the thread. ReadPacket and Send frame packets on a TCP
 * stream using the 4-byte length that begins every SGIP header.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Threading;

namespace TalveLia.SMS.SGIP
{
    /// <summary>
    /// 服务端收到的数据包（Bind 之外）及其连接
    /// </summary>
    public delegate void NetEventDelegate(byte[] data, int count, TcpClient tc);

    /// <summary>
    /// SGIP 客户端与服务端的基类：一个工作线程及其状态、消息和错误事件
    /// </summary>
    public abstract class SGIPBase
    {
        public delegate void ThreadStateDelegate(object sender, ThreadState state);
        public delegate void MessageDelegate(string message);

        public event ThreadStateDelegate ThreadStateEvent;
        public event MessageDelegate MsgEvent;
        public event MessageDelegate ErrorEvent;

        protected Thread _thread;
        /// <summary>
        /// The caller passes in the queue and events; the constructor rejects null for either.
        /// </summary>
        protected Queue<byte[]> _receiveQueue;
        protected SyncEvents _syncEvents;

        protected SGIPBase(Queue<byte[]> receiveQueue, SyncEvents syncEvents)
        {
            if (receiveQueue == null || syncEvents == null)
            {
                throw new Exception("receiveQueue、syncEvents参数不能为空！");
            }
            _receiveQueue = receiveQueue;
            _syncEvents = syncEvents;
        }

        protected void OnMsg(string msg)
        {
            if (MsgEvent != null)
            {
                MsgEvent(msg);
            }
        }

        protected void OnError(string err)
        {
            if (ErrorEvent != null)
            {
                ErrorEvent(err);
            }
        }

        protected void OnThreadState(ThreadState state)
        {
            if (ThreadStateEvent != null)
            {
                ThreadStateEvent(this, state);
            }
        }

        /// <summary>
        /// 启动工作线程；线程已结束时重新建立，挂起时恢复
        /// </summary>
        public void StartRun()
        {
            // A suspended thread is still alive, so the resume check must come first, or the
            // thread would be left suspended.
            if (_thread != null && IsSuspended())
            {
                OnThreadState(ThreadState.Running);
                _thread.Resume();
                return;
            }
            if (_thread == null || !_thread.IsAlive)
            {
                _thread = new Thread(RunThread);
                _thread.IsBackground = true;
                OnThreadState(ThreadState.Running);
                _thread.Start();
            }
        }

        private void RunThread()
        {
            try
            {
                Run();
            }
            catch (ThreadAbortException)
            {
            }
            catch (Exception ex)
            {
                OnError(ex.Message);
            }
            finally
            {
                // Stopped is raised in finally, so it fires on normal return, error and abort.
                // ThreadAbortException is caught separately so an abort is not reported as an
                // error.
                OnThreadState(ThreadState.Stopped);
            }
        }

        public void Suspend()
        {
            try
            {
                if (_thread != null && _thread.IsAlive && !IsSuspended())
                {
                    OnThreadState(ThreadState.Suspended);
                    _thread.Suspend();
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// 结束工作线程：关闭连接，线程随之结束
        /// </summary>
        public virtual void Stop()
        {
            // A suspended thread is resumed first, otherwise it could not notice the closed
            // connection and exit.
            if (_thread != null && IsSuspended())
            {
                _thread.Resume();
            }
            Close();
        }

        public void StopImmediately()
        {
            Close();
            try
            {
                if (_thread != null)
                {
                    _thread.Abort();
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// 线程在等待中被挂起时状态为 SuspendRequested | WaitSleepJoin
        /// </summary>
        private bool IsSuspended()
        {
            // ThreadState is a flag set, so masking catches a thread suspended while waiting as
            // well as a plain suspended one.
            return (_thread.ThreadState & (ThreadState.Suspended | ThreadState.SuspendRequested)) != 0;
        }

        public bool IsStop()
        {
            return _thread == null || !_thread.IsAlive;
        }

        /// <summary>
        /// 工作线程的循环
        /// </summary>
        protected abstract void Run();

        /// <summary>
        /// 关闭连接或监听
        /// </summary>
        protected abstract void Close();

        /// <summary>
        /// 读一个完整的数据包（前4字节为包长度，网络字节序）；连接关闭时返回 null
        /// </summary>
        protected static byte[] ReadPacket(Stream stream, int headerLength = MessageHeader.Length)
        {
            byte[] head = new byte[4];
            if (!ReadFully(stream, head, 0, 4))
            {
                return null;
            }
            uint length = Codec.ReadUInt(head, 0);
            // length is the whole packet including its 4 length bytes. Values below headerLength
            // or above 100000 throw before any buffer is allocated.
            if (length < headerLength || length > 100000)
            {
                throw new IOException("消息长度错误：" + length);
            }
            byte[] data = new byte[length];
            head.CopyTo(data, 0);
            // The 4 bytes already read stay at the front, so data holds the full packet as the
            // message parsers expect.
            if (!ReadFully(stream, data, 4, (int)length - 4))
            {
                return null;
            }
            return data;
        }

        private static bool ReadFully(Stream stream, byte[] buffer, int offset, int count)
        {
            while (count > 0)
            {
                // Read may return fewer bytes than requested, so this loops; 0 means the peer
                // closed the stream.
                int n = stream.Read(buffer, offset, count);
                if (n <= 0)
                {
                    return false;
                }
                offset += n;
                count -= n;
            }
            return true;
        }

        protected static void Send(TcpClient tc, byte[] data)
        {
            // Locking on the TcpClient keeps concurrent Send calls on one connection from
            // interleaving their packet bytes.
            lock (tc)
            {
                tc.GetStream().Write(data, 0, data.Length);
            }
        }
    }
}
