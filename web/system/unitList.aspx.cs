/*
 * Shows units one page at a time as table rows with a pager, and deletes checked units on a POST.
 * Page_Load reads "method" only from POST requests, so a GET carrying method=del still only lists.
 * "del" runs DelList and returns without building the list. listsb and pagersb are public so the
 * page markup can output them.
 */
using System;
using System.Text;
using System.Data;
using System.Collections.Generic;
using System.Web;
using Business;
using Common;
using System.Security.Cryptography;
using Entities;

public partial class system_unitList : AdminPageBase
{
    public string locationtitle = "单位列表";
    public StringBuilder listsb = new StringBuilder();
    public StringBuilder pagersb = new StringBuilder();
    public int pagesize = DNTRequest.GetInt("pagesize", 20);
    public int pageindex = DNTRequest.GetInt("pageindex", 1);
    private List<UnitInfo> unitlist = null;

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
                DelList();
                return;
            }
            GetList(pagesize, pageindex);
        }
    }

    private void GetList(int pagesize, int pageindex)
    {
        unitlist = UnitInfoBusiness.GetEntityList(pagesize, pageindex);

        // counter restarts at 1 on every page, so the second page of 20 also numbers its rows from
        // 1 rather than from 21.
        int counter = 1;
        foreach (UnitInfo entity in unitlist)
        {
            listsb.AppendLine("<tr class=\"htc\" mouse=\"true\">");
            listsb.AppendLine("  <td align=\"center\"><input type=\"checkbox\" name=\"id\" id=\"id\" value=\"" + entity.UnitId.ToString() + "\" /></td>");
            listsb.AppendLine("<td>" + counter.ToString() + "</td>");
            counter++;
            // The unit name links to unitInfo.aspx in edit mode with the UnitId as key, which that
            // page's Edit loads.
            listsb.AppendLine("<td><a href=\"javascript:document.location.href='unitInfo.aspx?method=edit&key=" + entity.UnitId.ToString() + "' \" >" + HttpUtility.HtmlEncode(entity.UnitName) + "</a></td>");

            // A UnitSort other than 0, 1 or 2 adds no cell for this column.
            if (entity.UnitSort == 0)
            {
                listsb.AppendLine("<td>事业单位</td>");
            }
            else if (entity.UnitSort == 1)
            {
                listsb.AppendLine("<td>行政单位</td>");
            }
            else if (entity.UnitSort == 2)
            {
                listsb.AppendLine("<td>企业</td>");
            }

            // Level 0 and any value outside 1 to 3 show as 其他.
            if (entity.UnitLevel == 1)
            {
                listsb.AppendLine("<td>省</td>");
            }
            else if (entity.UnitLevel == 2)
            {
                listsb.AppendLine("<td>市</td>");
            }
            else if (entity.UnitLevel == 3)
            {
                listsb.AppendLine("<td>县（市、区）</td>");
            }
            else
            {
                listsb.AppendLine("<td>其他</td>");
            }
            listsb.AppendLine("</tr>");
        }

        PageList.SetPageInfo(pagersb, "unitList.aspx", pagesize, pageindex, UnitInfoBusiness.Count());

    }


    /// <summary>
    /// 删除单位
    /// </summary>
    private void DelList()
    {
        string[] idlist = Utils.SplitString(DNTRequest.GetString("id"), ",");
        foreach (string id in idlist)
        {
            // Each comma-separated id goes through Utils.StrToInt with -1 as the second argument
            // before deletion.
            UnitInfoBusiness.DeleteEntityByID(Utils.StrToInt(id, -1));
        }
        Response.Write("<script language='javascript'>window.location.href='unitList.aspx'</script>");
    }
}
