/*
 * Lists notices one page at a time as HTML table rows plus pager markup, and handles POSTed delete
 * and save requests. Page_Load routes on the "method" value: a POST with "del" or "save" runs
 * DelList or Save, writes a redirect script and returns before any list is built. Otherwise
 * InitData calls GetList to fill listsb and pagersb, which the page markup reads as public fields.
 * pagesize and pageindex are read from the request when the page object is created, defaulting to
 * 20 and 1.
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

public partial class system_noticeList : AdminPageBase
{
    public string locationtitle = "公告管理";
    public StringBuilder listsb = new StringBuilder();
    public StringBuilder pagersb = new StringBuilder();
    public int pagesize = DNTRequest.GetInt("pagesize", 20);
    public int pageindex = DNTRequest.GetInt("pageindex", 1);
    List<Notice> noticelist = null;
    

    protected void Page_Load(object sender, EventArgs e)
    {
        if (!IsPostBack)
        {
            string method = DNTRequest.GetString("method");
            if (method == "del" && DNTRequest.IsPost())
            {
                DelList();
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

    private void DelList()
    {
        // "id" holds the checked box values joined by commas, so "3,7" deletes notice 3 and then
        // notice 7; Convert.ToInt32 throws on any piece that is not a number, which stops the loop
        // at that point.
        string[] idlist = Utils.SplitString(DNTRequest.GetString("id"), ",");
        foreach (string id in idlist)
        {
            NoticeBusiness.Del(Convert.ToInt32(id));
        }
        Response.Write("<script language='javascript'>window.location.href='noticeList.aspx'</script>");
    }

    private void Save()
    {
        Notice entity = new Notice();

        // An nid of 0, or no nid, marks a new notice and picks Add; any other value updates that
        // notice.
        entity.Id = DNTRequest.GetInt("nid", 0);
        entity.Title = DNTRequest.GetString("title");
        entity.Content = DNTRequest.GetString("content");

        if (entity.Id == 0)
        {
            NoticeBusiness.Add(entity);
            Response.Write("<script>alert(\"添加成功\"); window.location.href='noticeList.aspx'</script>");
        }
        else
        {
            NoticeBusiness.Update(entity);
            Response.Write("<script>alert(\"更新成功\"); window.location.href='noticeList.aspx'</script>");
        }
    }


    private void InitData()
    {
        GetList();
    }

    private void GetList()
    {
        noticelist = NoticeBusiness.GetList(pagesize, pageindex);
        foreach (Notice entity in noticelist)
        {
            listsb.AppendLine("<tr class=\"htc\" mouse=\"true\">");
            listsb.AppendLine("  <td align=\"center\"><input type=\"checkbox\" name=\"id\" id=\"id\" value=\"" + entity.Id + "\" /></td>");
            // Clicking the title opens the edit layer and copies id, title and content into the
            // nid, title and content fields by position, so the two arrays must keep the same
            // order. Text is JavaScript-encoded first and then attribute-encoded because it sits
            // in a JS string inside an onClick attribute.
            listsb.AppendLine("<td><a href=\"javascript:void(0)\"  onClick=\"javascript:switchTurnON('LayerEditAwards');javascript:var results=new Array('" + entity.Id + "','" +
                               HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(entity.Title)) + "','" +
                               HttpUtility.HtmlAttributeEncode(HttpUtility.JavaScriptStringEncode(entity.Content)) + "');var items=new Array('nid','title','content');" +
                               "setitmes(items,results); \" >" + HttpUtility.HtmlEncode(entity.Title) + "</a></td>");

            listsb.AppendLine("<td>" + HttpUtility.HtmlEncode(entity.Content) + "</td>");

            listsb.AppendLine("<td>" + entity.Addtime + "</td>");
            listsb.AppendLine("</tr>");



        }

        // The pager takes the total notice count along with size and index to work out its page
        // links.
        PageList.SetPageInfo(pagersb, "noticeList.aspx", pagesize, pageindex, NoticeBusiness.GetListCount());
    }
}
