/*
 * Code-behind for an admin page built on AdminPageBase; its load handler adds no logic of its own.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Business;
public partial class index : AdminPageBase
{
    protected void Page_Load(object sender, EventArgs e)
    {

    }
}
