<%@ Page Title="上传新店铺" Language="C#" MasterPageFile="~/SiteMaster.master" AutoEventWireup="true" CodeBehind="Upload_New_Stores.aspx.cs" Inherits="EasyTrackerSolution.Upload_New_Stores" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <asp:ScriptManager ID="scriptManager" runat="server" />
    <p>GB2312 文本文件，每行 11 个以 Tab 分隔的字段：门店系统、门店编码、门店组号、门店、地址、GPS点、类别、业务经理、三个踩点员工。</p>
    <asp:FileUpload ID="fu_UploadStore" runat="server" />
    <asp:Button ID="btn_UploadStore" runat="server" Text="上传" OnClick="btn_UploadStore_Click" />
</asp:Content>
