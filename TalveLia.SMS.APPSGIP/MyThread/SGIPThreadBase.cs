/*
 * Abstract base for SGIP worker threads that adds a required SGIPClient to ThreadBase, throws when
 * it is null, and exposes it to subclasses as _sgipClient.
 */
using System;
using TalveLia.SMS.SGIP;

namespace TalveLia.SMS.APPSGIP.MyThread
{
    /// <summary>
    /// SGIP线程基类
    /// </summary>
    public abstract class SGIPThreadBase:ThreadBase
    {
        protected SGIPClient _sgipClient;
        public SGIPThreadBase(SGIPClient sgipClient, SyncEvents syncEvent)
            : base(syncEvent)
        {
            if (sgipClient == null)
            {
                throw (new Exception("sgipClient参数不能为空！"));
            }
            _sgipClient = sgipClient;
        }
        
    }
}
