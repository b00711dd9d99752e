/*
 * Adds, edits, deletes and pages through notices in the notice table. The three write methods turn
 * the affected-row result into a bool. GetList and GetListCount together let a caller show one
 * page of notices, newest addtime first, and work out how many pages exist.
 */
using Entities;
using System.Data;
using System.Data.SqlClient;
using BaseDB;

namespace Factory
{
    public class NoticeFactory
    {
        /// <summary>
        /// 添加公告
        /// </summary>
        public static bool Add(Notice notice)
        {
            SqlParameter[] paras = new SqlParameter[]
            {
                Database.MakeInParam("@title", SqlDbType.NVarChar, 20, notice.Title),
                Database.MakeInParam("@content", SqlDbType.NVarChar, 300, notice.Content)
            };
            string sql = "insert into notice(title,content)values(@title,@content)";

            // A result of zero or less becomes false and anything above zero becomes true, so the
            // bool reflects whether the statement changed a row.
            if (Database.ExecuteNonQuery(CommandType.Text, sql, paras) <= 0)
            {
                return false;
            }
            else
            {
                return true;
            }

        }

        /// <summary>
        /// 修改公告
        /// </summary>
        public static bool Update(Notice notice)
        {
            SqlParameter[] paras = new SqlParameter[]
            {
                Database.MakeInParam("@id", SqlDbType.Int, -1, notice.Id),
                Database.MakeInParam("@title", SqlDbType.NVarChar, 20, notice.Title),
                Database.MakeInParam("@content", SqlDbType.NVarChar, 300, notice.Content)
            };
            string sql = "update notice set title=@title,content=@content where id=@id";

            // When no notice has the given id, nothing is updated and the method returns false
            // rather than throwing.
            if (Database.ExecuteNonQuery(CommandType.Text, sql, paras) <= 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// 删除公告
        /// </summary>
        public static bool Del(int id)
        {
            SqlParameter[] paras = new SqlParameter[]
            {
                Database.MakeInParam("@id", SqlDbType.Int, -1, id)
            };
            string sql = "delete from notice where id=@id";

            // Same rule as Update: deleting an id that no longer exists returns false.
            if (Database.ExecuteNonQuery(CommandType.Text, sql, paras) <= 0)
            {
                return false;
            }
            else
            {
                return true;
            }
        }
        /// <summary>
        /// 得公告列表
        /// </summary>
        public static DataTable GetList(int pagesize, int pageindex)
        {
            SqlParameter[] paras = new SqlParameter[]
            {
                Database.MakeInParam("@pagesize", SqlDbType.Int, -1, pagesize),
                Database.MakeInParam("@pageindex", SqlDbType.Int, -1, pageindex)
            };

            string sql = " SELECT * FROM ";
            sql += " (SELECT ROW_NUMBER() OVER (ORDER BY addtime desc) AS Row, * FROM [dbo].[notice]) as list";
            // With pagesize 20 and pageindex 2, this keeps rows 21 to 40 of the addtime ordering.
            sql += "  WHERE ROW BETWEEN (@PageIndex - 1) * @PageSize + 1 and @PageIndex*@PageSize";

            return Database.ExecuteDataset(CommandType.Text, sql, paras).Tables[0];
        }

        /// <summary>
        /// 得公告总数
        /// </summary>
        public static int GetListCount()
        {
            string sql = "select count(0) from notice";
         
            // COUNT yields an int, so the boxed scalar unboxes directly. Divided by the page size
            // used in GetList, it gives the number of pages.
            return (int)Database.ExecuteScalar(CommandType.Text, sql);
        }

        
    }
}
