<%@ Page Language="C#" %>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        AjaxPro.Utility.RegisterTypeForAjax(typeof(Ufida.T.EAP.LANVAVIA.Tools.ExportTableDataToSQL));
    }
</script>
<html>
<head runat="server"><title>ExportTableDataToSQL</title></head>
<body>
<form id="form1" runat="server">
<input id="name" />
<button type="button" onclick="document.getElementById('sql').value = ExportTableDataToSQL.ExportVoucherSQL(document.getElementById('name').value).value">Voucher</button>
<button type="button" onclick="document.getElementById('sql').value = ExportTableDataToSQL.ExportReportSQL(document.getElementById('name').value).value">Report</button>
<br /><textarea id="sql" rows="30" cols="120"></textarea>
</form>
</body>
</html>
