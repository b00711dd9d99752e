/*
 * Reads and updates the downlink SMS tables through the shared DBHelper. Three matching groups of
 * four methods serve SMS_MT_CM_WAIT, SMS_MT_TEL_WAIT and SMS_MT_CU_WAIT: fetch due rows with no
 * exit gateway, set the gateway on one row by GUID, move all rows from one gateway to another, and
 * delete one row by GUID. Setting OUT_GATEWAY_ID on fetched rows keeps them out of the next fetch,
 * which only picks rows whose gateway is NULL or empty. The two UpdateMTInfo overloads write
 * submit results and status reports into SMS_MT, and AddReportWait inserts a report into
 * SMS_REPORT_WAIT.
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
    /// 下行类数据操作类
    /// </summary>
    public class MTFactory
    {
        #region 取/更新/删除下行等待表SMS_MT_CM_WAIT
        /// <summary>
        /// 取等待下发表等待下发的记录
        /// </summary>
        /// <param name="rows"></param>
        /// <returns></returns>
        public static DataTable GetItemList_MTWait_CM(int rows)
        {
            // rows is written straight into the SQL text as TOP n, e.g. 50 gives "select top 50 *
            // ..."; 0 returns no rows, and a negative value makes SQL Server reject the statement.
            // A row is due when DOWN_TIME is NULL or earlier than the server clock, and unassigned
            // when OUT_GATEWAY_ID is NULL or LEN is 0, which includes a value of only spaces
            // because LEN ignores trailing blanks. With no ORDER BY, the server decides which due
            // rows fill the n.
            string sql ="select top "+rows.ToString()+ " * from SMS_MT_CM_WAIT where (DOWN_TIME<getdate() or DOWN_TIME IS NULL) and (OUT_GATEWAY_ID IS NULL OR len(OUT_GATEWAY_ID)<=0)";
            // Tables[0] is the select's only result set, holding every column of the wait table
            // because of the *.
            return DBHelper.ExecuteDataset(CommandType.Text,sql).Tables[0];
        }

        /// <summary>
        /// 更新下发表出口网关
        /// </summary>
        /// <param name="guid"></param>
        /// <param name="out_gateway_id"></param>
        public static void Update_MTWait_CM(string guid, string out_gateway_id)
        {
            // SqlClient binds these by name, so their order need not follow the SQL; GUID and
            // gateway id are declared as 50 and 20 characters.
            SqlParameter[] param = new SqlParameter[]
                                       {
                                           DBHelper.MakeInParam("@OUT_GATEWAY_ID", SqlDbType.VarChar, 20, out_gateway_id),
                                           DBHelper.MakeInParam("@GUID", SqlDbType.VarChar, 50, guid)
                                       };

            string sql =
                "UPDATE  SMS_MT_CM_WAIT  SET OUT_GATEWAY_ID=@OUT_GATEWAY_ID WHERE GUID=@GUID";

            // The affected-row count is dropped, so a GUID with no matching row changes nothing
            // and the caller is not told.
            DBHelper.ExecuteNonQuery(CommandType.Text, sql, param);
        }

        /// <summary>
        /// 更新下发表出口网关
        /// </summary>
        /// <param name="out_gateway_id_src"></param>
        /// <param name="out_gateway_id_des"></param>
        public static void Update_MTWait_CM_REPLACE(string out_gateway_id_src, string out_gateway_id_des)
        {
            // The method takes the source id first while the array lists the destination first;
            // binding by name makes this order irrelevant.
            SqlParameter[] param = new SqlParameter[]
                                       {
                                          DBHelper.MakeInParam("@OUT_GATEWAY_ID_DES", SqlDbType.VarChar, 20, out_gateway_id_des),
                                          DBHelper.MakeInParam("@OUT_GATEWAY_ID_SRC", SqlDbType.VarChar, 20, out_gateway_id_src)
                                       };

            // Rewrites every row holding the source gateway, sent or not: with src G1 and des G2,
            // all G1 rows become G2, while rows with a NULL gateway are never matched because =
            // NULL is never true.
            string sql =
                "UPDATE  SMS_MT_CM_WAIT  SET OUT_GATEWAY_ID=@OUT_GATEWAY_ID_DES where OUT_GATEWAY_ID=@OUT_GATEWAY_ID_SRC";
            // Nothing is returned, so the caller cannot tell how many rows moved.
            DBHelper.ExecuteNonQuery(CommandType.Text, sql, param);
        }

        /// <summary>
        /// 通知下行等待表删除指定下发记录
        /// </summary>
        /// <param name="guid"></param>
        public static void Delete_MTWait_CM(string guid)
        {
            SqlParameter[] param = new SqlParameter[]
                                       {
                                           DBHelper.MakeInParam("@GUID",SqlDbType.VarChar,50,guid)
                                       };
            string sql=
                "DELETE FROM SMS_MT_CM_WAIT WHERE GUID=@GUID";
            // Removes the wait row with this GUID; a GUID matching no row deletes nothing.
            DBHelper.ExecuteNonQuery(CommandType.Text,sql,param);
        } 
        #endregion

        #region 取/更新/删除下行等待表SMS_MT_TEL_WAIT
        /// <summary>
        /// 取等待下发表等待下发的记录
        /// </summary>
        /// <param name="rows"></param>
        /// <returns></returns>
        public static DataTable GetItemList_MTWait_TEL(int rows)
        {
            // Same due-and-unassigned filter and TOP n rule as the CM fetch, applied to
            // SMS_MT_TEL_WAIT.
            string sql = "select top " + rows.ToString() + " * from SMS_MT_TEL_WAIT where (DOWN_TIME<getdate() or DOWN_TIME IS NULL) and (OUT_GATEWAY_ID IS NULL OR len(OUT_GATEWAY_ID)<=0)";
            return DBHelper.ExecuteDataset(CommandType.Text, sql).Tables[0];
        }

        /// <summary>
        /// 更新下发表出口网关
        /// </summary>
        /// <param name="guid"></param>
        /// <param name="out_gateway_id"></param>
        public static void Update_MTWait_TEL(string guid, string out_gateway_id)
        {
            SqlParameter[] param = new SqlParameter[]
                                       {
                                           DBHelper.MakeInParam("@OUT_GATEWAY_ID", SqlDbType.VarChar, 20, out_gateway_id),
                                           DBHelper.MakeInParam("@GUID", SqlDbType.VarChar, 50, guid)
                                       };

            // Same by-name update as the CM version, only against SMS_MT_TEL_WAIT.
            string sql =
                "UPDATE  SMS_MT_TEL_WAIT  SET OUT_GATEWAY_ID=@OUT_GATEWAY_ID WHERE GUID=@GUID";

            DBHelper.ExecuteNonQuery(CommandType.Text, sql, param);
        }

        /// <summary>
        /// 更新下发表出口网关
        /// </summary>
        /// <param name="out_gateway_id_src"></param>
        /// <param name="out_gateway_id_des"></param>
        public static void Update_MTWait_TEL_REPLACE(string out_gateway_id_src, string out_gateway_id_des)
        {
            SqlParameter[] param = new SqlParameter[]
                                       {
                                          DBHelper.MakeInParam("@OUT_GATEWAY_ID_DES", SqlDbType.VarChar, 20, out_gateway_id_des),
                                          DBHelper.MakeInParam("@OUT_GATEWAY_ID_SRC", SqlDbType.VarChar, 20, out_gateway_id_src)
                                       };

            // Moves every SMS_MT_TEL_WAIT row from the source gateway to the destination, matching
            // only equal non-NULL ids.
            string sql =
                "UPDATE  SMS_MT_TEL_WAIT  SET OUT_GATEWAY_ID=@OUT_GATEWAY_ID_DES where OUT_GATEWAY_ID=@OUT_GATEWAY_ID_SRC";
            DBHelper.ExecuteNonQuery(CommandType.Text, sql, param);
        }

        /// <summary>
        /// 通知下行等待表删除指定下发记录
        /// </summary>
        /// <param name="guid"></param>
        public static void Delete_MTWait_TEL(string guid)
        {
            SqlParameter[] param = new SqlParameter[]
                                       {
                                           DBHelper.MakeInParam("@GUID",SqlDbType.VarChar,50,guid)
                                       };
            string sql =
                "DELETE FROM SMS_MT_TEL_WAIT WHERE GUID=@GUID";
            // Removes one TEL wait row by GUID; the count of deleted rows is discarded.
            DBHelper.ExecuteNonQuery(CommandType.Text, sql, param);
        } 
        #endregion

        #region 取/更新/删除下行等待表SMS_MT_CU_WAIT
        /// <summary>
        /// 取等待下发表等待下发的记录
        /// </summary>
        /// <param name="rows"></param>
        /// <returns></returns>
        public static DataTable GetItemList_MTWait_CU(int rows)
        {
            // Same filter as the CM and TEL fetches, on SMS_MT_CU_WAIT; rows is again spliced in
            // as TOP n.
            string sql = "select top " + rows.ToString() + " * from SMS_MT_CU_WAIT where (DOWN_TIME<getdate() or DOWN_TIME IS NULL) and (OUT_GATEWAY_ID IS NULL OR len(OUT_GATEWAY_ID)<=0)";
            return DBHelper.ExecuteDataset(CommandType.Text, sql).Tables[0];
        }

        /// <summary>
        /// 更新下发表出口网关
        /// </summary>
        /// <param name="guid"></param>
        /// <param name="out_gateway_id"></param>
        public static void Update_MTWait_CU(string guid, string out_gateway_id)
        {
            SqlParameter[] param = new SqlParameter[]
                                       {
                                           DBHelper.MakeInParam("@OUT_GATEWAY_ID", SqlDbType.VarChar, 20, out_gateway_id),
                                           DBHelper.MakeInParam("@GUID", SqlDbType.VarChar, 50, guid)
                                       };

            string sql =
                "UPDATE  SMS_MT_CU_WAIT  SET OUT_GATEWAY_ID=@OUT_GATEWAY_ID WHERE GUID=@GUID";

            // Only the CU wait table is touched; a row in the CM or TEL tables with the same GUID
            // stays as it is.
            DBHelper.ExecuteNonQuery(CommandType.Text, sql, param);
        }

        /// <summary>
        /// 更新下发表出口网关
        /// </summary>
        /// <param name="out_gateway_id_src"></param>
        /// <param name="out_gateway_id_des"></param>
        public static void Update_MTWait_CU_REPLACE(string out_gateway_id_src, string out_gateway_id_des)
        {
            SqlParameter[] param = new SqlParameter[]
                                       {
                                          DBHelper.MakeInParam("@OUT_GATEWAY_ID_DES", SqlDbType.VarChar, 20, out_gateway_id_des),
                                          DBHelper.MakeInParam("@OUT_GATEWAY_ID_SRC", SqlDbType.VarChar, 20, out_gateway_id_src)
                                       };

            string sql =
                "UPDATE  SMS_MT_CU_WAIT  SET OUT_GATEWAY_ID=@OUT_GATEWAY_ID_DES where OUT_GATEWAY_ID=@OUT_GATEWAY_ID_SRC";
            // Only SMS_MT_CU_WAIT rows are moved; the same gateway id in the CM and TEL tables is
            // left alone.
            DBHelper.ExecuteNonQuery(CommandType.Text, sql, param);
        }

        /// <summary>
        /// 通知下行等待表删除指定下发记录
        /// </summary>
        /// <param name="guid"></param>
        public static void Delete_MTWait_CU(string guid)
        {
            SqlParameter[] param = new SqlParameter[]
                                       {
                                           DBHelper.MakeInParam("@GUID",SqlDbType.VarChar,50,guid)
                                       };
            string sql =
                "DELETE FROM SMS_MT_CU_WAIT WHERE GUID=@GUID";
            // Deletes the CU wait row with this GUID; nothing is returned to confirm it existed.
            DBHelper.ExecuteNonQuery(CommandType.Text, sql, param);
        }
        #endregion

        /// <summary>
        /// 更新提交网关反馈信息
        /// </summary>
        /// <param name="submit"></param>
        public static void UpdateMTInfo(SubmitInfo submit)
        {
            // The SMS_MT row is found by submit.MTWait.Guid, so MTWait must be non-null or a
            // NullReferenceException is thrown before any SQL runs. MSGID becomes the gateway's
            // response id, which is the key the report overload below matches on.
            SqlParameter[] param = new SqlParameter[]
                                       {
                                           DBHelper.MakeInParam("@MSGID", SqlDbType.VarChar, 50, submit.RespMsgID),
                                           DBHelper.MakeInParam("@FACT_DOWN_TIME", SqlDbType.DateTime, 20,
                                                                submit.SubmitTime),
                                           DBHelper.MakeInParam("@SUBMIT_RESULT", SqlDbType.Int, 32, submit.Result),
                                           DBHelper.MakeInParam("@SUBMIT_RESEND", SqlDbType.Int, 32, submit.ReSend),
                                           DBHelper.MakeInParam("@GUID", SqlDbType.VarChar, 50, submit.MTWait.Guid)
                                       };

            // STATUS is set to 0 on every submit whatever SUBMIT_RESULT holds, and a GUID with no
            // SMS_MT row updates nothing.
            string sql =
                "UPDATE SMS_MT SET MSGID=@MSGID,FACT_DOWN_TIME=@FACT_DOWN_TIME,SUBMIT_RESULT=@SUBMIT_RESULT,SUBMIT_RESEND=@SUBMIT_RESEND,STATUS=0  where GUID=@GUID";

            DBHelper.ExecuteNonQuery(CommandType.Text, sql, param);
        }

        #region 状态报告相关SQL语句
        /// <summary>
        /// 更新状态报告信息
        /// </summary>
        /// <param name="report"></param>
        public static int UpdateMTInfo(ReportInfo report)
        {
            // Null and empty numbers both take the else branch. With a number, only the SMS_MT row
            // with this MSGID and that number is updated; without one, every row sharing the MSGID
            // gets the same report.
            if (report.MOBILE_NO != null && report.MOBILE_NO.Length>0)
            {

                //状态报告的记录中含有手机号码
                SqlParameter[] param = new SqlParameter[]
                                           {
                                               
                                               DBHelper.MakeInParam("@REPORT_SUCCESS", SqlDbType.VarChar, 1, Convert.ToInt32(report.SUCCESS)),
                                               DBHelper.MakeInParam("@REPORT_TIME", SqlDbType.DateTime, 20, report.REPORT_TIME),
                                               DBHelper.MakeInParam("@REPORT_STAT", SqlDbType.VarChar, 20, report.STAT),
                                               DBHelper.MakeInParam("@REPORT_DONWTIME", SqlDbType.VarChar, 20, report.DONE_TIME),
                                               DBHelper.MakeInParam("@MSGID", SqlDbType.VarChar, 50, report.MSGID),
                                               DBHelper.MakeInParam("@MOBILE_NO", SqlDbType.VarChar, 320, report.MOBILE_NO),
                                           };

                // REPORT=1 flags the row as reported; SUCCESS goes through Convert.ToInt32 into a
                // one-character VarChar, so only a single-digit value fits.
                string sql =
                    "UPDATE SMS_MT SET  REPORT=1,REPORT_SUCCESS=@REPORT_SUCCESS,REPORT_TIME=@REPORT_TIME,REPORT_STAT=@REPORT_STAT,REPORT_DONWTIME=@REPORT_DONWTIME WHERE MSGID=@MSGID AND MOBILE_NO=@MOBILE_NO";
                // Returns how many rows matched, 0 when no SMS_MT row has this MSGID and number,
                // which lets the caller decide whether to call AddReportWait.
                return DBHelper.ExecuteNonQuery(CommandType.Text, sql, param);
            }
            else
            {

                //状态报告的记录中不含有手机号码
                SqlParameter[] param = new SqlParameter[]
                                           {
                                               
                                               DBHelper.MakeInParam("@REPORT_SUCCESS", SqlDbType.VarChar, 1, Convert.ToInt32(report.SUCCESS)),
                                               DBHelper.MakeInParam("@REPORT_TIME", SqlDbType.DateTime, 20, report.REPORT_TIME),
                                               DBHelper.MakeInParam("@REPORT_STAT", SqlDbType.VarChar, 20, report.STAT),
                                               DBHelper.MakeInParam("@REPORT_DONWTIME", SqlDbType.VarChar, 20, report.DONE_TIME),
                                               DBHelper.MakeInParam("@MSGID", SqlDbType.VarChar, 50, report.MSGID),
                                           };

                // Same columns as the branch above, matched on MSGID alone.
                string sql =
                    "UPDATE SMS_MT SET  REPORT=1,REPORT_SUCCESS=@REPORT_SUCCESS,REPORT_TIME=@REPORT_TIME,REPORT_STAT=@REPORT_STAT,REPORT_DONWTIME=@REPORT_DONWTIME WHERE MSGID=@MSGID";
                // Can return more than 1 when several rows share the MSGID, or 0 when none do.
                return DBHelper.ExecuteNonQuery(CommandType.Text, sql, param);
            }
        }

        /// <summary>
        /// 如果根据msgid没有取到记录，则插入到状态报告等待表SMS_REPORT_WAIT
        /// </summary>
        /// <param name="report"></param>
        /// <param name="ismg"></param>
        /// <returns></returns>
        public static int AddReportWait(ReportInfo report, int ismg)
        {
            // Each call makes a fresh GUID, so storing the same report twice yields two wait rows.
            // MOBILE_NO_TYPE comes from the ismg argument rather than the report, MOBILE_NO is
            // declared 21 characters here against 320 in the update, and DONE_TIME is not stored.
            SqlParameter[] param =new SqlParameter[]
                                      {
                                              DBHelper.MakeInParam("@GUID",SqlDbType.VarChar,50,Guid.NewGuid().ToString()),
                                              
                                              DBHelper.MakeInParam("@MSGID", SqlDbType.VarChar, 50, report.MSGID),
                                              DBHelper.MakeInParam("@MOBILE_NO", SqlDbType.VarChar, 21, report.MOBILE_NO),
                                              DBHelper.MakeInParam("@MOBILE_NO_TYPE", SqlDbType.Char, 1, ismg),

                                              DBHelper.MakeInParam("@REPORT_SUCCESS", SqlDbType.VarChar, 1, Convert.ToInt32(report.SUCCESS)),
                                              DBHelper.MakeInParam("@REPORT_TIME", SqlDbType.DateTime, 20, report.REPORT_TIME),
                                              DBHelper.MakeInParam("@REPORT_STAT", SqlDbType.VarChar, 20, report.STAT)
                                          };

            string sql =
                "INSERT INTO  SMS_REPORT_WAIT(GUID,MSGID,MOBILE_NO,MOBILE_NO_TYPE,REPORT_SUCCESS,REPORT_TIME,REPORT_STAT) VALUES(@GUID,@MSGID,@MOBILE_NO,@MOBILE_NO_TYPE,@REPORT_SUCCESS,@REPORT_TIME,@REPORT_STAT)";

            // Returns the inserted-row count from ExecuteNonQuery, normally 1.
            return DBHelper.ExecuteNonQuery(CommandType.Text, sql, param);
        }
        #endregion
    }

}
