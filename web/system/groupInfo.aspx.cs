/*
 * Edits work groups and the module permissions each one grants. Page_Load picks one action from
 * the "method" query value. Save reads the posted form, turns the checked module bits into a
 * 100-character string of '0' and '1', and adds or updates the group. Edit loads a group by "key"
 * and then, like the default path, renders one checkbox per module into listsb, checked where the
 * group's string has '1' at that module's bit position. The shared wg field carries the loaded
 * group from Edit into GetModuleList.
 */
using System;
using System.Data;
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

public partial class system_groupInfo : AdminPageBase
{
    public string locationtitle = "工作组管理";
    public StringBuilder listsb = new StringBuilder();
    private List<ModuleInfo> modulelist;
    /// <summary>
    /// Starts as an empty group, so a missing or unknown key still leaves an object to render.
    /// </summary>
    public Entities.Workgroup wg = new Workgroup();
    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            string method = DNTRequest.GetString("method");
            if (method == "edit")
            {
                Edit();
            }
            else if (method == "save" && DNTRequest.IsPost())
            {
                Save();
            }
            else
            {
                InitData();
            }
        }
    }


    //修改保存
    private void Save()
    {

        // A missing or non-numeric "wid" becomes -1, and any id of zero or below is treated as a
        // new group.
        wg.Wg_Id = Utils.StrToInt( DNTRequest.GetString("wid"),-1 );
        wg.Wg_Name = DNTRequest.GetString("wgnamne");
        // Only new groups are checked for a duplicate name, so an update skips this check.
        if(wg.Wg_Id <=0 &&  WorkGroupBusiness.IsExist(wg.Wg_Name) )
        {
            Response.Write("<script>alert('此记录已存在！');history.back();</script>");
            return;
        }

        wg.Wg_Remark = DNTRequest.GetString("remark");
        wg.Wg_Enabled = Utils.StrToInt(DNTRequest.GetString("enabled"), 0);
        string[] mprBit = Utils.SplitString(DNTRequest.GetString("mprBit"), ",");
        // Each position stands for one module bit, with bit n at index n-1. Posted bits "3,5" give
        // '1' at indexes 2 and 4 and '0' everywhere else.
        StringBuilder s = new StringBuilder("0".PadLeft(100, '0'));
        try
        { 
            foreach( string b in mprBit )
            {
                // A value that fails to parse or falls outside 1..100 throws, which ends the loop
                // in the catch. Bits set before that value are kept.
                s.Replace("0", "1", int.Parse( b ) - 1, 1);
            }
        }
        catch{ }

        wg.Wg_Priority = s.ToString();

		if( wg.Wg_Id <= 0)
		{
			WorkGroupBusiness.AddEntity(wg);
			Response.Write("<script>if(confirm(\"添加成功，要继续添加吗？\")){ window.location.href='groupInfo.aspx'} else {window.location.href='groupList.aspx'}</script>");
			return;
		}
		else
		{
			WorkGroupBusiness.UpdateEntity(wg);
			Response.Write("<script>if(confirm(\"更新成功，要返回列表吗？\")){ window.location.href='groupList.aspx'} else{history.go(-1);}</script>");
			return;
		}

    }

    //获取更新对象
    private void Edit()
    {
        // If no group matches the key, the null result falls back to the existing empty wg.
        this.wg = WorkGroupBusiness.GetEntityByID(Utils.StrToInt(DNTRequest.GetString("key"),-1)) ?? wg;        
        InitData();
    }
    private void InitData()
    {
        if (wg != null)
        {
            GetModuleList(wg);
        }
    }
    private void GetModuleList(Workgroup wgedit)
    {
        // Reads the first page of up to 100 modules.
        modulelist = ModuleBusiness.GetEntityList( 100,1 );
        foreach (ModuleInfo module in modulelist)
        {
            // Bit n is read from index n-1, matching the layout Save writes.
            if (wgedit.Wg_Priority.Substring(module.Bit - 1, 1) == "1")
            {
                listsb.AppendLine("<label style=\"width: 160px;\" id=\"label"
                    + module.Id
                    + "\"><input type=\"checkbox\""
                    + "  name=\"mprBit\""
                    + "  id=\"mprBit\" value=\""
                    + module.Bit
                    + "\" checked=\"checked\">"
                    + module.Name   
                    +"</label>");
            }
            else
            {
                listsb.AppendLine("<label style=\"width: 160px;\" id=\"label"
                    + module.Id
                    + "\"><input type=\"checkbox\""
                    + "  name=\"mprBit\""
                    + "  id=\"mprBit\" value=\""
                    + module.Bit
                    + "\">"
                    + module.Name   
                    +"</label>");
            }
        }
    }
}
