<%@ Page Language="C#" Inherits="leftBar" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>菜单</title></head>
<body><iframe src="scrollmenu/menu.aspx" name="menu" width="100%" height="600" frameborder="0"></iframe></body>
</html>
