<%@ Page Language="C#" MasterPageFile="~/master/top.master" Inherits="top" %>
<asp:Content ContentPlaceHolderID="top" runat="server">
<div>短信后台管理　当前用户：<%= adminname %>　<a href="logonout.aspx" target="_top">退出</a></div>
<div>公告：<%= noticesb %></div>
</asp:Content>
