<%@ Page Title="店铺管理" Language="C#" MasterPageFile="~/SiteMaster.master" AutoEventWireup="true" CodeBehind="Manage_Store.aspx.cs" Inherits="EasyTrackerSolution.Manage_Store" %>
<%@ Register Src="~/Controls/Messager.ascx" TagPrefix="et" TagName="Messager" %>
<asp:Content ContentPlaceHolderID="HeadContent" runat="server">
    <link rel="stylesheet" href="/Scripts/lib/leaflet.css" />
    <script src="/Scripts/lib/leaflet.js"></script>
    <script src="/Scripts/store-map.js"></script>
</asp:Content>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <asp:ScriptManager ID="scriptManager" runat="server">
        <Services><asp:ServiceReference Path="~/Manage.asmx" /></Services>
    </asp:ScriptManager>
    <et:Messager ID="messager" runat="server" />
    <asp:MultiView ID="mv_SearchStore" runat="server" ActiveViewIndex="0">
        <asp:View ID="view_SearchStore" runat="server">
            <asp:TextBox ID="tb_SearchStore" runat="server" />
            <asp:RequiredFieldValidator ID="rfv_SearchStore" runat="server" ControlToValidate="tb_SearchStore" ValidationGroup="search" Text="*" />
            <asp:Button ID="btn_SearchStore" runat="server" Text="搜索" ValidationGroup="search" OnClick="btn_SearchStoreClick" />
        </asp:View>
        <asp:View ID="view_SearchStoreResult" runat="server">
            <asp:Button ID="btn_SearchStoreReset" runat="server" Text="显示全部店铺" CausesValidation="false" OnClick="btn_SearchStoreResetClick" />
        </asp:View>
    </asp:MultiView>
    <asp:Button ID="btn_ExportStores" runat="server" Text="导出" CausesValidation="false" OnClick="btn_ExportStores_Click" />
    每页
    <asp:DropDownList ID="ddl_ChangePageCount" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddl_ChangePageCount_SelectedIndexChanged">
        <asp:ListItem>10</asp:ListItem>
        <asp:ListItem>20</asp:ListItem>
        <asp:ListItem>50</asp:ListItem>
    </asp:DropDownList>
    <asp:GridView ID="gv_Store" runat="server" DataSourceID="ds_Store" DataKeyNames="StoreId" AutoGenerateColumns="false" AllowPaging="true" ClientIDMode="AutoID"
        OnPreRender="gv_Store_PreRender" OnRowCommand="gv_Store_RowCommand" OnRowCancelingEdit="gv_Store_RowCancelingEdit" OnPageIndexChanged="gv_Store_PageIndexChanged"
        OnRowEditing="gv_Store_RowEditing" OnRowUpdating="gv_Store_RowUpdating" OnRowCreated="gv_Store_RowCreated" OnRowDeleted="gv_Store_RowDeleted">
        <Columns>
            <asp:HyperLinkField HeaderText="店铺" DataTextField="StoreName" DataNavigateUrlFields="StoreId" DataNavigateUrlFormatString="Edit-Store.aspx?id={0}" />
            <asp:BoundField HeaderText="门店组号" DataField="Alias" ReadOnly="true" />
            <asp:BoundField HeaderText="地址" DataField="TheAddress" ReadOnly="true" />
            <asp:TemplateField HeaderText="重要性">
                <ItemTemplate><%# HttpUtility.HtmlEncode(Eval("ImportanceLevelDescription")) %></ItemTemplate>
                <EditItemTemplate>
                    <asp:DropDownList ID="ddl_ImportanceLevel" runat="server" SelectedValue='<%# Eval("ImportanceLevel", "{0:D}") %>'>
                        <asp:ListItem Value="0" Text="普通" />
                        <asp:ListItem Value="1" Text="每天" />
                    </asp:DropDownList>
                </EditItemTemplate>
            </asp:TemplateField>
            <asp:TemplateField HeaderText="门店系统">
                <ItemTemplate><%# HttpUtility.HtmlEncode(Eval("ChainStoreName")) %></ItemTemplate>
                <EditItemTemplate>
                    <asp:DropDownList ID="ddl_ChainStoreName" runat="server" DataSourceID="ds_ChainStores" DataTextField="ChainStoreName" DataValueField="ChainStoreId"
                        AppendDataBoundItems="true" SelectedValue='<%# Eval("ChainStoreId") %>'>
                        <asp:ListItem Value="0" Text="" />
                    </asp:DropDownList>
                </EditItemTemplate>
            </asp:TemplateField>
            <asp:TemplateField HeaderText="业务经理">
                <ItemTemplate><%# HttpUtility.HtmlEncode(Eval("ManagerName")) %></ItemTemplate>
                <EditItemTemplate>
                    <asp:DropDownList ID="ddl_ManagerName" runat="server" DataSourceID="ds_Employee" DataTextField="FullName" DataValueField="UserId"
                        AppendDataBoundItems="true" SelectedValue='<%# Eval("ManagerId") %>'>
                        <asp:ListItem Value="0" Text="" />
                    </asp:DropDownList>
                </EditItemTemplate>
            </asp:TemplateField>
            <asp:TemplateField HeaderText="纬度">
                <ItemTemplate><asp:TextBox ID="tb_Latitude" runat="server" ReadOnly="true" Text='<%# Eval("Latitude") %>' /></ItemTemplate>
                <EditItemTemplate><asp:TextBox ID="tb_Latitude" runat="server" Text='<%# Bind("Latitude") %>' /></EditItemTemplate>
            </asp:TemplateField>
            <asp:TemplateField HeaderText="经度">
                <ItemTemplate><asp:TextBox ID="tb_Longitude" runat="server" ReadOnly="true" Text='<%# Eval("Longitude") %>' /></ItemTemplate>
                <EditItemTemplate><asp:TextBox ID="tb_Longitude" runat="server" Text='<%# Bind("Longitude") %>' /></EditItemTemplate>
            </asp:TemplateField>
            <asp:CommandField ShowEditButton="true" ShowDeleteButton="true" EditText="编辑" DeleteText="删除" UpdateText="保存" CancelText="取消" CausesValidation="false" />
            <asp:TemplateField>
                <ItemTemplate>
                    <asp:LinkButton ID="btn_HardDeleteStore" runat="server" CommandName="hardDelete" CommandArgument='<%# Eval("StoreId") %>' Text="彻底删除" CausesValidation="false" />
                </ItemTemplate>
            </asp:TemplateField>
        </Columns>
    </asp:GridView>

    <h3>添加店铺</h3>
    店铺名称 <asp:TextBox ID="tb_StoreName" runat="server" /><asp:RequiredFieldValidator ID="rfv_StoreName" runat="server" ControlToValidate="tb_StoreName" ValidationGroup="insert" Text="*" /><br />
    门店组号 <asp:TextBox ID="tb_Alias" runat="server" /><br />
    省 <asp:TextBox ID="tb_Provience" runat="server" /><asp:RequiredFieldValidator ID="rfv_Provience" runat="server" ControlToValidate="tb_Provience" ValidationGroup="insert" Text="*" /><br />
    市 <asp:TextBox ID="tb_City" runat="server" /><asp:RequiredFieldValidator ID="rfv_City" runat="server" ControlToValidate="tb_City" ValidationGroup="insert" Text="*" /><br />
    区 <asp:TextBox ID="tb_District" runat="server" list="districts" /><asp:RequiredFieldValidator ID="rfv_District" runat="server" ControlToValidate="tb_District" ValidationGroup="insert" Text="*" /><br />
    <datalist id="districts"></datalist>
    街道 <asp:TextBox ID="tb_Street1" runat="server" /><asp:RequiredFieldValidator ID="rfv_Street1" runat="server" ControlToValidate="tb_Street1" ValidationGroup="insert" Text="*" /><br />
    门牌 <asp:TextBox ID="tb_Street2" runat="server" /><br />
    电话 <asp:TextBox ID="tb_StorePhoneNumber" runat="server" /><br />
    重要性
    <asp:DropDownList ID="ddl_ImportanceLevel" runat="server">
        <asp:ListItem Value="0" Text="普通" />
        <asp:ListItem Value="1" Text="每天" />
    </asp:DropDownList><br />
    门店系统 <asp:DropDownList ID="ddl_ChainStoreId" runat="server" DataSourceID="ds_ChainStores" DataTextField="ChainStoreName" DataValueField="ChainStoreId" /><br />
    业务经理 <asp:DropDownList ID="ddl_ManagerId" runat="server" DataSourceID="ds_Employee" DataTextField="FullName" DataValueField="UserId" AppendDataBoundItems="true">
        <asp:ListItem Value="0" Text="" />
    </asp:DropDownList><br />
    纬度 <asp:TextBox ID="tb_Latitude" runat="server" /><asp:RequiredFieldValidator ID="rfv_Latitude" runat="server" ControlToValidate="tb_Latitude" ValidationGroup="insert" Text="*" /><br />
    经度 <asp:TextBox ID="tb_Longitude" runat="server" /><asp:RequiredFieldValidator ID="rfv_Longitude" runat="server" ControlToValidate="tb_Longitude" ValidationGroup="insert" Text="*" /><br />
    <input type="button" value="添加" onclick="insertStore()" /> <span id="insertStoreMessage"></span>

    <h3>导入店铺</h3>
    <asp:FileUpload ID="fu_UploadStore" runat="server" />
    <asp:RequiredFieldValidator ID="rfvFileUploader" runat="server" ControlToValidate="fu_UploadStore" ValidationGroup="upload" Text="*" />
    <asp:RegularExpressionValidator ID="revFileUploader" runat="server" ControlToValidate="fu_UploadStore" ValidationGroup="upload" ValidationExpression=".*\.xlsx$" Text="只能导入 .xlsx 文件" />
    <asp:Button ID="btn_UploadStoreFromExcel" runat="server" Text="导入" ValidationGroup="upload" OnClick="btn_UploadStoreFromExcel_Click" />
    <asp:LinkButton ID="lnk_DownloadSample" runat="server" Text="下载样本" OnClientClick="location.href='Download_Sample.aspx?type=store'; return false;" />

    <asp:ObjectDataSource ID="ds_Store" runat="server" TypeName="EasyTrackerDomainModel.DataAccessLayer.Service.StoreDataSource"
        SelectMethod="Fetch" DeleteMethod="Delete" UpdateMethod="Update" OnDeleted="ds_Store_Deleted">
        <SelectParameters><asp:Parameter Name="StoreId" Type="Int32" DefaultValue="0" /></SelectParameters>
        <DeleteParameters><asp:Parameter Name="affectedRows" Type="Int32" Direction="Output" /></DeleteParameters>
    </asp:ObjectDataSource>
    <asp:SqlDataSource ID="ds_ChainStores" runat="server" ConnectionString="<%$ ConnectionStrings:EasyTracker %>" ProviderName="<%$ ConnectionStrings:EasyTracker.ProviderName %>"
        SelectCommand="SELECT ChainStoreId, ChainStoreName FROM ChainStores" />
    <asp:ObjectDataSource ID="ds_Employee" runat="server" TypeName="EasyTrackerDomainModel.UserRepository" SelectMethod="FetchAll" />

    <script>
        function insertStore() {
            if (!Page_ClientValidate('insert')) return;
            function v(id) { return $('#' + id).val(); }
            EasyTrackerSolution.manage.InsertStore(v('<%= tb_StoreName.ClientID %>'), v('<%= tb_Alias.ClientID %>'), v('<%= tb_Street1.ClientID %>'),
                v('<%= tb_Street2.ClientID %>'), v('<%= tb_District.ClientID %>'), v('<%= tb_City.ClientID %>'), v('<%= tb_Provience.ClientID %>'),
                parseFloat(v('<%= tb_Latitude.ClientID %>')), parseFloat(v('<%= tb_Longitude.ClientID %>')), v('<%= tb_StorePhoneNumber.ClientID %>'),
                parseInt(v('<%= ddl_ImportanceLevel.ClientID %>')), parseInt(v('<%= ddl_ChainStoreId.ClientID %>')), parseInt(v('<%= ddl_ManagerId.ClientID %>')),
                function (response) {
                    if (response.Status) __doPostBack('InsertStore', '');
                    else $('#insertStoreMessage').text(response.Message);
                },
                function (error) { $('#insertStoreMessage').text(error.get_message()); });
        }
        $('#<%= tb_District.ClientID %>').on('input', function () {
            EasyTrackerSolution.manage.GetDistricts(this.value, 10, function (json) {
                $('#districts').html($.map(JSON.parse(json), function (d) { return $('<option>').val(d.Value)[0].outerHTML; }).join(''));
            });
        });
    </script>
</asp:Content>
