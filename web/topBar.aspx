<%@ Page Language="C#" Inherits="topBar" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>后台管理</title></head>
<body><div>短信后台管理</div></body>
</html>
