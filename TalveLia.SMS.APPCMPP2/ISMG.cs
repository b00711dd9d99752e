/*
 * Defines three ISMG values, numbered 1 to 3 rather than from 0.
 */
namespace TalveLia.SMS.APPCMPP2
{
    public enum ISMG
    {
        CM = 1,
        CU = 2,
        TEL = 3
    }
}
