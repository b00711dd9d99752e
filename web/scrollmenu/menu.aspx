<%@ Page Language="C#" Inherits="scrollmenu_menu" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>菜单</title></head>
<body>
<%= menuheader1sb %><%= menuheader2sb %><%= menuheader3sb %><%= menuheader4sb %>
</body>
</html>
