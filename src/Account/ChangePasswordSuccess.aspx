<%@ Page Title="修改密码" Language="C#" MasterPageFile="~/Account/Account.Master" AutoEventWireup="true" CodeBehind="ChangePasswordSuccess.aspx.cs" Inherits="EasyTrackerSolution.Account.ChangePasswordSuccess" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>修改密码</h2>
    <p>密码已修改。<a href="../Default.aspx">返回首页</a></p>
</asp:Content>
