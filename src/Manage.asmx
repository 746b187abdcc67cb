<%@ WebService Language="C#" CodeBehind="Manage.asmx.cs" Class="EasyTrackerSolution.manage" %>
