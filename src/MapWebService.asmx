<%@ WebService Language="C#" CodeBehind="MapWebService.asmx.cs" Class="EasyTrackerSolution.MapWebService" %>
