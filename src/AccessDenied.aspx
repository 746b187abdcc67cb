<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="AccessDenied.aspx.cs" Inherits="EasyTrackerSolution.AccessDenied" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>无权访问</title></head>
<body>
    <form id="form1" runat="server">
        <h2>无权访问</h2>
        <p>您的账户没有访问本站的权限，请联系管理员。</p>
        <p><a href="Account/Logout.aspx">退出</a></p>
    </form>
</body>
</html>
