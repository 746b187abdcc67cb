<%@ Page Title="编辑任务" Language="C#" MasterPageFile="~/SiteMaster.master" AutoEventWireup="true" CodeBehind="Edit-Task.aspx.cs" Inherits="EasyTrackerSolution.Edit_Task" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h3>全部门店</h3>
    <asp:GridView ID="gv_AllStores" runat="server" AutoGenerateColumns="false" DataSourceID="ds_AllStores" DataKeyNames="StoreId">
        <Columns>
            <asp:BoundField DataField="StoreId" HeaderText="编号" />
            <asp:BoundField DataField="ChainStoreName" HeaderText="门店系统" />
            <asp:BoundField DataField="StoreName" HeaderText="门店" />
            <asp:TemplateField><ItemTemplate><asp:CheckBox ID="cbk_AddToTask" runat="server" /></ItemTemplate></asp:TemplateField>
        </Columns>
    </asp:GridView>
    <asp:Button ID="btn_AddToTask" runat="server" Text="加入任务" OnClick="btn_AddToTask_Click" />
    <h3>已有任务</h3>
    <asp:GridView ID="gv_Tasks" runat="server" AutoGenerateColumns="false" DataSourceID="ds_Store" DataKeyNames="TaskId">
        <Columns>
            <asp:BoundField DataField="StoreId" HeaderText="编号" />
            <asp:BoundField DataField="ChainStoreName" HeaderText="门店系统" />
            <asp:BoundField DataField="StoreName" HeaderText="门店" />
            <asp:TemplateField><ItemTemplate><asp:CheckBox ID="cbk_RemoveFromTask" runat="server" /></ItemTemplate></asp:TemplateField>
        </Columns>
    </asp:GridView>
    <asp:Button ID="btn_RemoveFromTask" runat="server" Text="移出任务" OnClick="btn_RemoveFromTask_Click" />
    <asp:ObjectDataSource ID="ds_AllStores" runat="server" TypeName="EasyTrackerDomainModel.DataAccessLayer.Service.TaskAssignmentDataSource" SelectMethod="FetchAllStores" />
    <asp:ObjectDataSource ID="ds_Store" runat="server" TypeName="EasyTrackerDomainModel.DataAccessLayer.Service.TaskAssignmentDataSource" SelectMethod="FetchByUserId">
        <SelectParameters><asp:QueryStringParameter Name="userId" QueryStringField="userId" Type="Int32" DefaultValue="0" /></SelectParameters>
    </asp:ObjectDataSource>
</asp:Content>
