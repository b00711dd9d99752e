/*
 * Master page exposing seven content placeholders that content pages fill, with the same typed
 * profile and application shortcuts as the other masters and no load logic.
 */
using System;
using System.Web;
using System.Web.Profile;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

public class master_List : System.Web.UI.MasterPage
{
    protected ContentPlaceHolder locationtitle;
    protected ContentPlaceHolder search;
    protected ContentPlaceHolder pageinfoup;
    protected ContentPlaceHolder menu;
    /// <summary>
    /// HideHoder1 binds by exact ID, so renaming it means renaming the markup and every content
    /// page that refers to it.
    /// </summary>
    protected ContentPlaceHolder HideHoder1;
    protected ContentPlaceHolder list;
    protected ContentPlaceHolder pageinfodown;

    protected DefaultProfile Profile
    {
        get
        {
            return (DefaultProfile)Context.Profile;
        }
    }

    protected HttpApplication ApplicationInstance
    {
        get
        {
            return Context.ApplicationInstance;
        }
    }

    protected void Page_Load(object sender, EventArgs e)
    {

    }
}
