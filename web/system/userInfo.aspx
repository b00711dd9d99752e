<%@ Page Language="C#" MasterPageFile="~/master/Info.master" Inherits="system_userInfo" %>
<asp:Content ContentPlaceHolderID="locationtitle" runat="server"><%= locationtitle %></asp:Content>
<asp:Content ContentPlaceHolderID="menu" runat="server"><a href="userList.aspx">返回列表</a></asp:Content>
<asp:Content ContentPlaceHolderID="info" runat="server">
<form method="post" action="userInfo.aspx">
<input type="hidden" name="method" value="save" />
<input type="hidden" name="ufuuid" value="<%= HttpUtility.HtmlAttributeEncode(uf.UUID) %>" />
<p>登录名：<input type="text" name="ufloginId" value="<%= HttpUtility.HtmlAttributeEncode(uf.LoginId) %>" /></p>
<p>密码：<input type="password" name="ufpasswd" value="<%= HttpUtility.HtmlAttributeEncode(uf.Passwd) %>" /></p>
<p>姓名：<input type="text" name="ufuserName" value="<%= HttpUtility.HtmlAttributeEncode(uf.UserName) %>" /></p>
<p>性别：<select name="ufgender"><option value="1">男</option><option value="0" <%= uf.Gender == "0" ? "selected=\"selected\"" : "" %>>女</option></select></p>
<p>办公电话：<input type="text" name="ufofficeNumber" value="<%= HttpUtility.HtmlAttributeEncode(uf.OfficeNumber) %>" /></p>
<p>手机：<input type="text" name="ufmobile" value="<%= HttpUtility.HtmlAttributeEncode(uf.Mobile) %>" /></p>
<p>传真：<input type="text" name="uffax" value="<%= HttpUtility.HtmlAttributeEncode(uf.Fax) %>" /></p>
<p>邮件：<input type="text" name="ufemail" value="<%= HttpUtility.HtmlAttributeEncode(uf.Email) %>" /></p>
<p>单位：<select name="UnitId"><%= unitsb %></select></p>
<p>启用：<select name="enabled"><option value="1">是</option><option value="0" <%= uf.Enabled == 0 ? "selected=\"selected\"" : "" %>>否</option></select></p>
<p>工作组：<select name="workgroupID"><%= wgsb %></select></p>
<p>权限（未选工作组时）：<%= listsb %></p>
<p><input type="submit" value="保存" /></p>
</form>
</asp:Content>
