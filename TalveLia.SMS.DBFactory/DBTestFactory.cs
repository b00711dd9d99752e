/*
 * Checks that the database answers by asking SQL Server for its clock and returning that server
 * time to the caller.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using TalveLia.DBHelpers.MSSqlDB;

namespace TalveLia.SMS.DBFactory
{
    /// <summary>
    /// 数据库测试操作类
    /// </summary>
    public class DBTestFactory
    {
        /// <summary>
        /// 测试数据库连接
        /// </summary>
        public static DateTime TestDB()
        {
            string sql = "select getdate()";

            using( SqlDataReader sdr = DBHelper.ExecuteReader(CommandType.Text,sql))
            {
                // Read must move to the single row before GetDateTime can read column 0.
                sdr.Read();
                return sdr.GetDateTime(0);
            }
        }

    }
}
