<%@ Page Title="单独踩点" Language="C#" MasterPageFile="~/SiteMaster.master" AutoEventWireup="true" CodeBehind="SingleCheckIns.aspx.cs" Inherits="EasyTrackerSolution.Manage_Single_CheckIns" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <asp:ScriptManager ID="scriptManager" runat="server" />
    每页 <asp:DropDownList ID="ddl_ItemsPerPage" runat="server"><asp:ListItem>20</asp:ListItem></asp:DropDownList>
    <asp:GridView ID="gv_SingleCheckIn" runat="server" AutoGenerateColumns="false"
        OnDataBinding="gv_SingleCheckIn_DataBinding" OnRowCommand="gv_SingleCheckIn_RowCommand">
        <Columns>
            <asp:BoundField DataField="StoreName" HeaderText="门店" />
            <asp:BoundField DataField="FullName" HeaderText="员工" />
            <asp:BoundField DataField="CreatedAt" HeaderText="时间" />
            <asp:TemplateField>
                <ItemTemplate><asp:LinkButton runat="server" Text="加入任务" CommandName="addToTask" CommandArgument='<%# Eval("CheckInId") %>' /></ItemTemplate>
            </asp:TemplateField>
        </Columns>
    </asp:GridView>
</asp:Content>
