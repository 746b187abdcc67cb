<%@ Page Title="首页" Language="C#" MasterPageFile="~/SiteMaster.master" AutoEventWireup="true" CodeBehind="Home.aspx.cs" Inherits="EasyTrackerSolution.Home" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>最新动态</h2>
    <ul class="latest">
        <asp:Repeater ID="rpt_Latest" runat="server" OnItemDataBound="rpt_Latest_ItemDataBound">
            <ItemTemplate>
                <li>
                    <asp:Literal ID="lt_icon" runat="server" Text="<i class='icon-map-marker'></i>" />
                    <%# HttpUtility.HtmlEncode(Eval("UserFullName")) %><asp:Literal ID="lt_description1" runat="server" Text=" 在 " /><%# HttpUtility.HtmlEncode(Eval("StoreName")) %><asp:Literal ID="lt_description2" runat="server" Text=" 踩点 " />
                    <asp:LinkButton ID="photo" runat="server" Visible="false" Text="查看照片"
                        OnClientClick='<%# "window.open(\"Public/Images/" + HttpUtility.UrlPathEncode((string)Eval("FileName")) + "\"); return false;" %>' />
                    <span class="time"><%# Eval("CreatedAt") %></span>
                </li>
            </ItemTemplate>
        </asp:Repeater>
    </ul>
    <asp:Button ID="btn_download" runat="server" Text="下载安卓客户端" OnClick="btn_download_Click" />
</asp:Content>
