/*
 * Calls MTBusiness.UpdateMTWait for one outgoing gateway and the current ISMG, repeating every 5
 * seconds after each failure until a call succeeds or exit is signalled.
 */
using System;
using TalveLia.SMS.SGIP;
using TalveLia.SMS.APPSGIP.MyThread;
using TalveLia.SMS.BusinessFactory;

namespace TalveLia.SMS.APPSGIP.MyThread.DataThread
{
    /// <summary>
    /// Resets the database's pending records for one gateway, retrying until it succeeds.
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
            // Success ends the loop at once, with no wait; a failure leaves resetok false, so the
            // thread waits 5 s and tries again, unless exit is signalled during the wait.
            do
            {
                try
                {
                    MTBusiness.UpdateMTWait(_out_gateway_id, ShareData.CurrentISMG);
                    //重置成功
                    resetok = true;
                    //打印日志，可以跳出
                    OnMsg(string.Format("重置数据库待下行数据{0}成功", _out_gateway_id), MsgLevel.Debug);
                }
                catch (Exception ex)
                {
                    OnMsg("重置数据库数据错误" + ex.Message, MsgLevel.Err);
                }

            } while (!resetok && !_syncEvents.ExitThreadEvent.WaitOne(5000, false)); //结束线程信号
        }
    }
}
