/*
 * Calls one database reset, retrying every 5 s until it succeeds or ExitThreadEvent is set, after
 * which Run returns and the thread ends.
 */
using System;
using TalveLia.SMS.BusinessFactory;
using TalveLia.SMS.CMPP2;

namespace TalveLia.SMS.APPCMPP2.MyThread.DataThread
{
    /// <summary>
    /// 首次启动时清除本程序在 SMS_MT_CM_WAIT 中留下的标记，失败时每5秒重试
    /// </summary>
    public class MTWaitResetThread : ThreadBase
    {
        private string _out_gateway_id;

        public MTWaitResetThread(SyncEvents syncEvents, string out_gateway_id)
            : base(syncEvents)
        {
            _out_gateway_id = out_gateway_id;
        }

        protected override void Run()
        {
            bool resetok = false;
            do
            {
                try
                {
                    MTBusiness.UpdateMTWait(_out_gateway_id, ShareData.CurrentISMG);
                    // resetok is set only after UpdateMTWait returns, so an exception leaves it
                    // false and the loop waits and tries again. Setting the exit event ends both
                    // the wait and the loop early.
                    resetok = true;
                    OnMsg(string.Format("重置数据库待下行数据{0}成功", _out_gateway_id), MsgLevel.Debug);
                }
                catch (Exception ex)
                {
                    OnMsg("重置数据库数据错误" + ex.Message, MsgLevel.Err);
                }
            } while (!resetok && !_syncEvents.ExitThreadEvent.WaitOne(5000, false));
        }
    }
}
