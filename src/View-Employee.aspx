<%@ Page Title="员工" Language="C#" MasterPageFile="~/SiteMaster.master" AutoEventWireup="true" CodeBehind="ViewEmployee.aspx.cs" Inherits="EasyTrackerSolution.ViewEmployee" %>
<asp:Content ContentPlaceHolderID="HeadContent" runat="server">
    <link rel="stylesheet" href="/Scripts/lib/leaflet.css" />
    <script src="/Scripts/lib/leaflet.js"></script>
    <script src="/Scripts/employee-map.js"></script>
</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <asp:ScriptManager ID="scriptManager" runat="server">
        <Services><asp:ServiceReference Path="~/MapWebService.asmx" /></Services>
    </asp:ScriptManager>
    <asp:DropDownList ID="ddl_Employee" runat="server" DataSourceID="ds_Employee" DataValueField="UserId" DataTextField="FullName" AutoPostBack="true" />
    <input type="date" id="txtDateFrom" /> 至 <input type="date" id="txtDateTo" />
    <input type="button" id="btnSearch" value="查询" onclick="searchEmployee()" />
    <div id="map" style="height: 400px"></div>
    <ul id="checkIns"></ul>
    <asp:UpdatePanel ID="upd_tasks" runat="server">
        <Triggers><asp:AsyncPostBackTrigger ControlID="ddl_Employee" /></Triggers>
        <ContentTemplate>
            <asp:GridView ID="gv_UserTask" runat="server" DataSourceID="ds_UserTask" AutoGenerateColumns="false" EmptyDataText="没有任务">
                <Columns>
                    <asp:BoundField DataField="StoreName" HeaderText="店铺" />
                    <asp:BoundField DataField="ChainStoreName" HeaderText="所属连锁" />
                </Columns>
            </asp:GridView>
            <asp:Repeater ID="rpt_Photo" runat="server" DataSourceID="ds_Photo">
                <ItemTemplate><a href='<%# "Public/Images/" + HttpUtility.UrlPathEncode((string)Eval("FileName")) %>' target="_blank"><%# HttpUtility.HtmlEncode(Eval("FileName")) %></a> </ItemTemplate>
            </asp:Repeater>
        </ContentTemplate>
    </asp:UpdatePanel>
    <asp:ObjectDataSource ID="ds_Employee" runat="server" TypeName="EasyTrackerDomainModel.UserRepository" SelectMethod="FetchAll" />
    <asp:ObjectDataSource ID="ds_UserTask" runat="server" TypeName="EasyTrackerDomainModel.TaskRepository" SelectMethod="FetchByUserId">
        <SelectParameters><asp:ControlParameter Name="userId" ControlID="ddl_Employee" PropertyName="SelectedValue" Type="Int32" /></SelectParameters>
    </asp:ObjectDataSource>
    <asp:ObjectDataSource ID="ds_Photo" runat="server" TypeName="EasyTrackerDomainModel.PhotoRepository" SelectMethod="FetchByUserId">
        <SelectParameters><asp:ControlParameter Name="userId" ControlID="ddl_Employee" PropertyName="SelectedValue" Type="Int32" /></SelectParameters>
    </asp:ObjectDataSource>
</asp:Content>
