/*
 * Deletes selected workgroups or renders one page of them as HTML table rows and pager markup,
 * held in public StringBuilders for the page markup to emit. Only a first (non-postback) request
 * does anything. A POST whose method value is "del" deletes the checked ids; any other request
 * builds the list for the pagesize and pageindex request values.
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

public partial class system_GroupList : AdminPageBase
{
   
    public string locationtitle = "工作组列表";
    public StringBuilder listsb = new StringBuilder();
    public StringBuilder pagersb = new StringBuilder();
    private List<Workgroup> groupList;
    /// <summary>
    /// These default to 20 rows per page and page 1.
    /// </summary>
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
        groupList = WorkGroupBusiness.GetEntityList(pagesize,pageindex);
        // The row number counts within the current page only, so page 2 at size 20 starts again at
        // 1, not 21.
        int num = 1;
        foreach ( Entities.Workgroup wg in groupList )
        {
            listsb.AppendLine("<tr class=\"htc\" mouse=\"true\">");
            listsb.AppendLine("  <td align=\"center\"><input type=\"checkbox\" name=\"id\" id=\"id\" value=\"" + wg.Wg_Id + "\" /></td>");
            listsb.AppendLine("<td>" + num.ToString() + "</td>");
            ++num;
            listsb.AppendLine("<td><a href=\"javascript:document.location.href='groupInfo.aspx?method=edit&key=" + wg.Wg_Id.ToString() + "' \" >" + wg.Wg_Name + "</a></td>");
            // Only a Wg_Enabled value of 1 gives the first cell text; any other value, 0 included,
            // gives the second.
            if(wg.Wg_Enabled == 1)
                listsb.AppendLine("<td>是</td>");
            else
                listsb.AppendLine("<td>否</td>");
            listsb.AppendLine("<td>" + wg.Wg_Remark + "</td>");
            listsb.AppendLine("</tr>");

        }

        // The total from WorkGroupBusiness.Count() lets the pager build its links into pagersb.
        PageList.SetPageInfo(pagersb, "groupList.aspx", pagesize, pageindex, WorkGroupBusiness.Count());
    }
    #endregion

   
    //批量删除该条记录
    private void DelList()
    {
        string[] list = Utils.SplitString(DNTRequest.GetString("id"), ",");
        foreach (string id in list)
        {
            // An id that fails to parse becomes -1 and is still passed to the delete call.
            WorkGroupBusiness.DeleteEntityByID( Utils.StrToInt(id, -1) );
        }
        // The script reloads the list without paging values, so it shows at the defaults.
        Response.Write("<script language='javascript'>window.location.href='groupList.aspx'</script>");
    }
}
