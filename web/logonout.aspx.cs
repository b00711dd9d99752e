/*
 * When the context holds a current user id, sets that user's online flag to "0", writes a
 * LogonInfo record with the logout time, IP, host and session id, clears the stored id and
 * redirects to /logon.aspx with a script. With no stored id the page writes nothing.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Business;
using Entities;
using Common;

public partial class logonout : PageBase
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (WebLocalSingleton.GetInstance(Context).CurrentUserId != null)//如果本次会话的用户编号不为空
        {
            UserInfo userinfo = new UserInfo();
            userinfo.UUID = WebLocalSingleton.GetInstance(Context).CurrentUserId;
            userinfo.OnlineFlag = "0";
            UserInfoBusiness.UpdateOnline(userinfo);
            //保存用户退出信息
            UserInfo user = UserInfoBusiness.GetEntityByID(userinfo.UUID);
            LogonInfo info;
            // The record needs the login name, so it is skipped when the UUID no longer finds a
            // user; the online flag is still reset above.
            if (user != null)
            {
                info = new LogonInfo();
                info.LogonId = user.LoginId;
                info.LogoutTime = System.DateTime.Now;
                info.LogonIp = Common.Utils.GetRealIP();
                info.Logon_Pcname = Request.ServerVariables.Get("Remote_Host").ToString();
                info.Logon_Sessionid = Session.SessionID;

                UserInfoBusiness.AddLogonInfo(info);
            }
            // Clearing the id makes a repeat visit to this page do nothing.
            WebLocalSingleton.GetInstance(Context).CurrentUserId = null;
            Response.Write("<script language='javascript'>alert('成功退出！');window.location.href='/logon.aspx';</script>");
        }
    }
}
