/*
 * Defines four message levels and a callback that takes a message text with its level.
 */
using System.Xml.Serialization;

namespace TalveLia.SMS.APPSGIP
{
    public enum MsgLevel
    {
        Err, Sys, Msg, Debug
    }
}

namespace TalveLia.SMS.APPSGIP.MyThread
{
    public delegate void MsgEventDelegate(string msg, MsgLevel level);
}
