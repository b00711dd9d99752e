<%@ Page Language="C#" Inherits="logon" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>后台登录</title></head>
<body>
<form method="post" action="logon.aspx">
  <p>用户名：<input type="text" name="userId" /></p>
  <p>密　码：<input type="password" name="userPassword" /></p>
  <p><input type="submit" value="登录" /></p>
</form>
</body>
</html>
