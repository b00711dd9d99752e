/*
 * On a POST, checks the submitted userId and userPassword with UserInfoBusiness.CheckUser. On
 * success it stores the returned UUID in this context's WebLocalSingleton, marks the user online
 * with IP and time, writes a LogonInfo record and redirects to index.aspx with a script. On
 * failure it shows an alert and reloads logon.aspx.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Common;
using Business;
using Entities;

public partial class logon : System.Web.UI.Page
{
    protected void Page_Load(object sender, EventArgs e)
    {
        if (DNTRequest.IsPost())
        {
            string uuid = UserInfoBusiness.CheckUser(DNTRequest.GetString("userId"), DNTRequest.GetString("userPassword"));
            // CheckUser signals failure with an empty string, so any non-empty UUID counts as a
            // successful login.
            if (uuid != "")//登录成功
            {
                //用户编号保存到session 
                WebLocalSingleton.GetInstance(Context).CurrentUserId = uuid;
                //设置登陆状态为在线
                UserInfo userinfo = new UserInfo();
                userinfo.UUID = uuid;
                userinfo.Lastloginip = Common.Utils.GetRealIP();
                userinfo.Lastlogintime = System.DateTime.Now;
                userinfo.OnlineFlag = "1";
                UserInfoBusiness.UpdateOnline(userinfo);

                //保存用户登录信息
                LogonInfo info;
                info = new LogonInfo();
                info.LogonId = DNTRequest.GetString("userId");
                info.LogonTime = System.DateTime.Now;
                info.LogonIp = Common.Utils.GetRealIP();
                info.Logon_Pcname = Request.ServerVariables.Get("Remote_Host").ToString();
                // Storing the session id lets this logon record be matched with the logout record
                // that logonout.aspx writes with the same session id.
                info.Logon_Sessionid = Session.SessionID;

                UserInfoBusiness.AddLogonInfo(info);

                //跳转
                Response.Write("<script language='javascript'>window.location.href='index.aspx';</script>");
            }
            else
            {
                Response.Write("<script language='javascript'>alert('用户名或密码错误！');window.location.href='logon.aspx';</script>");
            }
        }
    }
}
