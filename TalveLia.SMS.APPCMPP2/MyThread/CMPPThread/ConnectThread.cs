/*
 * Keeps the CMPPClient connected. Run checks, each time it wakes, whether the client is connected
 * and calls Connect if not. It wakes when any event in the array is signalled or after 10 seconds,
 * and leaves the loop when the wait returns index 1. Connect logs the target taken from SysConf,
 * then starts the connection with the configured server, SP id, password and a sequence id from
 * ShareData. After that it polls for up to ten seconds, which also spaces out retries.
 */
using System;
using System.Threading;
using TalveLia.SMS.CMPP2;

namespace TalveLia.SMS.APPCMPP2.MyThread.CMPPThread
{
    /// <summary>
    /// 连接线程：收到连接事件（或每10秒检查一次）时，若未连接则连接ISMG并发送CONNECT
    /// </summary>
    public class ConnectThread : CMPPThreadBase
    {
        public ConnectThread(CMPPClient cmppClient, SyncEvents connectEvents)
            : base(cmppClient, connectEvents)
        {
        }

        public override void Stop()
        {
            // Stop only goes through StopByExitEvent; Run calls base.Stop itself once its loop has
            // ended.
            StopByExitEvent();
        }

        protected override void Run()
        {
            do
            {
                // The check and the whole connect attempt, up to about 10 seconds, hold this lock,
                // so other code locking the same object waits for the attempt to finish.
                lock (_syncSuspendLogLockObject)
                {
                    if (!_cmppClient.IsConnected)
                    {
                        Connect();
                    }
                }
            } while (WaitHandle.WaitAny(_syncEvents.EventArray, 10000, false) != 1);

            // base.Stop runs only after the loop has ended.
            base.Stop();
        }

        /// <summary>
        /// 连接并发送CONNECT，最多等10秒应答，期间不再重连
        /// </summary>
        private void Connect()
        {
            try
            {
                OnMsg(string.Format("连接ISMG {0}:{1}", SysConf.Instance.ServerIP, SysConf.Instance.ServerPort), MsgLevel.Sys);
                _cmppClient.Connect(SysConf.Instance.ServerIP, SysConf.Instance.ServerPort, SysConf.Instance.SPID, SysConf.Instance.PASSWD, ShareData.SeqID);
            }
            catch (Exception ex)
            {
                // A failed attempt is only logged, and the wait below still runs, so retries come
                // at most about every 10 seconds.
                OnMsg("连接ISMG失败：" + ex.Message, MsgLevel.Err);
            }
            // This makes at most 100 waits of 100 ms, about 10 seconds, and stops as soon as
            // IsConnected becomes true.
            for (int i = 0; i < 100 && !_cmppClient.IsConnected; i++)
            {
                // If the exit event is signalled, the wait ends at once and control returns to the
                // loop in Run.
                if (_syncEvents.ExitThreadEvent.WaitOne(100, false))
                {
                    return;
                }
            }
        }
    }
}
