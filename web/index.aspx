<%@ Page Language="C#" Inherits="index" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>后台管理</title></head>
<frameset rows="90,*">
  <frame name="top" src="top.aspx" scrolling="no" />
  <frameset cols="200,*">
    <frame name="left" src="leftBar.aspx" />
    <frame name="main" src="main.aspx" />
  </frameset>
</frameset>
</html>
