<%@ Page Title="帮助" Language="C#" MasterPageFile="~/SiteMaster.master" AutoEventWireup="true" CodeBehind="Help.aspx.cs" Inherits="EasyTrackerSolution.Help" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <h2>帮助</h2>
    <ul>
        <li>员工管理、店铺管理、任务管理：添加、编辑、删除，或用 Excel 文件批量导入（可先下载示例文件）。</li>
        <li>员工、店铺：按日期查看员工的踩点、照片，以及店铺的踩点和照片。</li>
        <li>员工在安卓客户端登录后踩点、拍照、报告问题；客户端可在“下载客户端”页面下载。</li>
    </ul>
</asp:Content>
