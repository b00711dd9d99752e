/*
 * Holds one process-wide connection string shared by all subclasses.
 */
namespace BaseDB
{
	/// <summary>
	/// 后台业务层数据库访问操作连接字符串
	/// </summary>
	public abstract class AbstractDatabase
	{
		public AbstractDatabase()
		{
		}
		public static string ConnectionString="";
	}
}
