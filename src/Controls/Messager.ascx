<%@ Control Language="C#" AutoEventWireup="true" CodeBehind="Messager.ascx.cs" Inherits="EasyTrackerSolution.Controls.Messager" %>
<asp:Panel ID="pnl_Alert" runat="server" CssClass="alert">
    <asp:Label ID="lb_AlertMessager" runat="server" />
    <% if (RedirectButtonVisible) { %><a class="redirect" href="<%: RedirectUrl %>">返回</a><% } %>
</asp:Panel>
