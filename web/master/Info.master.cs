/*
 * Master page layout whose four placeholders receive content pages' script, location title, menu
 * and info, with typed shortcuts to the request's profile and application.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

public class master_Info : System.Web.UI.MasterPage
{
    protected ContentPlaceHolder javascript;
    protected ContentPlaceHolder locationtitle;
    protected ContentPlaceHolder menu;
    protected ContentPlaceHolder info;

    protected System.Web.Profile.DefaultProfile Profile
    {
        get
        {
            // The explicit cast throws InvalidCastException whenever the request's profile object
            // is not a DefaultProfile instance.
            return (System.Web.Profile.DefaultProfile)Context.Profile;
        }
    }

    protected System.Web.HttpApplication ApplicationInstance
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
