<%@ Page Language="C#" Inherits="Ufida.T.EAP.FormReport.UI.FormReport_Import" %>
<!DOCTYPE html>
<html>
<head><title><%= pageTitle %></title></head>
<body>
<form id="form1" runat="server" enctype="multipart/form-data">
<object id="CellWeb1"></object>
<div id="period" style="<%= showPeriod %>">
<select name="year"><% foreach (System.Data.DataRow row in YearTable.Rows) { %><option<%= row[0].ToString() == curYear ? " selected" : "" %>><%= row[0] %></option><% } %></select>
<select name="month"><% foreach (Ufida.T.SM.PeriodSetting.DTO.PeriodDTO period in MonthDtoList) { %><option value="<%= period.CurrentPeriod %>"<%= period.CurrentPeriod.ToString() == curMonth ? " selected" : "" %>><%= HttpUtility.HtmlEncode(period.Code) %></option><% } %></select>
<input name="deptname" value="<%= HttpUtility.HtmlAttributeEncode(companyName) %>" />
</div>
<div id="upFileRow"><asp:FileUpload ID="UploadTemplate" runat="server" /></div>
<asp:Button ID="Button1" runat="server" OnClick="Button1_Click" />
<input type="button" id="Button2" /><input type="button" id="submit" /><input type="button" id="next" />
<asp:Label ID="Label1" runat="server" />
<%= importScript %>
<script type="text/javascript"><%= resultJS.Length > 0 ? resultJS : clientScript %></script>
</form>
</body>
</html>
