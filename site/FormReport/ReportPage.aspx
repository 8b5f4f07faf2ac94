<%@ Page Language="C#" Inherits="FormReport_ReportPage" %>
<!DOCTYPE html>
<html>
<head runat="server"><title></title></head>
<body>
<form id="form1" runat="server">
<div id="toolbarContainer"></div>
<object id="CellWeb1"></object>
<script type="text/javascript"><%= clientScript %></script><%= eventRegString %>
<%= calcReportjs %>
<div id="DivHelp" runat="server"></div><div id="DivHelp2" runat="server"></div>
</form>
</body>
</html>
