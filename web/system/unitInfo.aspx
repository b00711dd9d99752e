<%@ Page Language="C#" MasterPageFile="~/master/Info.master" Inherits="system_unitInfo" %>
<asp:Content ContentPlaceHolderID="locationtitle" runat="server"><%= locationtitle %></asp:Content>
<asp:Content ContentPlaceHolderID="menu" runat="server"><a href="unitList.aspx">返回列表</a></asp:Content>
<asp:Content ContentPlaceHolderID="info" runat="server">
<form method="post" action="unitInfo.aspx">
<input type="hidden" name="method" value="save" />
<input type="hidden" name="unitid" value="<%= ut.UnitId %>" />
<p>名称：<input type="text" name="unitname" value="<%= HttpUtility.HtmlAttributeEncode(ut.UnitName) %>" /></p>
<p>上级单位：<select name="SuperId"><%= superunitsb %></select></p>
<p>行政区划：<input type="text" name="district" value="<%= HttpUtility.HtmlAttributeEncode(ut.District) %>" /></p>
<p>类别：<select name="unitsort"><option value="0">事业单位</option><option value="1" <%= ut.UnitSort == 1 ? "selected=\"selected\"" : "" %>>行政单位</option><option value="2" <%= ut.UnitSort == 2 ? "selected=\"selected\"" : "" %>>企业</option></select></p>
<p>级别：<select name="level"><%= levelsb %></select></p>
<p>启用：<select name="enabled"><option value="1">是</option><option value="0" <%= ut.Enabled == 0 ? "selected=\"selected\"" : "" %>>否</option></select></p>
<p>备注：<input type="text" name="remark" value="<%= HttpUtility.HtmlAttributeEncode(ut.Remark) %>" /></p>
<p><input type="submit" value="保存" /></p>
</form>
</asp:Content>
