<%@ Page Title="登录" Language="C#" MasterPageFile="~/Account/Account.Master" AutoEventWireup="true" CodeBehind="Login.aspx.cs" Inherits="EasyTrackerSolution.Account.Login" %>
<%@ Register Src="~/Controls/Messager.ascx" TagPrefix="et" TagName="Messager" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>登录</h2>
    <et:Messager ID="Messager" runat="server" />
    <asp:Login ID="LoginUser" runat="server" OnLoggedIn="LoginUser_LoggedIn" DestinationPageUrl="~/Default.aspx"
        UserNameLabelText="用户名（电子邮箱）：" PasswordLabelText="密码：" RememberMeText="记住我" LoginButtonText="登录" TitleText=""
        FailureText="用户名或密码错误。" />
    <p><a href="Register.aspx">注册</a> | <a href="ForgotPassword.aspx">忘记密码</a></p>
</asp:Content>
