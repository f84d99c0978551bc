<%@ Page Language="C#" AutoEventWireup="true" Inherits="Common_UserControls_loginModule" %>
<!DOCTYPE html>
<html>
<head><title>登入</title></head>
<body></body>
</html>
