/*
 * Data access for the USERINFO table: login check, online-status updates, paging, lookup by UUID
 * or logon id, insert, update, delete and counting. Every call goes through Database with
 * parameterized SQL. Insert and update share UserParams, which binds sixteen values from a
 * UserInfo, and each statement uses only the names it needs. Updates and deletes address a user by
 * the UUID string, while paging orders rows by USERID.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using BaseDB;
using Entities;

namespace Factory
{
    /// <summary>
    /// 用户信息存取。
    /// </summary>
    public class UserInfoFactory
    {
        /// <summary>
        /// 验证用户，返回启用用户的UUID；不匹配时返回空字符串。
        /// </summary>
        public static string CheckUser(string logonid, string password)
        {
            // Both values are compared by SQL equality as given, and only rows with ENABLED=1 can
            // match.
            SqlParameter[] paras = new SqlParameter[]
            {
                Database.MakeInParam("@LOGONID", SqlDbType.VarChar, 32, logonid),
                Database.MakeInParam("@PASSWD", SqlDbType.VarChar, 32, password)
            };
            string sql = "SELECT UUID FROM [dbo].[USERINFO] WHERE LOGONID=@LOGONID AND PASSWD=@PASSWD AND ENABLED=1";
            // With no matching row the scalar is null and the method returns ""; a NULL UUID
            // arrives as DBNull, whose ToString is also empty.
            object uuid = Database.ExecuteScalar(CommandType.Text, sql, paras);
            return uuid == null ? "" : uuid.ToString();
        }

        /// <summary>
        /// 更新在线状态；带登录IP时同时记下最后登录IP和时间。
        /// </summary>
        public static bool UpdateOnline(UserInfo ui)
        {
            // The time parameter is always built but is used only by the longer statement.
            SqlParameter[] paras = new SqlParameter[]
            {
                Database.MakeInParam("@ONLINE_FLAG", SqlDbType.VarChar, 1, ui.OnlineFlag),
                Database.MakeInParam("@LAST_LOGON_IP", SqlDbType.VarChar, 16, ui.Lastloginip),
                Database.MakeInParam("@LAST_LOGON_TIME", SqlDbType.DateTime, 8, ui.Lastlogintime),
                Database.MakeInParam("@UUID", SqlDbType.VarChar, 50, ui.UUID)
            };
            // With an empty login IP, this sets the flag and writes the empty string to
            // ONLINE_IPADDR, leaving LAST_LOGON_IP and LAST_LOGON_TIME as they were.
            string sql = "UPDATE [dbo].[USERINFO] SET ONLINE_FLAG=@ONLINE_FLAG,ONLINE_IPADDR=@LAST_LOGON_IP WHERE UUID=@UUID";
            if (ui.Lastloginip.Length > 0)
            {
                // The one @LAST_LOGON_IP value fills both the online IP and the last-logon IP
                // columns.
                sql = "UPDATE [dbo].[USERINFO] SET ONLINE_FLAG=@ONLINE_FLAG,ONLINE_IPADDR=@LAST_LOGON_IP,LAST_LOGON_IP=@LAST_LOGON_IP,LAST_LOGON_TIME=@LAST_LOGON_TIME WHERE UUID=@UUID";
            }
            // Returns true when at least one row has the UUID.
            return Database.ExecuteNonQuery(CommandType.Text, sql, paras) > 0;
        }

        /// <summary>
        /// 获取分页用户记录。
        /// </summary>
        public static DataTable GetUserList(int pagesize, int pageindex)
        {
            SqlParameter[] paras = new SqlParameter[]
            {
                Database.MakeInParam("@PageSize", SqlDbType.Int, 32, pagesize),
                Database.MakeInParam("@PageIndex", SqlDbType.Int, 32, pageindex)
            };

            // This uses the same paging as the other factories, ordered by USERID: pagesize 20
            // with pageindex 2 gives rows 21 to 40.
            string sql = " SELECT * FROM ";
            sql += " (SELECT ROW_NUMBER() OVER (ORDER BY USERID) AS Row, * FROM [dbo].[USERINFO]) as list";
            sql += "  WHERE ROW BETWEEN (@PageIndex - 1) * @PageSize + 1 and @PageIndex*@PageSize";

            return Database.ExecuteDataset(CommandType.Text, sql, paras).Tables[0];
        }

        public static DataTable GetUserByUUID(string uuid)
        {
            SqlParameter[] paras = new SqlParameter[]
            {
                Database.MakeInParam("@UUID", SqlDbType.VarChar, 50, uuid)
            };
            string sql = "SELECT * FROM [dbo].[USERINFO] WHERE UUID=@UUID";
            // Returns an empty table, not null, when no user has the UUID.
            return Database.ExecuteDataset(CommandType.Text, sql, paras).Tables[0];
        }

        public static void AddUser(UserInfo user)
        {
            // All sixteen columns are written. Parameters bind by name, so their order in
            // UserParams does not matter.
            string sql = " INSERT INTO [dbo].[USERINFO]"
                + " (UUID,USERNAME,PINYIN,GENDER,SYSTEMTIME,UNITID,OFFICENUMBER,MOBILE,FAX,EMAIL,LOGONID,PASSWD,PRIORITY,WG_UUID,ENABLED,REMARK)"
                + " values(@UUID,@USERNAME,@PINYIN,@GENDER,@SYSTEMTIME,@UNITID,@OFFICENUMBER,@MOBILE,@FAX,@EMAIL,@LOGONID,@PASSWD,@PRIORITY,@WG_UUID,@ENABLED,@REMARK)";
            Database.ExecuteNonQuery(CommandType.Text, sql, UserParams(user));
        }

        public static void UpdateUser(UserInfo user)
        {
            // PINYIN, SYSTEMTIME and REMARK are left unchanged, although UserParams still sends
            // their parameters.
            string sql = " UPDATE [dbo].[USERINFO]"
                + " SET USERNAME=@USERNAME,GENDER=@GENDER,UNITID=@UNITID,OFFICENUMBER=@OFFICENUMBER,MOBILE=@MOBILE,FAX=@FAX,EMAIL=@EMAIL,"
                + "LOGONID=@LOGONID,PASSWD=@PASSWD,PRIORITY=@PRIORITY,WG_UUID=@WG_UUID,ENABLED=@ENABLED"
                + " WHERE UUID=@UUID";
            Database.ExecuteNonQuery(CommandType.Text, sql, UserParams(user));
        }

        private static SqlParameter[] UserParams(UserInfo user)
        {
            // Any null property of the UserInfo is sent as SQL NULL through MakeInParam, and
            // strings longer than the declared size are cut to that size.
            return new SqlParameter[]
            {
                Database.MakeInParam("@UUID", SqlDbType.VarChar, 50, user.UUID),
                Database.MakeInParam("@USERNAME", SqlDbType.NVarChar, 32, user.UserName),
                Database.MakeInParam("@PINYIN", SqlDbType.VarChar, 32, user.PinYin),
                Database.MakeInParam("@GENDER", SqlDbType.Char, 1, user.Gender),
                Database.MakeInParam("@SYSTEMTIME", SqlDbType.DateTime, 8, user.SystemTime),
                Database.MakeInParam("@UNITID", SqlDbType.Int, 32, user.UnitId),
                Database.MakeInParam("@OFFICENUMBER", SqlDbType.VarChar, 32, user.OfficeNumber),
                Database.MakeInParam("@MOBILE", SqlDbType.VarChar, 32, user.Mobile),
                Database.MakeInParam("@FAX", SqlDbType.VarChar, 32, user.Fax),
                Database.MakeInParam("@EMAIL", SqlDbType.VarChar, 64, user.Email),
                Database.MakeInParam("@LOGONID", SqlDbType.VarChar, 32, user.LoginId),
                Database.MakeInParam("@PASSWD", SqlDbType.VarChar, 32, user.Passwd),
                Database.MakeInParam("@PRIORITY", SqlDbType.VarChar, 100, user.Priority),
                Database.MakeInParam("@WG_UUID", SqlDbType.Int, 32, user.Wg_UUID),
                Database.MakeInParam("@ENABLED", SqlDbType.Int, 32, user.Enabled),
                Database.MakeInParam("@REMARK", SqlDbType.NVarChar, 256, user.Remark)
            };
        }

        public static bool ExistUserByLogonid(string logonid)
        {
            SqlParameter[] paras = new SqlParameter[]
            {
                Database.MakeInParam("@LOGONID", SqlDbType.VarChar, 32, logonid)
            };
            string sql = "SELECT COUNT(0) FROM [dbo].[USERINFO] WHERE LOGONID=@LOGONID";
            // Every matching row counts whatever its ENABLED value, so a disabled account still
            // holds its logon id.
            return Convert.ToInt32(Database.ExecuteScalar(CommandType.Text, sql, paras)) > 0;
        }

        public static void DeleteUserByUUID(string uuid)
        {
            SqlParameter[] paras = new SqlParameter[]
            {
                Database.MakeInParam("@UUID", SqlDbType.VarChar, 50, uuid)
            };
            string sql = "DELETE FROM [dbo].[USERINFO] WHERE UUID=@UUID";
            // A UUID that matches nothing deletes nothing and raises no error.
            Database.ExecuteNonQuery(CommandType.Text, sql, paras);
        }

        public static int CountUser()
        {
            string sql = "SELECT COUNT(0) FROM [dbo].[USERINFO]";
            // COUNT(0) gives a SQL int, which arrives boxed as Int32, so the direct cast matches.
            return (int)Database.ExecuteScalar(CommandType.Text, sql);
        }
    }
}
