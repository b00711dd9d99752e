/*
 * Declares a callback that passes a sender together with a thread state.
 */
using System.Threading;
using TalveLia.SMS.SGIP;

namespace TalveLia.SMS.APPSGIP.MyThread
{
    public delegate void ThreadStateDelegate(object sender,ThreadState state);
}
