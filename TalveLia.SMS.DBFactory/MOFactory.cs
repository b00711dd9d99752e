/*
 * Stores one uplink message as a new row in sms_mo_wait. AddMOInfo turns each MOInfo field into a
 * typed SQL parameter and runs a parameterized INSERT through the shared DBHelper, so no field
 * value is spliced into the SQL text. The method catches nothing and returns nothing, so any
 * exception from DBHelper reaches the caller.
 */
#region
using System;
using System.Data;
using System.Data.SqlClient;
using TalveLia.DBHelpers.MSSqlDB;
using TalveLia.SMS.Entity;
#endregion
namespace TalveLia.SMS.DBFactory
{
    /// <summary>
    /// 上行类数据操作类
    /// </summary>
    public class MOFactory
    {

        /// <summary>
        /// 增加上行数据
        /// </summary>
        /// <param name="mo"></param>
        public static void AddMOInfo(MOInfo mo)
        {
            // MSGID goes in as its ToString text in a VarChar(50). The size arguments, such as 160
            // for SMS_CONTENT and 1 for MOBILE_NO_TYPE, are the declared parameter lengths handed
            // to MakeInParam.
            SqlParameter[] param = new SqlParameter[]
                                       {
                                           DBHelper.MakeInParam("@GUID", SqlDbType.VarChar, 50, mo.Guid),
                                           DBHelper.MakeInParam("@MSGID", SqlDbType.VarChar, 50, mo.MSGID.ToString()),
                                           DBHelper.MakeInParam("@UP_TIME", SqlDbType.DateTime, 20, mo.UP_TIME),
                                           DBHelper.MakeInParam("@LONG_SERV_NO", SqlDbType.VarChar, 30,
                                                                mo.LONG_SERV_NO),
                                           DBHelper.MakeInParam("@SERV_CODE", SqlDbType.VarChar, 10, mo.SERV_CODE),
                                           DBHelper.MakeInParam("@MOBILE_NO", SqlDbType.VarChar, 32, mo.MOBILE_NO),
                                           DBHelper.MakeInParam("@MOBILE_NO_TYPE", SqlDbType.Char, 1, mo.MOBILE_NO_TYPE),
                                           DBHelper.MakeInParam("@SMS_CONTENT", SqlDbType.VarChar, 160, mo.SMS_CONTENT),
                                           DBHelper.MakeInParam("@LINK_ID", SqlDbType.VarChar, 20, mo.LINKID),
                                           DBHelper.MakeInParam("@OUT_GATEWAY_ID", SqlDbType.VarChar, 20, mo.OUT_GATEWAY_ID)
                                       };
            string sql = "Insert into sms_mo_wait (GUID,MSGID,UP_TIME,LONG_SERV_NO,SERV_CODE,MOBILE_NO,MOBILE_NO_TYPE,SMS_CONTENT,LINK_ID,OUT_GATEWAY_ID) values(@GUID,@MSGID,@UP_TIME,@LONG_SERV_NO,@SERV_CODE,@MOBILE_NO,@MOBILE_NO_TYPE,@SMS_CONTENT,@LINK_ID,@OUT_GATEWAY_ID)";

            //执行sql语句，向mo_wait表插入一条数据
            DBHelper.ExecuteScalar(CommandType.Text, sql, param);
        }
    }
}
