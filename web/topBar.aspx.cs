/*
 * Code-behind for the top bar page, a plain Page whose load handler does nothing.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using System.Web.Profile;
public partial class topBar : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {

    }
}
