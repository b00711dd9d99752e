<%@ Page Language="C#" MasterPageFile="~/master/List.master" Inherits="system_noticeList" %>
<asp:Content ContentPlaceHolderID="locationtitle" runat="server"><%= locationtitle %></asp:Content>
<asp:Content ContentPlaceHolderID="menu" runat="server"><a href="javascript:void(0)" onclick="switchTurnON('LayerEditAwards');setitmes(['nid','title','content'],['','','']);">添加</a> <input type="submit" form="listform" value="删除" /></asp:Content>
<asp:Content ContentPlaceHolderID="HideHoder1" runat="server">
<div id="LayerEditAwards" style="display:none">
<form method="post" action="noticeList.aspx">
<input type="hidden" name="method" value="save" />
<input type="hidden" name="nid" id="nid" />
<p>标题：<input type="text" name="title" id="title" /></p>
<p>内容：<textarea name="content" id="content"></textarea></p>
<p><input type="submit" value="保存" /></p>
</form>
</div>
</asp:Content>
<asp:Content ContentPlaceHolderID="list" runat="server">
<form id="listform" method="post" action="noticeList.aspx"><input type="hidden" name="method" value="del" />
<table border="1"><tr><th></th><th>标题</th><th>内容</th><th>时间</th></tr>
<%= listsb %>
</table>
</form>
</asp:Content>
<asp:Content ContentPlaceHolderID="pageinfodown" runat="server"><%= pagersb %></asp:Content>
