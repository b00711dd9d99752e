/*
 * Keeps the SGIP link up from a worker thread. Each pass restarts the local SGIP server if it has
 * stopped and connects the client if it is not connected. One pass runs as soon as the thread
 * starts. After that a pass runs on any signalled event other than index 1, or after 10 seconds
 * with no signal, and index 1 ends the thread.
 */
using System;
using System.Threading;
using TalveLia.SMS.SGIP;

namespace TalveLia.SMS.APPSGIP.MyThread.SGIPThread
{
    /// <summary>
    /// 连接线程：收到连接事件（或每10秒检查一次）时，若客户端未连接则连接SMG并Bind；
    /// SGIP服务端已停止时重新启动它
    /// </summary>
    public class ConnectThread : SGIPThreadBase
    {
        private SGIPServer _sgipServer;

        public ConnectThread(SGIPServer sgipServer, SGIPClient sgipClient, SyncEvents connectEvents)
            : base(sgipClient, connectEvents)
        {
            if (sgipServer == null)
            {
                throw new Exception("ConnectThread参数不能为空！");
            }
            _sgipServer = sgipServer;
        }

        public override void Stop()
        {
            // A suspended thread could not reach the wait that sees ExitThreadEvent, so StartRun
            // is called for it first.
            if (_thread != null && (_thread.ThreadState & (ThreadState.Suspended | ThreadState.SuspendRequested)) != 0)
            {
                StartRun();
            }
            _syncEvents.ExitThreadEvent.Set();
        }

        protected override void Run()
        {
            do
            {
                // The suspend lock covers the whole pass, including up to 10 seconds of waiting
                // inside Connect.
                lock (_syncSuspendLogLockObject)
                {
                    if (_sgipServer.IsStop())
                    {
                        _sgipServer.StartRun();
                    }
                    if (!_sgipClient.IsConnected)
                    {
                        Connect();
                    }
                }
            } while (WaitHandle.WaitAny(_syncEvents.EventArray, 10000, false) != 1);

            base.Stop();
        }

        /// <summary>
        /// 连接并Bind，最多等10秒Bind应答，期间不再重连
        /// </summary>
        private void Connect()
        {
            try
            {
                OnMsg(string.Format("连接SMG {0}:{1}", SysConf.Instance.ServerIP, SysConf.Instance.ServerPort), MsgLevel.Sys);
                // A failed connect is only logged, and the wait loop below still runs.
                _sgipClient.Connect(SysConf.Instance.ServerIP, SysConf.Instance.ServerPort, SysConf.Instance.SPID, SysConf.Instance.PASSWD,
                    SysConf.Instance.SrcNodeSequence, SysConf.Instance.CorpID);
            }
            catch (Exception ex)
            {
                OnMsg("连接SMG失败：" + ex.Message, MsgLevel.Err);
            }
            // 100 rounds of 100 ms give up to 10 seconds. The loop stops early once the client is
            // connected, and returns at once when ExitThreadEvent is set.
            for (int i = 0; i < 100 && !_sgipClient.IsConnected; i++)
            {
                if (_syncEvents.ExitThreadEvent.WaitOne(100, false))
                {
                    return;
                }
            }
        }
    }
}
