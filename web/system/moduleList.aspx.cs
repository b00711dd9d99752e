/*
 * Lists modules and adds, updates or deletes them, choosing the action from the "method" query
 * value; save and delete also require a POST. GetList writes one table row per module into listsb,
 * each with an edit link that passes the module's fields to a client-side editModule call. It also
 * fills optionsb with the permission bits from 1 to 100 that no listed module uses yet. Save adds
 * a module when no id is posted, deriving the id from its bit, and otherwise updates the module
 * with the posted id.
 */
using System;
using System.Collections;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Linq;
using System.Collections.Generic;
using System.Text;
using Business;
using Entities;
using Common;

public partial class system_moduleList : AdminPageBase
{
    public string locationtitle = "模块列表";
    public StringBuilder listsb = new StringBuilder();
    public StringBuilder optionsb = new StringBuilder();
    private List<ModuleInfo> moduleList;

    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            string method = DNTRequest.GetString("method");
            if (method == "del" && DNTRequest.IsPost())
                this.DelList();
            else if (method == "save" && DNTRequest.IsPost())
                this.Save();
            else
                InitData();
        }
    }

    private void Save()
    {

        ModuleInfo mi = new ModuleInfo();
        mi.Name = DNTRequest.GetString("mname");
        mi.Caption = DNTRequest.GetString("mcaption");
        // A missing or non-numeric bit becomes -1.
        mi.Bit = Utils.StrToInt( DNTRequest.GetString("mpriorityBit"), -1 );
        mi.Id = DNTRequest.GetString("mid");
        mi.Remark = DNTRequest.GetString("mremark");

        // An empty "mid" marks a new module; a non-empty one is an update, which skips the
        // duplicate check.
        if (mi.Id.Length <= 0)
        {
            // The id is the bit padded to three digits, so bit 7 gives "007" and bit 42 gives
            // "042".
            mi.Id = string.Format("{0:D3}", mi.Bit);
            if (ModuleBusiness.IsExist(mi))
            {
                Response.Write("<script>alert('此记录已存在！');history.back();</script>");
                return;
            }

            ModuleBusiness.AddEntity(mi);
            Response.Write("<script>alert(\"添加成功\"); window.location.href='moduleList.aspx'</script>");
        }
        else
        {
            ModuleBusiness.UpdateEntity(mi);
            Response.Write("<script>alert(\"更新成功\"); window.location.href='moduleList.aspx'</script>");
        }
    
    }

    //初始化
    private void InitData()
    {
        // Using int.MaxValue as page size with page 1 fetches every module on one page, so the
        // free-bit list accounts for all of them.
        GetList(int.MaxValue, 1);
    }

    //列表
    private void GetList(int pagesize, int pageindex)
    {
        this.moduleList = ModuleBusiness.GetEntityList(pagesize, pageindex);

        // Display counter for the row-number column, separate from module ids.
        int num = 1;
        // Holds every candidate bit from 1 to 100; each listed module's bit is removed below,
        // leaving only the free ones.
        ArrayList bitlist = new ArrayList(100);
        for (int i = 1; i <= 100; i++)
        {
            bitlist.Add(i);
        }
        foreach (ModuleInfo module in moduleList)
        {
            listsb.AppendLine("<tr class=\"htc\" mouse=\"true\">");
            listsb.AppendLine("  <td align=\"center\"><input type=\"checkbox\" name=\"id\" id=\"id\" value=\"" + module.Id + "\" /></td>");
            listsb.AppendLine("<td>" + num.ToString() + "</td>");
            ++num;

            // Bit goes into the call unquoted as a number, while id, name, caption and remark are
            // passed as quoted strings.
            listsb.AppendLine("<td><a href=\"javascript:void(0)\"  onClick=\"javascript:switchTurnON('LayerEditModule');javascript:editModule('"
                        + module.Id + "','"
                        + module.Name
                        + "','"
                        + module.Caption + "',"
                        + module.Bit.ToString()
                        + ",'"
                        + module.Remark + "'); \" >"
                        + module.Name + "</a></td>");

            listsb.AppendLine("<td>" + module.Caption + "</td>");
            listsb.AppendLine("<td>" + module.Bit.ToString() + "</td>");
            listsb.AppendLine("<td>" + module.Remark + "</td>");
            listsb.AppendLine("</tr>");

            // Remove drops the first matching boxed value and does nothing for a bit outside
            // 1..100 or one already removed.
            bitlist.Remove( module.Bit );
            
        }
        
        foreach(int c in bitlist)
        {
            optionsb.Append("<option value=\"" + c + "\">" + c.ToString() + "</option>");
        }

     }

    //删除该条记录
    private void DelList()
    {
        // "id" holds the comma-separated values of the checked row boxes; each is deleted in turn
        // before the redirect back to the list.
        string[] list = Utils.SplitString(DNTRequest.GetString("id"), ",");
        foreach (string id in list)
        {
            ModuleBusiness.DeleteEntityByID( id );
        }
        Response.Write("<script language='javascript'>window.location.href='moduleList.aspx'</script>");
    }
}
