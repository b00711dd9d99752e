/*
 * Shows a form for adding or editing one unit and saves it. Page_Load dispatches on "method":
 * "edit" loads the unit named by "key" into ut and builds the dropdowns, a POST with "save" copies
 * the form fields into ut and adds or updates it, and anything else builds the dropdowns for an
 * empty UnitInfo. superunitsb and levelsb hold the option tags for the parent-unit and level
 * selects, and ut exposes the loaded unit to the page markup.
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

public partial class system_unitInfo : AdminPageBase
{
    public string locationtitle = "单位信息";
    public StringBuilder listsb = new StringBuilder();
    public StringBuilder superunitsb = new StringBuilder();
    public StringBuilder levelsb = new StringBuilder();
    public UnitInfo ut = new UnitInfo();

    protected void Page_Load(object sender, EventArgs e)
    {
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
        // Numeric fields go through Utils.StrToInt with 0 as the second argument, and the unitid
        // read here decides between adding and updating below.
        ut.UnitId = Utils.StrToInt(DNTRequest.GetString("unitid"), 0);
        ut.UnitName = DNTRequest.GetString("unitname");
        ut.SuperId = Utils.StrToInt(DNTRequest.GetString("SuperId"), 0);
        ut.District = DNTRequest.GetString("district");
        ut.UnitSort = Utils.StrToInt(DNTRequest.GetString("unitsort"), 0);
        ut.UnitLevel = Utils.StrToInt(DNTRequest.GetString("level"), 0);
        ut.Enabled = Utils.StrToInt(DNTRequest.GetString("enabled"), 0);
        ut.Remark = DNTRequest.GetString("remark");

        // A unitid of zero or below means a new unit; IsExist is checked first, and a match sends
        // the browser back without saving.
        if (ut.UnitId <= 0)
        {
            if (UnitInfoBusiness.IsExist(ut))
            {
                Response.Write("<script>alert('此记录已存在！');history.back();</script>");
                return;
            }
            else
            {
                UnitInfoBusiness.AddEntity(ut);
                // After adding, the confirm dialog offers either a fresh blank form or the unit
                // list.
                Response.Write("<script>if(confirm(\"添加成功，要继续添加吗？\")){ window.location.href='unitInfo.aspx'} else {window.location.href='unitList.aspx'}</script>");

            }
        } 
        else
        {
            // Updates skip the existence check; the confirm either returns to the list or goes
            // back one page.
            UnitInfoBusiness.UpdateEntity(ut);
            Response.Write("<script>if(confirm(\"更新成功，要返回列表吗？\")){ window.location.href='unitList.aspx'} else{history.go(-1);}</script>");
        }
        
    }

    private void Edit()
    {
        // When no unit matches the key, the ?? keeps the empty UnitInfo from the field
        // initializer, so InitData still builds the form with blank values instead of receiving
        // null.
        ut = UnitInfoBusiness.GetEntityByID(Utils.StrToInt(DNTRequest.GetString("key"), 0)) ?? ut;
        InitData();
    }

    private void InitData()
    {
        if (ut != null)
        {
            GetUnitList(ut);
        }
      
    }

    private void GetUnitList(UnitInfo utedit)
    {
        // Fetches all units as a single page of int.MaxValue rows so every unit can be offered as
        // a parent.
        List<UnitInfo> superunitlist = UnitInfoBusiness.GetEntityList(int.MaxValue, 1);
        if (utedit == null)
        {
            superunitsb.Append("<option value=\"0\" selected=\"selected\" >请选择</option>");

        }
        else
        {
            superunitsb.Append("<option value=\"0\">请选择</option>");

        }

        foreach (UnitInfo superunit in superunitlist)
        {
            // The option whose UnitId equals the edited unit's SuperId is marked selected, so a
            // unit with SuperId 5 preselects the option with value 5.
            if (utedit != null && utedit.SuperId == superunit.UnitId)
            {
                superunitsb.Append("<option value=\"" + superunit.UnitId.ToString() + "\" selected=\"selected\" >" + HttpUtility.HtmlEncode(superunit.UnitName) + "</option>");
            }
            else
            {
                superunitsb.Append("<option value=\"" + superunit.UnitId.ToString() + "\">" + HttpUtility.HtmlEncode(superunit.UnitName) + "</option>");
            }
        }

        // Level 0 (unset) preselects the placeholder, and levels 1 to 3 preselect 省, 市 or 县（市、区）;
        // any other level appends no options, which leaves the select empty.
        if (utedit == null || utedit.UnitLevel == 0)
        {
            levelsb.Append("<option value=\"0\" selected=\"selected\" >请选择</option>");
            levelsb.Append("<option value=\"1\">省</option>");
            levelsb.Append("<option value=\"2\">市</option>");
            levelsb.Append("<option value=\"3\">县（市、区）</option>");
        }
        else if (utedit.UnitLevel == 1)
        {
            levelsb.Append("<option value=\"0\">请选择</option>");
            levelsb.Append("<option value=\"1\" selected=\"selected\" >省</option>");
            levelsb.Append("<option value=\"2\">市</option>");
            levelsb.Append("<option value=\"3\">县（市、区）</option>");
        }
        else if (utedit.UnitLevel == 2)
        {
            levelsb.Append("<option value=\"0\">请选择</option>");
            levelsb.Append("<option value=\"1\">省</option>");
            levelsb.Append("<option value=\"2\" selected=\"selected\">市</option>");
            levelsb.Append("<option value=\"3\">县（市、区）</option>");
        }
        else if (utedit.UnitLevel == 3)
        {
            levelsb.Append("<option value=\"0\">请选择</option>");
            levelsb.Append("<option value=\"1\">省</option>");
            levelsb.Append("<option value=\"2\">市</option>");
            levelsb.Append("<option value=\"3\"  selected=\"selected\">县（市、区）</option>");
        }

    }
}
