/*
 * Abstract base for worker threads that drive a CMPPClient. It adds the client to the
 * synchronisation events that ThreadBase already holds, and construction fails when no client is
 * given.
 */
using System;
using TalveLia.SMS.CMPP2;

namespace TalveLia.SMS.APPCMPP2.MyThread.CMPPThread
{
    /// <summary>
    /// CMPP线程基类
    /// </summary>
    public abstract class CMPPThreadBase : ThreadBase
    {
        /// <summary>
        /// Shared by the subclasses, which all drive this one client.
        /// </summary>
        protected CMPPClient _cmppClient;

        public CMPPThreadBase(CMPPClient cmppClient, SyncEvents syncEvents)
            : base(syncEvents)
        {
            if (cmppClient == null)
            {
                // A null client is rejected here, so subclasses can use _cmppClient without
                // checking it.
                throw new Exception("cmppClient参数不能为空！");
            }
            _cmppClient = cmppClient;
        }
    }
}
