/*
 * Queries and maintains short and multimedia message records in SMS_MT, and reads single settings
 * from SYSCONF. GetSMSInfo and GetSMSInfoCount build the same optional filter clauses from
 * whichever arguments are non-empty, so the page rows and the total a caller uses for its pager
 * describe the same set of messages. Single records are fetched or removed by GUID.
 * GetSMSInfoByGuid maps a row into an SMSInfo, and AddSMSInfo writes one with the same column set.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using BaseDB;
using Entities;

namespace Factory
{
    /// <summary>
    /// 短彩信信息查询。
    /// </summary>
    public class SMSFactory
    {
        /// <summary>
        /// 获取分页短彩信信息记录。
        /// </summary>
        /// <param name="pagesize">页面大小。</param>
        /// <param name="pageindex">页码。</param>
        /// <param name="phoneNumber">手机号码。</param>
        /// <param name="subNumber">子号。</param>
        /// <param name="sendTimeBegin">发送开始时间。</param>
        /// <param name="sendTimeEnd">发送结束时间。</param>
        /// <returns>短彩信信息记录。</returns>
        public static DataTable GetSMSInfo(int pagesize, int pageindex, string phoneNumber, string subNumber, string sendTimeBegin, string sendTimeEnd)
        {
            // The filters are appended inside the subquery, so ROW_NUMBER numbers only matching
            // messages. The "WHERE 1=1" base lets every optional condition start with AND.
            string sql = " SELECT GUID,MOBILE_NO,SMS_CONTENT,SERV_NO,WAPURL,INTO_TIME,MSGSUM,MSGSUB FROM "
            + " (SELECT ROW_NUMBER() OVER (ORDER BY INTO_TIME DESC) AS Row, a.* FROM [dbo].[SMS_MT] AS a WHERE 1=1 ";
            // Each filter is skipped when its argument is null or empty, so calling with four
            // empty strings pages through every message.
            if (!string.IsNullOrEmpty(phoneNumber))
            {
                sql += " AND MOBILE_NO=@MOBILE_NO ";
            }
            if (!string.IsNullOrEmpty(subNumber))
            {
                sql += " AND SERV_NO=@SERV_NO ";
            }
            // Both time bounds are inclusive, and supplying only one gives an open-ended range.
            if (!string.IsNullOrEmpty(sendTimeBegin))
            {
                sql += " AND INTO_TIME>=@INTO_TIME1 ";
            }
            if (!string.IsNullOrEmpty(sendTimeEnd))
            {
                sql += " AND INTO_TIME<=@INTO_TIME2 ";
            }
            // The outer ORDER BY is needed because the BETWEEN filter alone does not fix the order
            // of the result. For pageindex 2 and pagesize 15, the page holds rows 16 to 30, newest
            // first.
            sql += " ) AS list WHERE ROW BETWEEN (@PageIndex - 1) * @PageSize + 1 and @PageIndex*@PageSize " 
            + " ORDER BY INTO_TIME DESC ";



            // Parameters for every filter are bound even when their clause was not appended; the
            // query text decides which ones are referenced.
            SqlParameter[] paras = new SqlParameter[]
            {
			    Database.MakeInParam("@PageSize", SqlDbType.Int, 32, pagesize),
			    Database.MakeInParam("@PageIndex", SqlDbType.Int, 32, pageindex),
                Database.MakeInParam( "@MOBILE_NO", SqlDbType.VarChar, 21, phoneNumber),
                Database.MakeInParam( "@SERV_NO", SqlDbType.VarChar, 8, subNumber),
				Database.MakeInParam( "@INTO_TIME1", SqlDbType.VarChar, 32, sendTimeBegin),
				Database.MakeInParam( "@INTO_TIME2", SqlDbType.VarChar, 32, sendTimeEnd),
				Database.MakeInParam( "@WAPURL", SqlDbType.VarChar, 32, sendTimeEnd)

            };

            
            return Database.ExecuteDataset(CommandType.Text, sql, paras).Tables[0];
        }

        /// <summary>
        /// 获取短彩信信息记录总数。
        /// </summary>
        /// <param name="phoneNumber">手机号码。</param>
        /// <param name="subNumber">子号。</param>
        /// <param name="sendTimeBegin">发送开始时间。</param>
        /// <param name="sendTimeEnd">发送结束时间。</param>
        /// <returns>短彩信信息记录总数。</returns>
        public static int GetSMSInfoCount(string phoneNumber, string subNumber, string sendTimeBegin, string sendTimeEnd)
        {
            // Applies the same four optional conditions as GetSMSInfo, so the two lists must be
            // kept in step when a filter is added or changed.
            string sql = " SELECT COUNT(0) FROM [dbo].[SMS_MT]  WHERE 1=1 ";
            if (!string.IsNullOrEmpty(phoneNumber))
            {
                sql += " AND MOBILE_NO=@MOBILE_NO ";
            }
            if (!string.IsNullOrEmpty(subNumber))
            {
                sql += " AND SERV_NO=@SERV_NO ";
            }
            if (!string.IsNullOrEmpty(sendTimeBegin))
            {
                sql += " AND INTO_TIME>=@INTO_TIME1 ";
            }
            if (!string.IsNullOrEmpty(sendTimeEnd))
            {
                sql += " AND INTO_TIME<=@INTO_TIME2 ";
            }

            SqlParameter[] paras = new SqlParameter[]
            {
                Database.MakeInParam( "@MOBILE_NO", SqlDbType.VarChar, 21, phoneNumber),
                Database.MakeInParam( "@SERV_NO", SqlDbType.VarChar, 8, subNumber),
				Database.MakeInParam( "@INTO_TIME1", SqlDbType.VarChar, 32, sendTimeBegin),
				Database.MakeInParam( "@INTO_TIME2", SqlDbType.VarChar, 32, sendTimeEnd),
				Database.MakeInParam( "@WAPURL", SqlDbType.VarChar, 32, sendTimeEnd)

            };

            return (int)Database.ExecuteScalar(CommandType.Text, sql, paras);
        }

        /// <summary>
        /// 短彩信信息删除。
        /// </summary>
        /// <param name="guid">短彩信流水号。</param> 
        public static void DeleteSMSInfoByGuid(string guid)
        {
            SqlParameter[] paras = new SqlParameter[]
            {
                Database.MakeInParam("@GUID", SqlDbType.VarChar, 50, guid)
            };

            string sql = "delete [dbo].[SMS_MT]  WHERE GUID=@GUID";

            Database.ExecuteNonQuery(CommandType.Text, sql, paras);
        }

        /// <summary>
        /// 短彩信信息获取。
        /// </summary>
        /// <param name="guid">流水号。</param>
        /// <returns>短彩信信息。</returns>
        public static SMSInfo GetSMSInfoByGuid(string guid)
        {
            string sql = "SELECT a.* FROM [dbo].[SMS_MT] as a WHERE  a.GUID=@GUID";

            SqlParameter[] paras = new SqlParameter[]
            {
                Database.MakeInParam("@GUID", SqlDbType.VarChar, 50, guid)
            };

            DataTable dt = Database.ExecuteDataset(CommandType.Text, sql, paras).Tables[0];
            // Stays null when no row matches the GUID, and null is then what the method returns.
            SMSInfo model = null;
            foreach (DataRow dr in dt.Rows)
            {
                // A DBNull column becomes an empty string through ToString.
                string guidTemp = dr["GUID"].ToString();
                string mobileNo = dr["MOBILE_NO"].ToString();
                string serviceNo = dr["SERV_NO"].ToString();
                string smsContent = dr["SMS_CONTENT"].ToString();
                string intoTime = dr["INTO_TIME"].ToString();
                string wapushUrl = dr["WAPURL"].ToString();
                // 0 is passed as the fallback value for MSGSUM and MSGSUB.
                int msgsum = Common.Utils.StrToInt(dr["MSGSUM"].ToString(), 0);
                int msgsub = Common.Utils.StrToInt(dr["MSGSUB"].ToString(), 0);
                // An empty MOBILE_NO_TYPE gives '1'.
                string mobileNoType = dr["MOBILE_NO_TYPE"].ToString();
                // If more than one row shared the GUID, each pass overwrites model, so the last
                // row read is returned.
                model = new SMSInfo(guidTemp,mobileNo,mobileNoType.Length > 0 ? mobileNoType[0] : '1',smsContent,serviceNo,wapushUrl,intoTime,msgsum,msgsub);


            }
            return model;
        }
        /// <summary>
        /// 增加短彩信记录
        /// </summary>
        /// <param name="smsInfo">短彩信实体类</param>
        public static void AddSMSInfo(SMSInfo smsInfo)
        {
            // The column list matches the columns GetSMSInfoByGuid reads, with MOBILE_NO_TYPE
            // stored as a single character.
            string sql = " INSERT INTO [dbo].[SMS_MT] " +
                " (GUID,SERV_NO,MOBILE_NO,MOBILE_NO_TYPE,SMS_CONTENT,INTO_TIME,WAPURL,MSGSUM,MSGSUB) "
                + " values(@GUID,@SERV_NO,@MOBILE_NO,@MOBILE_NO_TYPE,@SMS_CONTENT,@INTO_TIME,@WAPURL,@MSGSUM,@MSGSUB) ";
            SqlParameter[] paras = new SqlParameter[]
            {
                Database.MakeInParam( "@GUID", SqlDbType.VarChar, 50, smsInfo.Guid),
                Database.MakeInParam( "@SERV_NO", SqlDbType.VarChar, 8, smsInfo.SubNumber),
                Database.MakeInParam( "@MOBILE_NO", SqlDbType.VarChar, 21, smsInfo.PhoneNumber),
                Database.MakeInParam( "@MOBILE_NO_TYPE", SqlDbType.Char, 1, smsInfo.MobileNoType),
				Database.MakeInParam( "@SMS_CONTENT", SqlDbType.VarChar, 160, smsInfo.SmsContent),
                Database.MakeInParam( "@INTO_TIME", SqlDbType.DateTime, 50, smsInfo.SendTime),
				Database.MakeInParam( "@WAPURL", SqlDbType.VarChar, 255, smsInfo.WapPushAddr),
				Database.MakeInParam( "@MSGSUM", SqlDbType.Int, 16 , smsInfo.MsgSum),
				Database.MakeInParam( "@MSGSUB", SqlDbType.Int, 16 , smsInfo.MsgSub)              
            };
            Database.ExecuteDataset(CommandType.Text, sql, paras);
        }
        /// <summary>
        /// 获取系统设置值
        /// </summary>
        /// <param name="parameterName">参数名</param>
        /// <returns>参数的值</returns>
        public static string GetSMSConfig(string parameterName)
        {
            // TOP 1 means at most one VALUE is read, even if PARAMETER repeats in the table.
            string sql = "SELECT top 1 VALUE FROM [dbo].[SYSCONF]  WHERE  PARAMETER=@PARAMETER";
            SqlParameter[] paras = new SqlParameter[]
            {
                Database.MakeInParam("@PARAMETER",SqlDbType.VarChar,50,parameterName)
            };
            DataTable dt = Database.ExecuteDataset(CommandType.Text, sql, paras).Tables[0];
            // An unknown parameter name returns the empty string, not null.
            string retValue = "";
            foreach (DataRow dr in dt.Rows)
            {
                retValue = dr["VALUE"].ToString();
            }
            return retValue;
        }

    }

}
