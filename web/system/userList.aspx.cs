/*
 * Lists user accounts page by page with their workgroup name, and deletes checked users on a POST.
 * Page_Load takes "method" only from POST requests; "del" runs DelList, and anything else builds
 * listsb and pagersb for the page markup. Each listed user with a positive Wg_UUID costs one
 * WorkGroupBusiness lookup, so a page of 20 such users makes 20 extra calls.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Collections.Generic;
using System.Text;
using Business;
using Entities;
using Common;

public partial class system_userList : AdminPageBase
{
    public string locationtitle = "用户列表";
    public StringBuilder listsb = new StringBuilder();
    public StringBuilder pagersb = new StringBuilder();
    private List<UserInfo> userlist;
    public int pagesize = DNTRequest.GetInt("pagesize",20);
    public int pageindex = DNTRequest.GetInt("pageindex",1);
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            string method = "";
            if (DNTRequest.IsPost())
            {
                method = DNTRequest.GetString("method");
            }  
            if (method == "del")
            {
                this.DelList();
            }            
            else
            {
                GetList(pagesize, pageindex);
            }
         }
    }

    #region 数据列表====================================
    private void GetList(int pagesize, int pageindex)
    {
        userlist = UserInfoBusiness.GetEntityList(pagesize,pageindex);
        int num = 1;
        foreach ( UserInfo user in userlist )
        {
            listsb.AppendLine("<tr class=\"htc\" mouse=\"true\">");
            // UUID identifies a user both as the checkbox value read by DelList and as the key in
            // the edit link.
            listsb.AppendLine("  <td align=\"center\"><input type=\"checkbox\" name=\"id\" id=\"id\" value=\"" + user.UUID + "\" /></td>");
            listsb.AppendLine("<td>" + num.ToString() + "</td>");
            ++num;
            listsb.AppendLine("<td><a href=\"javascript:document.location.href='userInfo.aspx?method=edit&key=" + user.UUID + "' \" >" + HttpUtility.HtmlEncode(user.LoginId) + "</a></td>");
            listsb.AppendLine("<td>" + HttpUtility.HtmlEncode(user.UserName) + "</td>");
            listsb.AppendLine("<td></td>");
            // A Wg_UUID of zero or less, or one with no matching workgroup, yields an empty cell
            // so every row keeps the same number of columns.
            if (user.Wg_UUID > 0)
            {
                Workgroup wk = WorkGroupBusiness.GetEntityByID(user.Wg_UUID);
                if (wk != null)
                    listsb.AppendLine("<td>" + wk.Wg_Name + "</td>");
                else
                    listsb.AppendLine("<td></td>");
            }
            else
                listsb.AppendLine("<td></td>");

            listsb.AppendLine("</tr>");

        }

        PageList.SetPageInfo(pagersb, "userList.aspx", pagesize, pageindex, UserInfoBusiness.Count());
    }
    #endregion

    //批量删除该条记录
    private void DelList()
    {
        string[] list = Utils.SplitString(DNTRequest.GetString("id"), ",");
        foreach (string id in list)
        {
            // Each id string is handed to DeleteEntityByID as it is, with no number conversion.
            UserInfoBusiness.DeleteEntityByID( id );
        }
        // The redirect reloads the list with a GET, which shows the users left after deletion.
        Response.Write("<script language='javascript'>window.location.href='userList.aspx'</script>");
    }
}
