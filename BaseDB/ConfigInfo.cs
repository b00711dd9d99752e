namespace BaseDB
{
	/// <summary> 用于保存数据库配置信息的类 </summary>
	[System.Serializable()]
	public class ConfigInfo
	{
// Properties

		/// <summary>获取或设置数据库连接字符串</summary>
		public string Dbconnectstring
		{
			set { m_dbconnectstring=value;}
			get { return m_dbconnectstring;}
		}
		/// <summary>
		/// Empty placeholder values with pooling on, until the settings file is read.
		/// </summary>
		private string	m_dbconnectstring="Data Source=;User ID=;Password=;Initial Catalog=;Pooling=true";
    }
}
