<%@ Page Title="导入员工" Language="C#" MasterPageFile="~/SiteMaster.master" AutoEventWireup="true" CodeBehind="Upload_New_Employees.aspx.cs" Inherits="EasyTrackerSolution.Upload_New_Employees" %>
<asp:Content ContentPlaceHolderID="MainContent" runat="server">
    <asp:ScriptManager ID="scriptManager" runat="server" />
    <asp:FileUpload ID="fu_UploadEmployee" runat="server" />
    <asp:Button ID="btn_UploadEmployee" runat="server" Text="导入" OnClick="btn_UploadEmployee_Click" />
</asp:Content>
