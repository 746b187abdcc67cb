<%@ Page Title="店铺" Language="C#" MasterPageFile="~/SiteMaster.master" AutoEventWireup="true" CodeBehind="View_Store.aspx.cs" Inherits="EasyTrackerSolution.ViewStore" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <asp:DropDownList ID="ddl_stores" runat="server" DataSourceID="ds_Store" DataTextField="StoreName" DataValueField="StoreId" AutoPostBack="true"
        OnSelectedIndexChanged="ddl_stores_SelectedIndexChanged" />
    从 <input type="date" onchange="$('#<%= hf_txtDateFrom.ClientID %>').val(this.value)" />
    到 <input type="date" onchange="$('#<%= hf_txtDateTo.ClientID %>').val(this.value)" />
    <asp:HiddenField ID="hf_txtDateFrom" runat="server" />
    <asp:HiddenField ID="hf_txtDateTo" runat="server" />
    <asp:Button ID="btnSearch" runat="server" Text="查询" OnClick="btnSearch_Click" />

    <asp:DetailsView ID="dv_StoreDetails" runat="server" DataSourceID="ds_StoreDetail" AutoGenerateRows="false">
        <Fields>
            <asp:BoundField HeaderText="店铺" DataField="StoreName" />
            <asp:BoundField HeaderText="门店系统" DataField="ChainStoreName" />
            <asp:BoundField HeaderText="地址" DataField="TheAddress" />
            <asp:BoundField HeaderText="电话" DataField="PhoneNumber" />
            <asp:BoundField HeaderText="业务经理" DataField="ManagerName" />
            <asp:BoundField HeaderText="重要性" DataField="ImportanceLevelDescription" />
        </Fields>
    </asp:DetailsView>

    <h3>照片</h3>
    <asp:DataList ID="dl_StorePhotos" runat="server" DataSourceID="ds_StorePhotos" RepeatColumns="4">
        <ItemTemplate>
            <img src='<%# "Public/Images/" + HttpUtility.UrlPathEncode((string)Eval("FileName")) %>' width="160" /><br />
            <%# Eval("CreatedAtDate") %>
            <asp:LinkButton runat="server" Text="删除" OnCommand="lnk_RemovePhoto_Click" CommandName='<%# Eval("PhotoId") %>'
                CommandArgument='<%# "~/Public/Images/" + Eval("FileName") %>' OnClientClick="return confirm('确定要删除这张照片吗?')" />
            <asp:LinkButton runat="server" Text="下载" OnCommand="lnk_DownloadPhoto_Click" CommandName="DownloadPhoto" CommandArgument='<%# "~/Public/Images/" + Eval("FileName") %>' />
        </ItemTemplate>
    </asp:DataList>
    <div id="Navigation" runat="server">
        <a id="PreviousPageNav" runat="server">上一页</a>
        <asp:Label ID="PagerLocation" runat="server" />
        <a id="NextPageNav" runat="server">下一页</a>
    </div>

    <h3>踩点</h3>
    <asp:GridView ID="gv_CheckInHistory" runat="server" AutoGenerateColumns="false" OnDataBinding="gv_CheckInHistory_DataBinding">
        <Columns>
            <asp:BoundField HeaderText="员工" DataField="TeamMemberName" />
            <asp:BoundField HeaderText="踩点次数" DataField="CheckInCount" />
        </Columns>
    </asp:GridView>

    <h3>任务备注</h3>
    <asp:GridView ID="gv_Notes" runat="server" DataSourceID="ds_TaskNotes" AutoGenerateColumns="false">
        <Columns>
            <asp:BoundField HeaderText="时间" DataField="CreatedAt" />
            <asp:BoundField HeaderText="员工" DataField="FullName" />
            <asp:BoundField HeaderText="备注" DataField="Notes" />
        </Columns>
    </asp:GridView>

    <asp:ObjectDataSource ID="ds_Store" runat="server" TypeName="EasyTrackerDomainModel.DataAccessLayer.Service.StoreDataSource" SelectMethod="Fetch">
        <SelectParameters><asp:Parameter Name="storeId" Type="Int32" DefaultValue="0" /></SelectParameters>
    </asp:ObjectDataSource>
    <asp:ObjectDataSource ID="ds_StoreDetail" runat="server" TypeName="EasyTrackerDomainModel.DataAccessLayer.Service.StoreDataSource" SelectMethod="Fetch">
        <SelectParameters><asp:ControlParameter Name="storeId" ControlID="ddl_stores" Type="Int32" /></SelectParameters>
    </asp:ObjectDataSource>
    <asp:ObjectDataSource ID="ds_StorePhotos" runat="server" TypeName="EasyTrackerDomainModel.DataAccessLayer.Service.StoreDataSource" SelectMethod="FetchPhotos"
        OnSelecting="ds_StorePhotos_Selecting" OnSelected="ds_StorePhotos_Selected">
        <SelectParameters>
            <asp:ControlParameter Name="storeId" ControlID="ddl_stores" Type="Int32" />
            <asp:Parameter Name="FromDate" />
            <asp:Parameter Name="ToDate" />
            <asp:QueryStringParameter Name="pageIndex" QueryStringField="PageIndex" Type="Int32" DefaultValue="0" />
            <asp:Parameter Name="pageSize" Type="Int32" DefaultValue="12" />
            <asp:Parameter Name="StorePhotosCount" Type="Int32" Direction="Output" />
        </SelectParameters>
    </asp:ObjectDataSource>
    <asp:ObjectDataSource ID="ds_TaskNotes" runat="server" TypeName="EasyTrackerDomainModel.DataAccessLayer.Service.StoreDataSource" SelectMethod="FetchTaskNotes"
        OnSelecting="ds_TaskNotes_Selecting">
        <SelectParameters>
            <asp:ControlParameter Name="storeId" ControlID="ddl_stores" Type="Int32" />
            <asp:Parameter Name="from" />
            <asp:Parameter Name="to" />
        </SelectParameters>
    </asp:ObjectDataSource>
</asp:Content>
