<%@ Page Title="注册" Language="C#" MasterPageFile="~/Account/Account.Master" AutoEventWireup="true" CodeBehind="Register.aspx.cs" Inherits="EasyTrackerSolution.Account.Register" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>注册</h2>
    <asp:CreateUserWizard ID="RegisterUser" runat="server" OnCreatedUser="RegisterUser_CreatedUser"
        UserNameLabelText="用户名（电子邮箱）：" PasswordLabelText="密码：" ConfirmPasswordLabelText="确认密码：" EmailLabelText="电子邮箱："
        CreateUserButtonText="注册" DuplicateUserNameErrorMessage="该用户名已被使用。" InvalidPasswordErrorMessage="密码至少 6 位。"
        ConfirmPasswordCompareErrorMessage="两次输入的密码不一致。">
        <WizardSteps>
            <asp:CreateUserWizardStep ID="RegisterUserWizardStep" runat="server" Title="" />
            <asp:CompleteWizardStep runat="server" />
        </WizardSteps>
    </asp:CreateUserWizard>
    <p><a href="Login.aspx">登录</a></p>
</asp:Content>
