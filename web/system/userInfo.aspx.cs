/*
 * Renders the add/edit form for one user record and saves what that form posts back. On a first
 * request, Page_Load chooses by the "method" value: "edit" loads a user and its workgroup, "save"
 * on a POST writes the record, and anything else shows a blank form. Rendering fills the public
 * StringBuilder fields with HTML option and checkbox markup for a workgroup list, a unit list and
 * module permissions. The uf and wg fields are shared: Edit sets them, and InitData and the list
 * builders read them. Save replies with a script that confirms the outcome and redirects.
 */
using System;
using System.Text;
using System.Data;
using System.Collections.Generic;
using System.Web;
using Entities;
using Business;
using Common;
using System.Security.Cryptography;

public partial class system_userInfo : AdminPageBase
{
    public string locationtitle = "用户管理";
    public StringBuilder listsb = new StringBuilder();
    public StringBuilder wgsb = new StringBuilder();
    public StringBuilder unitsb = new StringBuilder();
    private List<ModuleInfo> modulelist = null;
    public UserInfo uf = new UserInfo();
    public Workgroup wg = new Workgroup();



    protected void Page_Load(object sender, EventArgs e)
    {
        // All handling, including the save branch, sits inside this check, so none of it runs when
        // IsPostBack is true.
        if (!IsPostBack)
        {
   
            string method = DNTRequest.GetString("method");

            if (method == "edit")
            {
                Edit();
                return;
            }

            if (method == "save" && DNTRequest.IsPost())
            {
                Save();
                return;
            }

            InitData();
        }
    }

    /// <summary>
    /// 保存编辑后数据
    /// </summary>
    private void Save()
    {

        uf.UUID = DNTRequest.GetString("ufuuid");
        uf.LoginId = DNTRequest.GetString("ufloginId");
        // An empty UUID means a new user, so a duplicate login id is rejected only on insert.
        // Updates skip this check.
        if (uf.UUID.Length <= 0 && UserInfoBusiness.IsExist(uf.LoginId))
        {
            Response.Write("<script>alert('此记录已存在！');history.back();</script>");
            return;
        }
        uf.Passwd = DNTRequest.GetString("ufpasswd");
        uf.UserName = DNTRequest.GetString("ufuserName");
        uf.Gender = DNTRequest.GetString("ufgender");
        uf.OfficeNumber = DNTRequest.GetString("ufofficeNumber");
        uf.Mobile = DNTRequest.GetString("ufmobile");
        uf.Fax = DNTRequest.GetString("uffax");
        uf.Email = DNTRequest.GetString("ufemail");
        uf.UnitId = Common.Utils.StrToInt(DNTRequest.GetString("UnitId"), 0);
        uf.Enabled = Common.Utils.StrToInt(DNTRequest.GetString("enabled"), 0);

        // A workgroupID of 0 (the placeholder option) means the permissions are taken from the
        // posted checkboxes. Any other id copies the workgroup's priority string.
        if (DNTRequest.GetInt("workgroupID", 0) == 0)
        {
            //手工设置
            uf.Wg_UUID = 0;
            string[] chkMpritems = Utils.SplitString(DNTRequest.GetString("mprBit"), ",");
            // Builds a 100-character string of '0' and sets position n-1 to '1' for each posted
            // bit n. For example, mprBit "1,3" gives "101" followed by 97 zeros.
            StringBuilder priorityBit = new StringBuilder("0".PadLeft(100, '0'));
            // A non-numeric bit, or one outside 1..100, throws. That ends the loop quietly and
            // keeps the positions already set.
            try
            {
                foreach (string _id in chkMpritems)
                {
                    priorityBit = priorityBit.Replace('0', '1', int.Parse(_id) - 1, 1);
                }
            }
            catch
            { }
            uf.Priority = priorityBit.ToString();

        }
        else
        {
            //按工作组设置
            uf.Wg_UUID = DNTRequest.GetInt("workgroupID", 0);
            Workgroup _wg = WorkGroupBusiness.GetEntityByID(uf.Wg_UUID);
            // If the workgroup is not found, Priority keeps whatever value the new UserInfo
            // already holds.
            if (_wg != null)
            {
                uf.Priority = _wg.Wg_Priority;
            }

        }

        if (uf.UUID.Length <= 0)
        {
            // A new GUID becomes the key only at insert time, so the UUID check above must run
            // before this assignment.
            uf.UUID = Guid.NewGuid().ToString();
            UserInfoBusiness.AddEntity(uf);
            Response.Write("<script>if(confirm(\"加添成功，要继续添加吗？\")){ window.location.href='userInfo.aspx'} else {window.location.href='userList.aspx'}</script>");
        }
        else
        {
            UserInfoBusiness.UpdateUser(uf);
            // The UUID is URL-encoded into the redirect, so the edit view can reload this same
            // record.
            Response.Write("<script>if(confirm(\"更新成功，要返回列表吗？\")){ window.location.href='userList.aspx'} else{window.location.href='?method=edit&key=" + HttpUtility.UrlEncode(uf.UUID) + "';}</script>");
        }
    }

