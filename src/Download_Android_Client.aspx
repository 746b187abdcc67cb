<%@ Page Title="下载客户端" Language="C#" MasterPageFile="~/SiteMaster.master" AutoEventWireup="true" CodeBehind="Download_Android_Client.aspx.cs" Inherits="EasyTrackerSolution.Download_Android_Client" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <asp:ScriptManager ID="scriptManager" runat="server" />
    <h2>下载安卓客户端</h2>
    <asp:Button ID="downloadAndroidClient" runat="server" Text="下载" OnClick="downloadAndroidClient_Click" />
</asp:Content>
