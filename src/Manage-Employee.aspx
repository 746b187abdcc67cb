<%@ Page Title="员工管理" Language="C#" MasterPageFile="~/SiteMaster.master" AutoEventWireup="true" CodeBehind="Manage_Employee.aspx.cs" Inherits="EasyTrackerSolution.Manage_Employee" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <asp:ScriptManager ID="scriptManager" runat="server">
        <Services><asp:ServiceReference Path="~/Manage.asmx" /></Services>
    </asp:ScriptManager>
    <h2>员工管理</h2>
    <asp:MultiView ID="mv_SearchEmployee" runat="server" ActiveViewIndex="0">
        <asp:View ID="view_Search" runat="server">
            <asp:TextBox ID="tb_SearchEmployeeName" runat="server" />
            <asp:RequiredFieldValidator ID="rfv_SearchEmployeeName" runat="server" ControlToValidate="tb_SearchEmployeeName" ValidationGroup="search" Text="请输入员工名称" />
            <asp:Button ID="btn_SearchEmployee" runat="server" Text="搜索" ValidationGroup="search" OnClick="btn_SearchEmployeeClick" />
        </asp:View>
        <asp:View ID="view_SearchResult" runat="server">
            <asp:Button ID="btn_SearchEmployeeReset" runat="server" Text="显示全部" OnClick="btn_EmployeeResetClick" />
        </asp:View>
    </asp:MultiView>
    <asp:Button ID="btn_ExportEmployees" runat="server" Text="导出" OnClick="btn_ExportEmployees_Click" />
    每页
    <asp:DropDownList ID="ddl_ItemsPerPage" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddl_ItemsPerPage_SelectedIndexChanged">
        <asp:ListItem>10</asp:ListItem>
        <asp:ListItem>20</asp:ListItem>
        <asp:ListItem>50</asp:ListItem>
    </asp:DropDownList>
    <asp:GridView ID="gv_Employee" runat="server" DataSourceID="ds_Employee" DataKeyNames="UserId" AutoGenerateColumns="false" AllowPaging="true"
        OnPreRender="gv_Employee_PreRender" OnRowCommand="gv_Employee_RowCommand" OnRowCreated="gv_Employee_RowCreated"
        OnRowDataBound="gv_Employee_RowDataBound" OnRowUpdating="gv_Employee_RowUpdating" OnRowEditing="gv_Employee_RowEditing">
        <Columns>
            <asp:TemplateField HeaderText="姓名">
                <ItemTemplate><%# HttpUtility.HtmlEncode(Eval("FullName")) %></ItemTemplate>
                <EditItemTemplate>
                    姓 <asp:TextBox ID="tb_LastName" runat="server" Text='<%# Bind("LastName") %>' />
                    名 <asp:TextBox ID="tb_FirstName" runat="server" Text='<%# Bind("FirstName") %>' />
                </EditItemTemplate>
            </asp:TemplateField>
            <asp:BoundField DataField="UserName" HeaderText="登录名" />
            <asp:BoundField DataField="PhoneNumber" HeaderText="电话" />
            <asp:BoundField DataField="DeviceId" HeaderText="设备号" />
            <asp:TemplateField HeaderText="状态">
                <ItemTemplate><%# (int)Eval("UserStatusId") == 1 ? "在职" : "离职" %></ItemTemplate>
                <EditItemTemplate>
                    <asp:DropDownList ID="ddl_UserStatus" runat="server">
                        <asp:ListItem Value="1" Text="在职" />
                        <asp:ListItem Value="0" Text="离职" />
                    </asp:DropDownList>
                </EditItemTemplate>
            </asp:TemplateField>
            <asp:CommandField ShowEditButton="true" EditText="编辑" UpdateText="更新" CancelText="取消" />
            <asp:HyperLinkField Text="详细" DataNavigateUrlFields="UserId" DataNavigateUrlFormatString="Edit-Employee.aspx?id={0}" />
            <asp:TemplateField>
                <ItemTemplate>
                    <asp:LinkButton ID="btn_HardDeleteUser" runat="server" Text="删除" CommandName="hardDelete" CommandArgument='<%# Eval("UserId") %>' />
                </ItemTemplate>
            </asp:TemplateField>
        </Columns>
    </asp:GridView>
    <asp:ObjectDataSource ID="ds_Employee" runat="server" TypeName="EasyTrackerDomainModel.DataAccessLayer.Service.EmployeeDataSource"
        SelectMethod="Fetch" UpdateMethod="Update">
        <SelectParameters><asp:Parameter Name="userId" DefaultValue="0" Type="Int32" /></SelectParameters>
        <UpdateParameters><asp:Parameter Name="UserStatusId" Type="Int32" /></UpdateParameters>
    </asp:ObjectDataSource>

    <h3>添加员工</h3>
    姓名 <asp:TextBox ID="tb_FullName" runat="server" />
    <asp:RequiredFieldValidator ID="rfv_FullName" runat="server" ControlToValidate="tb_FullName" ValidationGroup="insert" Text="*" />
    电话 <asp:TextBox ID="tb_PhoneNumber" runat="server" />
    <asp:RequiredFieldValidator ID="rfv_PhoneNumber" runat="server" ControlToValidate="tb_PhoneNumber" ValidationGroup="insert" Text="*" />
    登录名 <asp:TextBox ID="tb_UserName" runat="server" />
    <asp:RequiredFieldValidator ID="rfv_UserName" runat="server" ControlToValidate="tb_UserName" ValidationGroup="insert" Text="*" />
    <asp:CustomValidator ID="cv_UserName" runat="server" ControlToValidate="tb_UserName" ValidationGroup="insert" />
    设备号 <asp:TextBox ID="tb_DeviceId" runat="server" />
    <asp:RequiredFieldValidator ID="rfv_DeviceId" runat="server" ControlToValidate="tb_DeviceId" ValidationGroup="insert" Text="*" />
    <input type="button" value="添加" onclick="insertUser()" />
    <script>
        function insertUser() {
            if (!Page_ClientValidate('insert')) return;
            EasyTrackerSolution.manage.Insert($('input[id$=tb_FullName]').val(), $('input[id$=tb_DeviceId]').val(),
                $('input[id$=tb_PhoneNumber]').val(), $('input[id$=tb_UserName]').val(), function (result) {
                    if (result.Status) __doPostBack('InsertUser', '');
                    else $('span[id$=cv_UserName]').text(result.Message).css('visibility', 'visible');
                });
        }
    </script>

    <h3>从 Excel 导入</h3>
    <asp:FileUpload ID="fu_UploadEmployee" runat="server" />
    <asp:RequiredFieldValidator ID="rfvFileUploader" runat="server" ControlToValidate="fu_UploadEmployee" ValidationGroup="upload" Text="请选择文件" />
    <asp:RegularExpressionValidator ID="revFileUploader" runat="server" ControlToValidate="fu_UploadEmployee" ValidationGroup="upload" ValidationExpression=".+\.(xlsx|XLSX)$" Text="只能导入 .xlsx 文件" />
    <asp:Button ID="btn_UploadEmployeeFromExcel" runat="server" Text="导入" ValidationGroup="upload" OnClick="btn_UploadEmployeeFromExcel_Click" />
    <asp:LinkButton ID="lnk_DownloadSample" runat="server" Text="下载示例" OnClientClick="location.href='Download_Sample.aspx?type=employee'; return false;" />
</asp:Content>