    private void Edit()
    {
        // If the key matches no user, the blank uf is kept, so the form renders empty instead of
        // failing on null.
        uf = UserInfoBusiness.GetEntityByID(DNTRequest.GetString("key")) ?? uf;
        // wg may be null here. GetModuleList then falls back to the user's own priority string.
        wg = WorkGroupBusiness.GetEntityByID(uf.Wg_UUID);
        InitData();
    }

    private void InitData()
    {
        GetWorkGroupList(wg);
        GetModuleList(wg);
        if (uf != null)
        {
            GetUnitList(uf);
        }
    }

    private void GetWorkGroupList(Workgroup wgedit)
    {
        List<Workgroup> wglist = WorkGroupBusiness.GetEntityList(int.MaxValue, 1);
        // With no workgroup, the "0" placeholder is preselected, and Save reads that value as
        // manual permissions.
        if (wgedit == null)
        {
            wgsb.Append("<option value=\"0\" selected=\"selected\" >请选择工作组</option>");

        }
        else
        {
            wgsb.Append("<option value=\"0\">请选择工作组</option>");

        }

        foreach (Workgroup wgf in wglist)
        {


            if (wgedit != null && wgedit.Wg_Id == wgf.Wg_Id)
            {
                wgsb.Append("<option value=\"" + wgf.Wg_Id.ToString() + "\" selected=\"selected\" >" + HttpUtility.HtmlEncode(wgf.Wg_Name) + "</option>");
            }
            else
            {
                wgsb.Append("<option value=\"" + wgf.Wg_Id.ToString() + "\" >" + HttpUtility.HtmlEncode(wgf.Wg_Name) + "</option>");
            }
        }
    }

    private void GetUnitList(UserInfo ufedit)
    {
        List<UnitInfo> unitlist = UnitInfoBusiness.GetEntityList(int.MaxValue, 1);
        // A UnitId of zero or less preselects the "0" placeholder.
        if (ufedit.UnitId <= 0)
        {
            unitsb.Append("<option value=\"0\" selected=\"selected\" >请选择</option>");

        }
        else
        {
            unitsb.Append("<option value=\"0\">请选择</option>");

        }

        foreach (UnitInfo unit in unitlist)
        {
            if (unit.UnitId == ufedit.UnitId)
            {
                unitsb.Append("<option value=\"" + unit.UnitId.ToString() + "\" selected=\"selected\" >" + HttpUtility.HtmlEncode(unit.UnitName) + "</option>");
            }
            else
            {
                unitsb.Append("<option value=\"" + unit.UnitId.ToString() + "\">" + HttpUtility.HtmlEncode(unit.UnitName) + "</option>");
            }
        }
    }

    private void GetModuleList(Workgroup wgedit)
    {
        modulelist = ModuleBusiness.GetEntityList(100, 1);
        foreach (ModuleInfo module in modulelist)
        {
            // When a workgroup is set, the boxes reflect the workgroup's permissions. Otherwise
            // they reflect the user's own. In both cases module.Bit is a 1-based position: Bit 3
            // reads character index 2.
            if (wgedit != null)
            {
                if (wgedit.Wg_Priority.Substring(module.Bit - 1, 1) == "1")
                {
                    // The checkbox value is module.Bit. The posted mprBit list therefore feeds
                    // straight into the bit string that Save builds.
                    listsb.AppendLine("<label style=\"width: 160px;\" id=\"label" + module.Id + "\"><input type=\"checkbox\"  name=\"mprBit\"  id=\"mprBit\" value=\"" +
          module.Bit + "\" checked=\"checked\">" + module.Name + "</label>");
                }
                else
                {
                    listsb.AppendLine("<label style=\"width: 160px;\" id=\"label" + module.Id + "\"><input type=\"checkbox\"  name=\"mprBit\"  id=\"mprBit\" value=\"" +
            module.Bit + "\">" + module.Name + "</label>");

                }

            }
            else
            {
                if (uf.Priority.Substring(module.Bit - 1, 1) == "1")
                {
                    listsb.AppendLine("<label style=\"width: 160px;\" id=\"label" + module.Id + "\"><input type=\"checkbox\"  name=\"mprBit\"  id=\"mprBit\" value=\"" +
        module.Bit + "\" checked=\"checked\">" + module.Name + "</label>");
                }
                else
                {
                    listsb.AppendLine("<label style=\"width: 160px;\" id=\"label" + module.Id + "\"><input type=\"checkbox\"  name=\"mprBit\"  id=\"mprBit\" value=\"" +
            module.Bit + "\">" + module.Name + "</label>");

                }
            }
        }
    }
}
