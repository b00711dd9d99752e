/*
 * Data access for the WORKGROUP table, following the same pattern as the other factories. It
 * offers a paged list ordered by WG_ID, lookup and delete by integer id, a check for an existing
 * name and a count. Insert and update both take their parameters from WorkGroupParams.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using BaseDB;
using Entities;

namespace Factory
{
    /// <summary>
    /// 工作组信息存取。
    /// </summary>
    public class WorkGroupFactory
    {
        /// <summary>
        /// 获取分页工作组记录。
        /// </summary>
        public static DataTable GetWorkGroupList(int pagesize, int pageindex)
        {
            SqlParameter[] paras = new SqlParameter[]
            {
                Database.MakeInParam("@PageSize", SqlDbType.Int, 32, pagesize),
                Database.MakeInParam("@PageIndex", SqlDbType.Int, 32, pageindex)
            };

            // Pages are numbered by WG_ID: pagesize 15 with pageindex 1 gives rows 1 to 15, and
            // pageindex 0 gives none.
            string sql = " SELECT * FROM ";
            sql += " (SELECT ROW_NUMBER() OVER (ORDER BY WG_ID) AS Row, * FROM [dbo].[WORKGROUP]) as list";
            sql += "  WHERE ROW BETWEEN (@PageIndex - 1) * @PageSize + 1 and @PageIndex*@PageSize";

            return Database.ExecuteDataset(CommandType.Text, sql, paras).Tables[0];
        }

        public static DataTable GetWorkGroupByID(int id)
        {
            SqlParameter[] paras = new SqlParameter[]
            {
                Database.MakeInParam("@WG_ID", SqlDbType.Int, 32, id)
            };
            string sql = "SELECT * FROM [dbo].[WORKGROUP] WHERE WG_ID=@WG_ID";
            // Returns an empty table when no group has the id.
            return Database.ExecuteDataset(CommandType.Text, sql, paras).Tables[0];
        }

        public static int CountWorkGroup()
        {
            string sql = "SELECT COUNT(0) FROM [dbo].[WORKGROUP]";
            // COUNT(0) arrives as a boxed Int32, so the direct cast matches.
            return (int)Database.ExecuteScalar(CommandType.Text, sql);
        }

        public static void AddWorkGroup(Workgroup wg)
        {
            // WG_ID is not among the inserted columns, so this statement ignores the Wg_Id bound
            // by WorkGroupParams.
            string sql = "INSERT INTO [dbo].[WORKGROUP] (WG_NAME,WG_PRIORITY,WG_REMARK,WG_ENABLED) values(@WG_NAME,@WG_PRIORITY,@WG_REMARK,@WG_ENABLED)";
            Database.ExecuteNonQuery(CommandType.Text, sql, WorkGroupParams(wg));
        }

        public static void UpdateWorkGroup(Workgroup wg)
        {
            // The row is chosen by WG_ID, and all four other columns are overwritten.
            string sql = "UPDATE [dbo].[WORKGROUP] SET WG_NAME=@WG_NAME,WG_PRIORITY=@WG_PRIORITY,WG_REMARK=@WG_REMARK,WG_ENABLED=@WG_ENABLED WHERE WG_ID=@WG_ID";
            Database.ExecuteNonQuery(CommandType.Text, sql, WorkGroupParams(wg));
        }

        private static SqlParameter[] WorkGroupParams(Workgroup wg)
        {
            return new SqlParameter[]
            {
                Database.MakeInParam("@WG_ID", SqlDbType.Int, 32, wg.Wg_Id),
                Database.MakeInParam("@WG_NAME", SqlDbType.NVarChar, 64, wg.Wg_Name),
                Database.MakeInParam("@WG_PRIORITY", SqlDbType.VarChar, 100, wg.Wg_Priority),
                Database.MakeInParam("@WG_REMARK", SqlDbType.NVarChar, 256, wg.Wg_Remark),
                Database.MakeInParam("@WG_ENABLED", SqlDbType.Int, 32, wg.Wg_Enabled)
            };
        }

        public static bool ExistWorkGroupByName(string name)
        {
            SqlParameter[] paras = new SqlParameter[]
            {
                Database.MakeInParam("@WG_NAME", SqlDbType.NVarChar, 64, name)
            };
            string sql = "SELECT COUNT(0) FROM [dbo].[WORKGROUP] WHERE WG_NAME=@WG_NAME";
            // The name must match exactly, as decided by the database's collation.
            return Convert.ToInt32(Database.ExecuteScalar(CommandType.Text, sql, paras)) > 0;
        }

        public static void DeleteWorkGroupByID(int id)
        {
            SqlParameter[] paras = new SqlParameter[]
            {
                Database.MakeInParam("@WG_ID", SqlDbType.Int, 32, id)
            };
            string sql = "DELETE FROM [dbo].[WORKGROUP] WHERE WG_ID=@WG_ID";
            // An id that matches nothing deletes nothing and raises no error.
            Database.ExecuteNonQuery(CommandType.Text, sql, paras);
        }
    }
}
