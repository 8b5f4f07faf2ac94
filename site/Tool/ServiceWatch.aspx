<%@ Page Language="C#" %>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        AjaxPro.Utility.RegisterTypeForAjax(typeof(Ufida.T.EAP.LANVAVIA.Tools.ServiceWatch));
    }
</script>
<html>
<head runat="server"><title>ServiceWatch</title></head>
<body>
<form id="form1" runat="server">
<button type="button" onclick="ServiceWatch.Record()">Record</button>
<button type="button" onclick="ServiceWatch.Stop()">Stop</button>
<button type="button" onclick="ServiceWatch.Clear()">Clear</button>
<button type="button" onclick="ServiceWatch.Run()">Run</button>
<button type="button" onclick="document.getElementById('calls').value = JSON.stringify(ServiceWatch.GetRecordAll().value, null, 1)">Show</button>
<br /><textarea id="calls" rows="30" cols="120"></textarea>
</form>
</body>
</html>
