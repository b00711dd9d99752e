/*
 * Ranks message levels from Err (0) to Debug (3); SysConf defaults to Msg.
 */
namespace TalveLia.SMS.APPCMPP2
{
    public enum MsgLevel
    {
        Err = 0,
        Sys = 1,
        Msg = 2,
        Debug = 3,
    }
}
