<%@ Page Language="C#" ValidateRequest="false" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>錯誤</title></head>
<body>
    <div><%= HttpUtility.HtmlEncode(Request.Unvalidated.QueryString["msg"] ?? "").Replace("&lt;br/&gt;", "<br/>") %></div>
    <a href="../../Login.aspx">重新登入</a>
</body>
</html>
