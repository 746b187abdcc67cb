<%@ Page Title="任务管理" Language="C#" MasterPageFile="~/SiteMaster.master" AutoEventWireup="true" CodeBehind="Manage_Task.aspx.cs" Inherits="EasyTrackerSolution.Manage_Task" %>
<%@ Register Src="~/Controls/Messager.ascx" TagPrefix="et" TagName="Messager" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <asp:ScriptManager ID="scriptManager" runat="server">
        <Services><asp:ServiceReference Path="~/Manage.asmx" /></Services>
    </asp:ScriptManager>
    <script src="/Scripts/task-edit.js"></script>
    <asp:MultiView ID="mv_SearchTask" runat="server" ActiveViewIndex="0">
        <asp:View ID="view_SearchTask" runat="server">
            <asp:TextBox ID="tb_SearchTask" runat="server" />
            <asp:RequiredFieldValidator ID="rfv_SearchTask" runat="server" ControlToValidate="tb_SearchTask" ValidationGroup="search" ErrorMessage="请输入员工或门店名称" />
            <asp:Button ID="btn_SearchTask" runat="server" Text="搜索" ValidationGroup="search" OnClick="btn_SearchTaskClick" />
        </asp:View>
        <asp:View ID="view_SearchTaskResult" runat="server">
            <asp:Button ID="btn_SearchTaskReset" runat="server" Text="显示全部" CausesValidation="false" OnClick="btn_SearchTaskResetClick" />
        </asp:View>
    </asp:MultiView>
    <asp:Button ID="btn_ExportTasks" runat="server" Text="导出任务" CausesValidation="false" OnClick="btn_ExportTasks_Click" />
    <et:Messager ID="messager_Task" runat="server" />
    <asp:UpdatePanel runat="server"><ContentTemplate>
    <asp:GridView ID="gv_UserTaskByUserId" runat="server" AutoGenerateColumns="false" DataKeyNames="user_id"
        OnDataBinding="gv_UserTaskByUserId_DataBinding" OnRowEditing="gv_UserTaskByUserId_RowEditing"
        OnRowCancelingEdit="gv_UserTaskByUserId_RowCancelingEdit" OnRowUpdating="gv_UserTaskByUserId_RowUpdating">
        <Columns>
            <asp:TemplateField HeaderText="员工">
                <ItemTemplate><%# HttpUtility.HtmlEncode(Eval("user_name")) %></ItemTemplate>
            </asp:TemplateField>
            <asp:TemplateField HeaderText="门店">
                <ItemTemplate>
                    <asp:Repeater runat="server" DataSource='<%# Eval("store_id_name") %>'>
                        <ItemTemplate><%# HttpUtility.HtmlEncode(Eval("store_name")) %></ItemTemplate>
                        <SeparatorTemplate>, </SeparatorTemplate>
                    </asp:Repeater>
                </ItemTemplate>
                <EditItemTemplate>
                    <div class="task-edit">
                        <asp:HiddenField ID="hf_storeIdAll" runat="server" Value='<%# Eval("store_id_all_union") %>' />
                        <ul>
                            <asp:Repeater runat="server" DataSource='<%# Eval("store_id_name") %>'>
                                <ItemTemplate><li data-id='<%# Eval("store_id") %>'><%# HttpUtility.HtmlEncode(Eval("store_name")) %> <a href="#">×</a></li></ItemTemplate>
                            </asp:Repeater>
                        </ul>
                        添加门店 <input type="text" class="store" />
                    </div>
                </EditItemTemplate>
            </asp:TemplateField>
            <asp:CommandField ShowEditButton="true" EditText="编辑" UpdateText="更新" CancelText="取消" />
            <asp:HyperLinkField Text="勾选门店" DataNavigateUrlFields="user_id" DataNavigateUrlFormatString="Edit-Task.aspx?userId={0}" />
        </Columns>
    </asp:GridView>
    </ContentTemplate></asp:UpdatePanel>

    <h3>任务列表</h3>
    <asp:GridView ID="gv_UserTask" runat="server" AutoGenerateColumns="false" DataSourceID="ds_UserTask" DataKeyNames="TaskId"
        OnRowCommand="gv_UserTask_RowCommand" OnDataBound="gv_UserTask_DataBound">
        <Columns>
            <asp:BoundField DataField="UserFullName" HeaderText="员工" />
            <asp:BoundField DataField="ChainStoreName" HeaderText="门店系统" />
            <asp:BoundField DataField="StoreName" HeaderText="门店" />
            <asp:CommandField ShowDeleteButton="true" DeleteText="删除" />
        </Columns>
    </asp:GridView>
    <asp:ObjectDataSource ID="ds_UserTask" runat="server" TypeName="EasyTrackerDomainModel.DataAccessLayer.Service.TaskAssignmentDataSource"
        SelectMethod="Find" DeleteMethod="Delete" OnDeleted="ds_UserTask_Deleted">
        <SelectParameters><asp:ControlParameter Name="keyword" ControlID="tb_SearchTask" PropertyName="Text" /></SelectParameters>
    </asp:ObjectDataSource>

    <h3>添加任务</h3>
    <div id="task_insert" class="task-edit">
        员工 <asp:TextBox ID="tb_EmployeeName" runat="server" />
        <asp:HiddenField ID="hf_storeIdAll" runat="server" />
        <ul></ul>
        门店 <asp:TextBox ID="tb_Store" runat="server" CssClass="store" />
        <input type="button" value="添加" onclick="insertUserTask()" />
    </div>

    <h3>从Excel导入任务</h3>
    <asp:FileUpload ID="fu_UploadTask" runat="server" />
    <asp:RequiredFieldValidator ID="rfvFileUploader" runat="server" ControlToValidate="fu_UploadTask" ValidationGroup="upload" ErrorMessage="请选择文件" />
    <asp:RegularExpressionValidator ID="revFileUploader" runat="server" ControlToValidate="fu_UploadTask" ValidationGroup="upload"
        ValidationExpression=".*\.xlsx$" ErrorMessage="只能导入 .xlsx 文件" />
    <asp:Button ID="btn_UploadTaskFromExcel" runat="server" Text="导入" ValidationGroup="upload" OnClick="btn_UploadTaskFromExcel_Click" />
    <asp:LinkButton ID="lnk_DownloadSample" runat="server" Text="下载示例" OnClientClick="location.href='Download_Sample.aspx?type=task'; return false;" />
</asp:Content>
