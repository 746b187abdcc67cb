<%@ Page Title="全部店铺" Language="C#" MasterPageFile="~/SiteMaster.master" AutoEventWireup="true" CodeBehind="View-Store-All.aspx.cs" Inherits="EasyTrackerSolution.View_Store_All" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <asp:HiddenField ID="hf_today" runat="server" />
    <asp:HiddenField ID="hf_yesterday" runat="server" />
    <asp:HiddenField ID="hf_last7days" runat="server" />
    <asp:HiddenField ID="hf_thisWeek" runat="server" />
    <asp:HiddenField ID="hf_lastWeek" runat="server" />
    <asp:HiddenField ID="hf_last30days" runat="server" />
    <asp:HiddenField ID="hf_thisMonth" runat="server" />
    <asp:HiddenField ID="hf_lastMonth" runat="server" />
    <asp:HiddenField ID="hf_stats" runat="server" />
    <asp:DropDownList ID="ddl_ImportanceLevel" runat="server">
        <asp:ListItem Value="" Text="全部" />
        <asp:ListItem Value="0" Text="普通" />
        <asp:ListItem Value="1" Text="每天" />
    </asp:DropDownList>
    <asp:DropDownList ID="ddl_ChainStoreNames" runat="server" DataSourceID="ds_ChainStores" DataTextField="ChainStoreName" DataValueField="ChainStoreId" AppendDataBoundItems="true">
        <asp:ListItem Value="" Text="全部门店系统" />
    </asp:DropDownList>
    <asp:TextBox ID="tb_SearchMany" runat="server" />
    <asp:Button ID="btn_SearchMany" runat="server" Text="搜索" OnClick="btn_SearchMany_Click" />
    <p>找到 <asp:Label ID="lb_SearchedCount" runat="server" /> 个店铺
        <asp:Literal ID="lt_searchResultDescription" runat="server" Text="，没有符合条件的店铺。" /></p>
    <table>
        <tr><th>店铺</th><th>门店系统</th><th>重要性</th><th>业务经理</th><th>纬度</th><th>经度</th></tr>
        <asp:Repeater ID="rpt_storesMany" runat="server">
            <ItemTemplate>
                <tr>
                    <td><a href='View-Store.aspx?StoreId=<%# Eval("StoreId") %>'><%# HttpUtility.HtmlEncode(Eval("StoreName")) %></a></td>
                    <td><%# HttpUtility.HtmlEncode(Eval("ChainStoreName")) %></td>
                    <td><%# Eval("ImportanceLevelDescription") %></td>
                    <td><%# HttpUtility.HtmlEncode(Eval("ManagerName")) %></td>
                    <td><%# Eval("Latitude") %></td>
                    <td><%# Eval("Longitude") %></td>
                </tr>
            </ItemTemplate>
        </asp:Repeater>
    </table>
    <h3>踩点</h3>
    <table id="checkInFigures">
        <tr><th>今天</th><th>昨天</th><th>最近7天</th><th>本周</th><th>上周</th><th>最近30天</th><th>本月</th><th>上月</th></tr>
        <tr></tr>
    </table>
    <table id="checkInMonths"><tr><th>年份</th></tr></table>
    <script>
        // Writes the check-in figures that the page keeps in its hidden fields into the two tables above.
        $(function () {
            $.each(['today', 'yesterday', 'last7days', 'thisWeek', 'lastWeek', 'last30days', 'thisMonth', 'lastMonth'], function (i, name) {
                $('#checkInFigures tr:eq(1)').append($('<td/>').text($('input[id$=hf_' + name + ']').val()));
            });
            for (var month = 1; month <= 12; month++) $('#checkInMonths tr').append($('<th/>').text(month + '月'));
            $.each(JSON.parse($('input[id$=hf_stats]').val() || '[]'), function (i, stat) {
                var row = $('<tr/>').append($('<td/>').text(stat.year)).appendTo('#checkInMonths');
                $.each(stat.value.split(','), function (j, count) { row.append($('<td/>').text(count)); });
            });
        });
    </script>
    <asp:ObjectDataSource ID="ds_StoreMany" runat="server" TypeName="EasyTrackerDomainModel.DataAccessLayer.Service.StoreDataSource" SelectMethod="Fetch"
        OnSelected="ds_StoreMany_Selected">
        <SelectParameters><asp:Parameter Name="storeId" Type="Int32" DefaultValue="0" /></SelectParameters>
    </asp:ObjectDataSource>
    <asp:SqlDataSource ID="ds_ChainStores" runat="server" ConnectionString="<%$ ConnectionStrings:EasyTracker %>" ProviderName="<%$ ConnectionStrings:EasyTracker.ProviderName %>"
        SelectCommand="SELECT ChainStoreId, ChainStoreName FROM ChainStores" />
</asp:Content>
