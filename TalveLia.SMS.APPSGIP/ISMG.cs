/*
 * Declares the three ISMG values, numbered one to three explicitly.
 */
namespace TalveLia.SMS.APPSGIP
{
   public enum ISMG
    {
        CM=1,
        CU=2,
        TEL=3
    }
}
