<%@ Page Language="C#" MasterPageFile="~/master/Info.master" Inherits="system_groupInfo" %>
<asp:Content ContentPlaceHolderID="locationtitle" runat="server"><%= locationtitle %></asp:Content>
<asp:Content ContentPlaceHolderID="menu" runat="server"><a href="groupList.aspx">返回列表</a></asp:Content>
<asp:Content ContentPlaceHolderID="info" runat="server">
<form method="post" action="groupInfo.aspx">
<input type="hidden" name="method" value="save" />
<input type="hidden" name="wid" value="<%= wg.Wg_Id %>" />
<p>名称：<input type="text" name="wgnamne" value="<%= HttpUtility.HtmlAttributeEncode(wg.Wg_Name) %>" /></p>
<p>备注：<input type="text" name="remark" value="<%= HttpUtility.HtmlAttributeEncode(wg.Wg_Remark) %>" /></p>
<p>启用：<select name="enabled"><option value="1">是</option><option value="0" <%= wg.Wg_Enabled == 0 ? "selected=\"selected\"" : "" %>>否</option></select></p>
<p>权限：<%= listsb %></p>
<p><input type="submit" value="保存" /></p>
</form>
</asp:Content>
