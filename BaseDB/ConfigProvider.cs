/*
 * Reads Base.config once, when ConfigProvider is first used, and builds a ConfigInfo whose
 * connection string is made from four keys. Instance returns that shared object. SetInstance
 * replaces it. The file is looked up under the web application root when an HTTP context exists,
 * and otherwise under the app domain base directory. A failed read becomes a thrown exception.
 * Coming from the static constructor, that exception surfaces as a TypeInitializationException.
 */
using System;
using System.Web;

namespace BaseDB
{
    /// <summary>
    /// 配置信息提供者。
    /// 静态构造函数自动判断运行环境，并读取不同的配置:
    ///		配置文件与设置文件，配置文件后缀名必须为.config
    /// 并建立唯一实例，该类提供一个静态方法用于返回实例
    /// </summary>
    public class ConfigProvider
    {
// Fields
        /// <summary> 配置信息实例 </summary>
        private static ConfigInfo config;

// Constructors
        /// <summary>私有的无参构造器</summary>
        private ConfigProvider()
        {}

        /// <summary> 静态构造函数 </summary>
        static ConfigProvider()
        {
            // If this throws, the type fails to initialize, and every later use of ConfigProvider
            // throws too.
            config = GetRealConfig();
		}
// Properties

        /// <summary> 返回配置信息提供者实例</summary>
        public static ConfigInfo Instance()
        {
            // Returns the shared object itself, so changes to its Dbconnectstring are seen by
            // every caller.
            return config;
        }
        /// <summary>设置配置信息</summary>
        /// <param name="anConfig">新配置对象</param>
        public static void SetInstance(ConfigInfo anConfig)
        {
            // A null argument keeps the current configuration instead of clearing it.
            if(anConfig == null)
            {
                return;
            }
            config = anConfig;
        }
        /// <summary>得到数据库定义信息</summary>
        /// <returns>ConfigInfo对象,包含数据库连接配置</returns>
        public static ConfigInfo GetRealConfig()
        {
            ConfigInfo info = new ConfigInfo();
            string strFilePath = null;
            //判断是否由ASP发出调用，如果不是则当做WINDOWS应用程序
            HttpContext context = HttpContext.Current;
            if(context != null)//ASP应用程序
            {
                // "~" resolves to the web application's root directory.
                strFilePath = context.Server.MapPath("~/Base.config");
            }
            else
            {
                strFilePath = System.IO.Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "Base.config");
            }

            ////得到配置文件中的数据库连接节点的内容
            try
            {
                // If any of these four reads throws, no settings are returned and the error below is raised.
                string strDataSource = Common.AppConfiguration.GetConfValue(strFilePath,"DataSource");
                string strUserID = Common.AppConfiguration.GetConfValue(strFilePath,"UserID");
                string strInitialCatalog = Common.AppConfiguration.GetConfValue(strFilePath,"InitialCatalog");
                string strPassword =Common.AppConfiguration.GetConfValue(strFilePath,"Password");

                // For example, srv, sa, pw and db give "Data Source=srv;User
                // ID=sa;Password=pw;Initial Catalog=db;Pooling=true". Values are inserted as read,
                // without escaping.
                info.Dbconnectstring=string.Format("Data Source={0};User ID={1};Password={2};Initial Catalog={3};Pooling=true",strDataSource,strUserID,strPassword,strInitialCatalog);
            }
            catch(Exception)
            {
                // Null is the signal the check below uses to raise the error.
                info = null;
            }

            ////判断读取配置是否出现错误
            if(info == null)
            {
                throw new Exception("发生错误: 根目录下没有正确的Base.config文件");
            }
            return info;
        }
    }
}
