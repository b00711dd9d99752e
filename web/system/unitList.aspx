<%@ Page Language="C#" MasterPageFile="~/master/List.master" Inherits="system_unitList" %>
<asp:Content ContentPlaceHolderID="locationtitle" runat="server"><%= locationtitle %></asp:Content>
<asp:Content ContentPlaceHolderID="menu" runat="server"><a href="unitInfo.aspx">添加</a> <input type="submit" form="listform" value="删除" /></asp:Content>
<asp:Content ContentPlaceHolderID="list" runat="server">
<form id="listform" method="post" action="unitList.aspx"><input type="hidden" name="method" value="del" />
<table border="1"><tr><th></th><th>序号</th><th>名称</th><th>类别</th><th>级别</th></tr>
<%= listsb %>
</table>
</form>
</asp:Content>
<asp:Content ContentPlaceHolderID="pageinfodown" runat="server"><%= pagersb %></asp:Content>
