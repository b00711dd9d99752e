/*
 * Signature for log callbacks carrying message text and its MsgLevel.
 */
namespace TalveLia.SMS.APPCMPP2.MyThread
{
    public delegate void MsgEventDelegate(string msg, MsgLevel level);
}
