/*
 * Gives web pages shared per-request state and, for admin pages, a login gate. PageBase records
 * request facts (page name, referer, POST or GET) when the page object is built, and holds display
 * defaults for a message box. Before the rest of init runs, AdminPageBase looks up the current
 * user id and loads that user's record into the inherited fields. When there is no id, or no such
 * user exists, it sends the browser to the logon page.
 */
using System;
using System.Web;
using Common;

namespace Business
{
    public class PageBase : System.Web.UI.Page
    {
        protected internal string username;
        protected internal string password;
        protected internal string userkey; 
        protected internal string uuid;
        protected internal bool ispost;
        protected internal bool isget;
        protected internal string link;
        protected internal string script;
        protected internal int page_err;
        protected internal int wg_uuid;
        protected internal string unitid;
        protected internal string pagetitle = "页面";
        protected internal string meta = "";
        protected internal string msgbox_text = "";
        protected internal string msgbox_showbacklink = "true";
        protected internal string msgbox_backlink = "javascript:history.back();";
        protected internal string msgbox_url ="";
        /// <summary>
        /// Field initializers run at construction, so these values are read from the current
        /// request before any page event fires.
        /// </summary>
        public string pagename = DNTRequest.GetPageName();
        public string referer = DNTRequest.GetString("referer");
        protected internal string priority="";
        public PageBase()
        {
            ispost = DNTRequest.IsPost();
            isget = DNTRequest.IsGet();            
            link = "";
            script = "";
        }
    }

    public class AdminPageBase : PageBase
    {      

        public AdminPageBase()
        {            
        }     

        /// <summary>
        /// Both failure branches call Redirect, and only a loaded user fills uuid, username,
        /// wg_uuid and priority.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            //检查是否登出
            if (WebLocalSingleton.GetInstance(Context).CurrentUserId != null)
            {
                var uInfo = UserInfoBusiness.GetEntityByID(WebLocalSingleton.GetInstance(Context).CurrentUserId);

                //系统中无此用户
                if (uInfo != null)
                {
                    uuid = uInfo.UUID;
                    username = uInfo.LoginId;
                    wg_uuid = uInfo.Wg_UUID;
                    priority = uInfo.Priority;
                }
                else
                {
                    Redirect();
                }
            }
            else
            {
                Redirect();
            }

            base.OnInit(e);
        }

        public void Redirect()
        {           
            System.Web.HttpContext.Current.Response.Clear();
            // The script targets window.parent, so a page shown inside a frame moves the enclosing
            // page to the logon form.
            System.Web.HttpContext.Current.Response.Write("<script language='javascript'>window.parent.location.href='/logon.aspx';</script>");
            // Response.End stops the request here, so OnInit does not continue to base.OnInit and
            // nothing but the script reaches the browser.
            System.Web.HttpContext.Current.Response.End();
            
        }    

    }
}
