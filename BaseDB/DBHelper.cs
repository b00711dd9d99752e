namespace TalveLia.DBHelpers.MSSqlDB
{
    /// <summary>
    /// 短信程序使用的名称；与 BaseDB.Database 是同一个 SQL 帮助类
    /// </summary>
    public class DBHelper : BaseDB.Database
    {
    }
}
