<%@ Page Language="C#" Inherits="main" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>首页</title></head>
<body><p>欢迎使用短信后台管理。</p></body>
</html>
