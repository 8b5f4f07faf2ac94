<%@ Page Language="C#" %>
<script runat="server">
    protected void Page_Load(object sender, EventArgs e)
    {
        AjaxPro.Utility.RegisterTypeForAjax(typeof(Ufida.T.CodeBehind.BaseInfo.DR.Member.ChangePassword));
    }
</script>
<html>
<head runat="server"><title>ChangePassword</title>
<script type="text/javascript">
function changePwd() {
    var id = '<%= HttpUtility.JavaScriptStringEncode(Request["id"] ?? "") %>';
    if (!MemberChangePwd.CheckPwd({ ID: id, Password: document.getElementById('oldPwd').value }).value) { alert('Wrong password'); return; }
    MemberChangePwd.ChangePwd({ ID: id, Password: document.getElementById('newPwd').value });
    alert('Password changed');
}
</script>
</head>
<body>
<form id="form1" runat="server">
<input id="oldPwd" type="password" /> <input id="newPwd" type="password" />
<button type="button" onclick="changePwd()">OK</button>
</form>
</body>
</html>
