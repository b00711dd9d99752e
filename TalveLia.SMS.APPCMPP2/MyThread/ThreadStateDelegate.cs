/*
 * Signature for reporting a sender object with its ThreadState.
 */
using System.Threading;

namespace TalveLia.SMS.APPCMPP2.MyThread
{
    public delegate void ThreadStateDelegate(object sender, ThreadState state);
}
