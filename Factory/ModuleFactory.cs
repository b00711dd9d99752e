/*
 * Data access for the MODULEINFO table, built on the static helpers in Database with parameterized
 * SQL. Paged lists are read through ExecuteDataset, and a single module through ExecuteReader.
 * Insert and update share ModuleParams, so both send the same five parameters, keyed by M_ID,
 * which is declared with size 3.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using BaseDB;
using Entities;

namespace Factory
{
    /// <summary>
    /// 模块信息存取。
    /// </summary>
    public class ModuleFactory
    {
        /// <summary>
        /// 获取分页模块记录，按权限位排列。
        /// </summary>
        public static DataTable GetModuleList(int pagesize, int pageindex)
        {
            SqlParameter[] paras = new SqlParameter[]
            {
                Database.MakeInParam("@PageSize", SqlDbType.Int, 32, pagesize),
                Database.MakeInParam("@PageIndex", SqlDbType.Int, 32, pageindex)
            };

            // Rows are numbered by M_BIT and one page is kept: pagesize 10 with pageindex 3 gives
            // rows 21 to 30. Page indexes start at 1, and an index of 0 or less returns no rows.
            string sql = " SELECT * FROM ";
            // Each result row carries the extra Row column ahead of the table's own columns.
            sql += " (SELECT ROW_NUMBER() OVER (ORDER BY M_BIT) AS Row, * FROM [dbo].[MODULEINFO]) as list";
            sql += "  WHERE ROW BETWEEN (@PageIndex - 1) * @PageSize + 1 and @PageIndex*@PageSize";

            // The query returns exactly one result set, so Tables[0] exists even when the page is
            // empty.
            return Database.ExecuteDataset(CommandType.Text, sql, paras).Tables[0];
        }

        public static void AddModule(ModuleInfo module)
        {
            string sql = "INSERT INTO [dbo].[MODULEINFO] (M_ID,M_NAME,M_CAPTION,M_BIT,M_REMARK) values(@M_ID,@M_NAME,@M_CAPTION,@M_BIT,@M_REMARK)";
            // One builder serves both statements because each binds all five parameter names.
            Database.ExecuteNonQuery(CommandType.Text, sql, ModuleParams(module));
        }

        public static void UpdateModule(ModuleInfo module)
        {
            string sql = "UPDATE [dbo].[MODULEINFO] SET M_NAME=@M_NAME,M_CAPTION=@M_CAPTION,M_BIT=@M_BIT,M_REMARK=@M_REMARK WHERE M_ID=@M_ID";
            Database.ExecuteNonQuery(CommandType.Text, sql, ModuleParams(module));
        }

        private static SqlParameter[] ModuleParams(ModuleInfo module)
        {
            return new SqlParameter[]
            {
                Database.MakeInParam("@M_ID", SqlDbType.VarChar, 3, module.Id),
                Database.MakeInParam("@M_NAME", SqlDbType.NVarChar, 64, module.Name),
                Database.MakeInParam("@M_CAPTION", SqlDbType.VarChar, 64, module.Caption),
                Database.MakeInParam("@M_BIT", SqlDbType.Int, 32, module.Bit),
                Database.MakeInParam("@M_REMARK", SqlDbType.VarChar, 256, module.Remark)
            };
        }

        public static bool ExistModule(ModuleInfo module)
        {
            SqlParameter[] paras = new SqlParameter[]
            {
                Database.MakeInParam("@M_ID", SqlDbType.VarChar, 3, module.Id)
            };
            string sql = "SELECT COUNT(0) FROM [dbo].[MODULEINFO] WHERE M_ID=@M_ID";
            // COUNT always returns one row, so the scalar here is never null.
            return Convert.ToInt32(Database.ExecuteScalar(CommandType.Text, sql, paras)) > 0;
        }

        public static void DeleteModuleByID(string id)
        {
            SqlParameter[] paras = new SqlParameter[]
            {
                Database.MakeInParam("@M_ID", SqlDbType.VarChar, 3, id)
            };
            string sql = "DELETE FROM [dbo].[MODULEINFO] WHERE M_ID=@M_ID";
            // An id that matches nothing affects no rows, and the method does not report it.
            Database.ExecuteNonQuery(CommandType.Text, sql, paras);
        }

        /// <summary>
        /// 读取指定模块；关闭读取器即关闭连接。
        /// </summary>
        public static SqlDataReader GetModuleByID(string id)
        {
            SqlParameter[] paras = new SqlParameter[]
            {
                Database.MakeInParam("@M_ID", SqlDbType.VarChar, 3, id)
            };
            string sql = "SELECT * FROM [dbo].[MODULEINFO] WHERE M_ID=@M_ID";
            // The reader starts before the first row, so the caller must call Read before reading
            // any column.
            return Database.ExecuteReader(CommandType.Text, sql, paras);
        }
    }
}
