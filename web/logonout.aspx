<%@ Page Language="C#" Inherits="logonout" %>
