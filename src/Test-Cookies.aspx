<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Test_Cookies.aspx.cs" Inherits="EasyTrackerSolution.Test_Cookies" %>
<!DOCTYPE html>
<html>
<head><title>Cookie</title></head>
<body><form id="form1" runat="server"></form></body>
</html>
