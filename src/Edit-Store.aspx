<%@ Page Title="编辑店铺" Language="C#" MasterPageFile="~/SiteMaster.master" AutoEventWireup="true" CodeBehind="Edit-Store.aspx.cs" Inherits="EasyTrackerSolution.Edit_Store" %>
<%@ Register Src="~/Controls/Messager.ascx" TagPrefix="et" TagName="Messager" %>
<asp:Content ContentPlaceHolderID="HeadContent" runat="server">
    <link rel="stylesheet" href="/Scripts/lib/leaflet.css" />
    <script src="/Scripts/lib/leaflet.js"></script>
    <script src="/Scripts/store-map.js"></script>
</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <asp:ScriptManager ID="scriptManager" runat="server" />
    <et:Messager ID="messager" runat="server" />
    <asp:DetailsView ID="dv_EditStore" runat="server" DataSourceID="ds_Store" DataKeyNames="StoreId" DefaultMode="Edit" AutoGenerateRows="false"
        OnDataBound="dv_EditStore_DataBound" OnItemCommand="dv_EditStore_ItemCommand" OnItemUpdated="dv_EditStore_ItemUpdated" OnItemUpdating="dv_EditStore_ItemUpdating">
        <Fields>
            <asp:BoundField HeaderText="店铺" DataField="StoreName" ReadOnly="true" />
            <asp:BoundField HeaderText="地址" DataField="TheAddress" ReadOnly="true" />
            <asp:TemplateField HeaderText="重要性">
                <EditItemTemplate>
                    <asp:DropDownList ID="ddl_ImportanceLevel" runat="server">
                        <asp:ListItem Value="0" Text="普通" />
                        <asp:ListItem Value="1" Text="每天" />
                    </asp:DropDownList>
                </EditItemTemplate>
            </asp:TemplateField>
            <asp:TemplateField HeaderText="门店系统">
                <EditItemTemplate>
                    <asp:DropDownList ID="ddl_ChainStoreName" runat="server" DataSourceID="ds_ChainStores" DataTextField="ChainStoreName" DataValueField="ChainStoreId" />
                </EditItemTemplate>
            </asp:TemplateField>
            <asp:TemplateField HeaderText="业务经理">
                <EditItemTemplate>
                    <asp:DropDownList ID="ddl_ManagerName" runat="server" DataSourceID="ds_Employee" DataTextField="FullName" DataValueField="UserId" AppendDataBoundItems="true">
                        <asp:ListItem Value="0" Text="" />
                    </asp:DropDownList>
                </EditItemTemplate>
            </asp:TemplateField>
            <asp:TemplateField HeaderText="纬度">
                <EditItemTemplate><asp:TextBox ID="tb_Latitude" runat="server" Text='<%# Bind("Latitude") %>' /></EditItemTemplate>
            </asp:TemplateField>
            <asp:TemplateField HeaderText="经度">
                <EditItemTemplate><asp:TextBox ID="tb_Longitude" runat="server" Text='<%# Bind("Longitude") %>' /></EditItemTemplate>
            </asp:TemplateField>
            <asp:CommandField ShowEditButton="true" UpdateText="保存" CancelText="取消" />
        </Fields>
    </asp:DetailsView>
    <asp:ObjectDataSource ID="ds_Store" runat="server" TypeName="EasyTrackerDomainModel.DataAccessLayer.Service.StoreDataSource" SelectMethod="Fetch" UpdateMethod="Update">
        <SelectParameters><asp:QueryStringParameter Name="StoreId" QueryStringField="id" Type="Int32" /></SelectParameters>
    </asp:ObjectDataSource>
    <asp:SqlDataSource ID="ds_ChainStores" runat="server" ConnectionString="<%$ ConnectionStrings:EasyTracker %>" ProviderName="<%$ ConnectionStrings:EasyTracker.ProviderName %>"
        SelectCommand="SELECT ChainStoreId, ChainStoreName FROM ChainStores" />
    <asp:ObjectDataSource ID="ds_Employee" runat="server" TypeName="EasyTrackerDomainModel.UserRepository" SelectMethod="FetchAll" />
</asp:Content>
