<%@ Page Title="编辑员工" Language="C#" MasterPageFile="~/SiteMaster.master" AutoEventWireup="true" CodeBehind="Edit-Employee.aspx.cs" Inherits="EasyTrackerSolution.Edit_Employee" %>
<%@ Register Src="~/Controls/Messager.ascx" TagPrefix="et" TagName="Messager" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <et:Messager ID="messager" runat="server" />
    <asp:DetailsView ID="dv_EditEmployee" runat="server" DataSourceID="ds_Employee" DefaultMode="Edit" AutoGenerateRows="false"
        OnItemCommand="dv_EditEmployee_ItemCommand" OnItemUpdating="dv_EditEmployee_ItemUpdating" OnItemUpdated="dv_EditEmployee_ItemUpdated">
        <Fields>
            <asp:TemplateField HeaderText="姓名">
                <EditItemTemplate><asp:TextBox ID="tb_FullName" runat="server" Text='<%# Eval("FullName") %>' /><asp:RequiredFieldValidator ID="rfv_FullName" runat="server" ControlToValidate="tb_FullName" Text="*" /></EditItemTemplate>
            </asp:TemplateField>
            <asp:BoundField DataField="UserName" HeaderText="登录名" />
            <asp:BoundField DataField="PhoneNumber" HeaderText="电话" />
            <asp:BoundField DataField="DeviceId" HeaderText="设备号" />
            <asp:TemplateField HeaderText="状态">
                <EditItemTemplate>
                    <asp:DropDownList ID="ddl_UserStatus" runat="server" SelectedValue='<%# Bind("UserStatusId") %>'>
                        <asp:ListItem Value="1" Text="在职" />
                        <asp:ListItem Value="0" Text="离职" />
                    </asp:DropDownList>
                </EditItemTemplate>
            </asp:TemplateField>
            <asp:CommandField ShowEditButton="true" UpdateText="更新" CancelText="取消" />
        </Fields>
    </asp:DetailsView>
    <asp:ObjectDataSource ID="ds_Employee" runat="server" TypeName="EasyTrackerDomainModel.DataAccessLayer.Service.EmployeeDataSource"
        SelectMethod="Fetch" UpdateMethod="Update">
        <SelectParameters><asp:QueryStringParameter Name="userId" QueryStringField="id" Type="Int32" /></SelectParameters>
        <UpdateParameters><asp:QueryStringParameter Name="userId" QueryStringField="id" Type="Int32" /></UpdateParameters>
    </asp:ObjectDataSource>
</asp:Content>
