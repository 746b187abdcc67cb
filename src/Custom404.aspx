<%@ Page Language="C#" AutoEventWireup="true" CodeBehind="Custom404.aspx.cs" Inherits="EasyTrackerSolution.Custom404" %>
<!DOCTYPE html>
<html>
<head><meta charset="utf-8" /><title>页面不存在</title></head>
<body>
    <h2>页面不存在</h2>
    <p>您访问的页面不存在。<a href="/Default.aspx">返回首页</a></p>
</body>
</html>
