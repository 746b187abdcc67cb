<%@ Page Title="修改密码" Language="C#" MasterPageFile="~/Account/Account.Master" AutoEventWireup="true" CodeBehind="ChangePassword.aspx.cs" Inherits="EasyTrackerSolution.Account.ChangePassword" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>修改密码</h2>
    <asp:ChangePassword ID="ChangeUserPassword" runat="server" OnChangingPassword="ChangePassword_ChangingPassword" OnChangedPassword="ChangePassword_ChangedPassword"
        SuccessPageUrl="~/Account/ChangePasswordSuccess.aspx" CancelDestinationPageUrl="~/Default.aspx" ChangePasswordTitleText=""
        PasswordLabelText="当前密码：" NewPasswordLabelText="新密码：" ConfirmNewPasswordLabelText="确认新密码："
        ChangePasswordButtonText="修改密码" CancelButtonText="取消" ConfirmPasswordCompareErrorMessage="两次输入的新密码不一致。" />
</asp:Content>
