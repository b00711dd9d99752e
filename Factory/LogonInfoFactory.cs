/*
 * Stores login records in the logoninfo table and reads them back one page at a time, newest login
 * first. AddLogonInfo binds each LogonInfo field as a typed parameter for a single insert, and
 * GetLogonList numbers all rows by logontime with ROW_NUMBER and keeps only the requested page's
 * slice.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using BaseDB;
using Entities;

namespace Factory
{
    public class LogonInfoFactory
    {
        /// <summary>
        /// 添加登录信息
        /// </summary>
        /// <param name="logoninfo">登录信息到数据库</param>
        public static void AddLogonInfo(LogonInfo logoninfo)
        {
            // Each parameter carries a declared length, such as 16 characters for the IP address
            // and 128 for the session id.
            SqlParameter[] paras = new SqlParameter[]
            {
                Database.MakeInParam("@logonid",SqlDbType.VarChar,32,logoninfo.LogonId),
                Database.MakeInParam("@logontime",SqlDbType.DateTime,8,logoninfo.LogonTime),
                Database.MakeInParam("@logouttime",SqlDbType.DateTime,8,logoninfo.LogoutTime),
                Database.MakeInParam("@logonip",SqlDbType.VarChar,16,logoninfo.LogonIp),
                Database.MakeInParam("@logon_pcname",SqlDbType.VarChar,64,logoninfo.Logon_Pcname),
                Database.MakeInParam("@logon_sessionid",SqlDbType.VarChar,128,logoninfo.Logon_Sessionid),
                Database.MakeInParam("@active_info",SqlDbType.VarChar,128,logoninfo.Active_Info),
                Database.MakeInParam("@online_path",SqlDbType.VarChar,128,logoninfo.Online_Path)
            };
            string sql = "insert into logoninfo(logonid,logontime,logouttime,logonip,logon_pcname,logon_sessionid,active_info,online_path)" +
                        "values(@logonid,@logontime,@logouttime,@logonip,@logon_pcname,@logon_sessionid,@active_info,@online_path)";
            Database.ExecuteNonQuery(CommandType.Text, sql, paras);
        }

        /// <summary>
        /// 获取登录信息记录。
        /// </summary>
        /// <param name="pagesize">页面大小。</param>
        /// <param name="pageindex">页码。</param>
        /// <returns>登录信息记录。</returns>
        public static DataTable GetLogonList(int pagesize, int pageindex)
        {
            SqlParameter[] paras = new SqlParameter[]
            {
			    Database.MakeInParam("@PageSize", SqlDbType.Int, 32, pagesize),
			    Database.MakeInParam("@PageIndex", SqlDbType.Int, 32, pageindex)
            };

            string sql = " SELECT * FROM ";
            // Descending order makes Row 1 the most recent login.
            sql += " (SELECT ROW_NUMBER() OVER (ORDER BY logontime DESC) AS Row, * FROM [dbo].[LOGONINFO]) as list";
            // Page N of size S keeps rows (N-1)*S+1 to N*S. For example, page 3 of size 10 returns
            // rows 21 to 30, and a page index of 0 or below returns an empty table.
            sql += "  WHERE ROW BETWEEN (@PageIndex - 1) * @PageSize + 1 and @PageIndex*@PageSize";

            return Database.ExecuteDataset(CommandType.Text, sql, paras).Tables[0];
        }
    }
}
