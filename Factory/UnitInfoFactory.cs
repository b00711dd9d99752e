/*
 * Manages organisational unit records in the UNIT table with a soft-delete flag: rows with status
 * '0' are live, and DeleteUnitById sets status to '1' instead of removing the row. GetUnitList and
 * CountUnit both filter on status '0', so pages and totals agree. GetUnitByID and GetUnitByName
 * read without that filter, so they also return deleted units. ExistUnit lets a caller check
 * before AddUnit whether a unit with the same name, parent and district is already stored.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using BaseDB;
using Entities;

namespace Factory
{
    /// <summary>
    /// 单位信息存取。
    /// </summary>
    public class UnitInfoFactory
    {
        /// <summary>
        /// 获取分页单位记录。
        /// </summary>
        /// <param name="pagesize">页面大小。</param>
        /// <param name="pageindex">页码。</param>
        /// <returns>单位记录。</returns>
        public static DataTable GetUnitList(int pagesize, int pageindex)
        {
            SqlParameter[] paras = new SqlParameter[]
            {
			    Database.MakeInParam("@PageSize", SqlDbType.Int, 32, pagesize),
			    Database.MakeInParam("@PageIndex", SqlDbType.Int, 32, pageindex)
            };

            string sql = " SELECT * FROM ";
            // The status filter sits inside the subquery, so deleted units leave no gaps in the
            // Row numbering. Page 2 of size 10 is rows 11 to 20 of live units, highest UNITID
            // first.
            sql += " (SELECT ROW_NUMBER() OVER (ORDER BY UNITID DESC) AS Row, * FROM [dbo].[UNIT] where status='0') as list";
            sql += "  WHERE ROW BETWEEN (@PageIndex - 1) * @PageSize + 1 and @PageIndex*@PageSize";

            return Database.ExecuteDataset(CommandType.Text, sql, paras).Tables[0];
        }

        /// <summary>
        /// 根据ID获取单位记录。
        /// </summary>
        /// <param name="id">单位ID。</param>
        /// <returns>单位记录。</returns>
        public static DataTable GetUnitByID(int id)
        {
            SqlParameter[] paras = new SqlParameter[]
            {
                Database.MakeInParam("@UNITID", SqlDbType.Int, 32, id)
            };

            // There is no status filter here, so a soft-deleted unit is still returned, and an
            // unknown id gives an empty table.
            string sql = "SELECT * FROM [dbo].[UNIT] WHERE UNITID=@UNITID";

            return Database.ExecuteDataset(CommandType.Text, sql, paras).Tables[0];
        }

        /// <summary>
        /// 获取单位信息。
        /// </summary>
        /// <param name="name">单位名称。</param>
        /// <returns>单位记录。</returns>
        public static DataTable GetUnitByName(string name)
        {
            SqlParameter[] paras = new SqlParameter[]
            {
                Database.MakeInParam("@name", SqlDbType.VarChar, 64, name)
            };

            // Matches the name exactly and may return several rows, since ExistUnit treats a name
            // as unique only together with SUPERID and DISTRICT. Deleted units are included.
            string sql = "SELECT * FROM [dbo].[UNIT] WHERE unitname=@name";

            return Database.ExecuteDataset(CommandType.Text, sql, paras).Tables[0];
        }
        

        /// <summary>
        /// 单位记录总数。
        /// </summary>
        /// <returns>单位记录总数。</returns>
        public static int CountUnit()
        {
            // Counts only live units, the same set GetUnitList pages through.
            string sql = "SELECT COUNT(0) FROM [dbo].[UNIT] where status='0'";

            Database.ExecuteNonQuery(CommandType.Text, sql);

            return (int)Database.ExecuteScalar(CommandType.Text, sql);
        }

        /// <summary>
        /// 添加单位信息。
        /// </summary>
        /// <param name="unit">单位信息。</param>
        public static void AddUnit(UnitInfo unit)
        {
            SqlParameter[] paras = new SqlParameter[]
			{
				Database.MakeInParam( "@UNITNAME", SqlDbType.VarChar,64, unit.UnitName),
				Database.MakeInParam( "@SUPERID", SqlDbType.Int, 32, unit.SuperId),
				Database.MakeInParam( "@DISTRICT", SqlDbType.VarChar, 6, unit.District),
				Database.MakeInParam( "@UNITSORT", SqlDbType.Char, 1, unit.UnitSort),
				Database.MakeInParam( "@UNITLEVEL", SqlDbType.SmallInt, 16, unit.UnitLevel),
				Database.MakeInParam( "@REMARK", SqlDbType.VarChar, 256, unit.Remark),
                Database.MakeInParam( "@ENABLED", SqlDbType.Char, 1, unit.Enabled)
			};
            // UNITID and status are not in the column list, so their values come from the table
            // definition.
            string strsql = " Insert into [dbo].[UNIT]";
            strsql += " (UNITNAME,SUPERID,DISTRICT,UNITSORT,UNITLEVEL,REMARK,ENABLED)";
            strsql += " values(@UNITNAME,@SUPERID,@DISTRICT,@UNITSORT,@UNITLEVEL,@REMARK,@ENABLED)";
            Database.ExecuteDataset(CommandType.Text, strsql, paras);
        }

        /// <summary>
        /// 单位是否存在。
        /// </summary>
        /// <param name="unit">单位信息。</param>
        /// <returns>是否存在。</returns>
        public static bool ExistUnit(UnitInfo unit)
        {
            SqlParameter[] paras = new SqlParameter[]
			{
				Database.MakeInParam( "@UNITNAME", SqlDbType.VarChar,64, unit.UnitName),
				Database.MakeInParam( "@SUPERID", SqlDbType.Int, 32, unit.SuperId),
				Database.MakeInParam( "@DISTRICT", SqlDbType.VarChar, 6, unit.District),
				Database.MakeInParam( "@UNITSORT", SqlDbType.Char, 1, unit.UnitSort),
				Database.MakeInParam( "@UNITLEVEL", SqlDbType.SmallInt, 16, unit.UnitLevel),
				Database.MakeInParam( "@REMARK", SqlDbType.VarChar, 256, unit.Remark),
                Database.MakeInParam( "@ENABLED", SqlDbType.Char, 1, unit.Enabled)
			};
            // Existence is judged on name, parent id and district only. The other bound parameters
            // are not referenced, and deleted units still count as existing.
            string sql = "SELECT COUNT(0) FROM [dbo].[UNIT] WHERE UNITNAME=@UNITNAME and SUPERID=@SUPERID and DISTRICT=@DISTRICT";

            Database.ExecuteNonQuery(CommandType.Text, sql, paras);

            int count = Convert.ToInt32(Database.ExecuteScalar(CommandType.Text, sql, paras));

            // Any count above zero means a matching unit is already stored.
            return count > 0 ? true : false;
        }

        /// <summary>
        /// 单位删除。
        /// </summary>
        /// <param name="id">单位ID。</param>
        public static void DeleteUnitById(int id)
        {
            SqlParameter[] paras = new SqlParameter[]
            {
                Database.MakeInParam("@UNITID", SqlDbType.Int, 32, id)
            };
            // The row stays in the table and can still be read by GetUnitByID, but it drops out of
            // GetUnitList and CountUnit.
            string sql = "update [dbo].[UNIT] set status='1'  WHERE UNITID=@UNITID";

            Database.ExecuteNonQuery(CommandType.Text, sql, paras);
        }

        /// <summary>
        /// 更新单位信息。
        /// </summary>
        /// <param name="unit">单位信息。</param>
        public static void UpdateUnit(UnitInfo unit)
        {
            SqlParameter[] paras = new SqlParameter[]
			{
                Database.MakeInParam( "@UNITID", SqlDbType.Int, 32, unit.UnitId),
				Database.MakeInParam( "@UNITNAME", SqlDbType.VarChar,64, unit.UnitName),
				Database.MakeInParam( "@SUPERID", SqlDbType.Int, 32, unit.SuperId),
				Database.MakeInParam( "@DISTRICT", SqlDbType.VarChar, 6, unit.District),
				Database.MakeInParam( "@UNITSORT", SqlDbType.Char, 1, unit.UnitSort),
				Database.MakeInParam( "@UNITLEVEL", SqlDbType.SmallInt, 16, unit.UnitLevel),
				Database.MakeInParam( "@REMARK", SqlDbType.VarChar, 256, unit.Remark),
                Database.MakeInParam( "@ENABLED", SqlDbType.Char, 1, unit.Enabled)
            };
            string strsql = " UPDATE [dbo].[UNIT]";
            strsql += " SET UNITNAME=@UNITNAME,SUPERID=@SUPERID,DISTRICT=@DISTRICT,UNITSORT=@UNITSORT,UNITLEVEL=@UNITLEVEL,REMARK=@REMARK,ENABLED=@ENABLED";
            // Every listed column is overwritten from the UnitInfo, so callers must fill all
            // fields, not only the changed ones. Status is left as it is, so updating a deleted
            // unit does not restore it.
            strsql += " WHERE UNITID=@UNITID";
            Database.ExecuteDataset(CommandType.Text, strsql, paras);
        }
    }
}
