<%@ Page Language="C#" MasterPageFile="~/master/List.master" Inherits="system_moduleList" %>
<asp:Content ContentPlaceHolderID="locationtitle" runat="server"><%= locationtitle %></asp:Content>
<asp:Content ContentPlaceHolderID="menu" runat="server"><a href="javascript:void(0)" onclick="switchTurnON('LayerEditModule');setitmes(['mid','mname','mcaption','mremark'],['','','','']);">添加</a> <input type="submit" form="listform" value="删除" /></asp:Content>
<asp:Content ContentPlaceHolderID="HideHoder1" runat="server">
<div id="LayerEditModule" style="display:none">
<form method="post" action="moduleList.aspx">
<input type="hidden" name="method" value="save" />
<input type="hidden" name="mid" id="mid" />
<p>名称：<input type="text" name="mname" id="mname" /></p>
<p>分组：<input type="text" name="mcaption" id="mcaption" /></p>
<p>权限位：<select name="mpriorityBit" id="mpriorityBit"><%= optionsb %></select></p>
<p>页面：<input type="text" name="mremark" id="mremark" /></p>
<p><input type="submit" value="保存" /></p>
</form>
</div>
</asp:Content>
<asp:Content ContentPlaceHolderID="list" runat="server">
<form id="listform" method="post" action="moduleList.aspx"><input type="hidden" name="method" value="del" />
<table border="1"><tr><th></th><th>序号</th><th>名称</th><th>分组</th><th>权限位</th><th>页面</th></tr>
<%= listsb %>
</table>
</form>
</asp:Content>
