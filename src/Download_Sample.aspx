<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Download_Sample.aspx.cs" Inherits="EasyTrackerSolution.Download_Sample" %>
<!DOCTYPE html>
<html><body><form id="form1" runat="server"></form></body></html>
