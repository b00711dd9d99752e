using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.Profile;
/// <summary>
/// 类名: leftBar
/// 摘要: 后台主页左侧部分
/// </summary>
public partial class leftBar : System.Web.UI.Page
{
    /// <summary>
    /// WEB呈现事件
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void Page_Load(object sender, EventArgs e)
    {
    }
}
