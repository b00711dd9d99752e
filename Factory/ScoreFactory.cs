/*
 * Looks up the PCCNT text in TB_PCCODE2 for a given ID_PCCODE2, returning an empty string when no
 * row matches.
 */
using System.Data;
using System.Data.SqlClient;
using BaseDB;
using Entities;
namespace Factory
{
    /// <summary>
    /// 计分类。
    /// </summary>
    public class ScoreFactory
    {
        /// <summary>
        /// 根据表的并罚类ID得到并罚类内容
        /// </summary>
        /// <param name="id">表的并罚类ID</param>
        /// <returns>并罚类内容</returns>
        public static string GetBKLawFactById(long id)
        {
            string desc = string.Empty;
            string sql = " SELECT PCCNT FROM TB_PCCODE2 WHERE ID_PCCODE2=@ID_PCCODE2 ";

            SqlParameter paras = Database.MakeInParam("@ID_PCCODE2", SqlDbType.BigInt, 16, id);

            // The using block disposes the reader even if reading throws, and only the first row
            // is read.
            using (SqlDataReader dr = Database.ExecuteReader(CommandType.Text, sql, paras))
            {
                if (dr.Read())
                {
                    desc = dr["PCCNT"].ToString();
                }
            }
            return desc;
        }

    }
}
