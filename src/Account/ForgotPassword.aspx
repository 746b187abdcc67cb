<%@ Page Title="忘记密码" Language="C#" MasterPageFile="~/Account/Account.Master" AutoEventWireup="true" CodeBehind="ForgotPassword.aspx.cs" Inherits="EasyTrackerSolution.Account.ForgotPassword" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>忘记密码</h2>
    <asp:MultiView ID="mv_forgotPassword" runat="server" ActiveViewIndex="0">
        <asp:View ID="view_resetPassword" runat="server">
            <p class="failure"><asp:Literal ID="FailureText" runat="server" /></p>
            <asp:Label ID="lb_Email" runat="server" AssociatedControlID="tb_Email" Text="用户名（电子邮箱）：" />
            <asp:TextBox ID="tb_Email" runat="server" />
            <asp:Button ID="btn_SendPassword" runat="server" Text="发送新密码" OnClick="btn_SendPassword_Click" />
        </asp:View>
        <asp:View ID="view_resetPasswordSuccess" runat="server">
            <p>新密码已发送到您的电子邮箱。</p>
            <asp:Button ID="btn_ResendEmail" runat="server" Text="重新发送" OnClick="btn_SendPassword_Click" />
            <asp:LinkButton ID="btn_BackToLogin" runat="server" Text="返回登录" PostBackUrl="~/Account/Login.aspx" />
        </asp:View>
    </asp:MultiView>
</asp:Content>
