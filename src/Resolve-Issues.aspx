<%@ Page Title="问题处理" Language="C#" MasterPageFile="~/SiteMaster.master" AutoEventWireup="true" CodeBehind="Resolve-Issues.aspx.cs" Inherits="EasyTrackerSolution.Resolve_Issues" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <asp:ScriptManager ID="scriptManager" runat="server" />
    每页 <asp:DropDownList ID="ddl_ItemsPerPage" runat="server"><asp:ListItem>20</asp:ListItem></asp:DropDownList>
    <asp:GridView ID="gv_Issue" runat="server" AutoGenerateColumns="false" DataKeyNames="IssueId"
        OnDataBinding="gv_Issue_DataBinding" OnRowCommand="gv_Issue_RowCommand" OnRowDeleting="gv_Issue_RowDeleting">
        <Columns>
            <asp:BoundField DataField="StoreName" HeaderText="门店" />
            <asp:BoundField DataField="UserFullName" HeaderText="员工" />
            <asp:BoundField DataField="CreatedAt" HeaderText="时间" />
            <asp:BoundField DataField="IssueDescription" HeaderText="问题" />
            <asp:CommandField ShowDeleteButton="true" DeleteText="已解决" />
        </Columns>
    </asp:GridView>
</asp:Content>
