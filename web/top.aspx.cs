/*
 * On the first, non-postback load, copies the inherited username into adminname and wraps each
 * notice from NoticeBusiness.GetList(1, 1) in a paragraph tag inside noticesb. The page markup
 * reads both public fields.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Business;
using Entities;
using System.Text;

public partial class top : AdminPageBase
{
    public string adminname = "";
    public StringBuilder noticesb = new StringBuilder();
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            adminname = username;
            List<Notice> notices;
            notices = NoticeBusiness.GetList(1, 1);
            foreach (Notice notice in notices)
            {
                noticesb.AppendLine("<p>" + notice.Content + "</p>");
            }
        }
    }
}
