<%@ Page Language="C#" Inherits="SendInvitation" %>
<%@ Register TagPrefix="g" Namespace="Ufida.T.EAP.WebControls.Grid" Assembly="Stubs" %>
<!DOCTYPE html>
<html>
<head runat="server"><title></title></head>
<body>
<form id="form2" runat="server">
<g:TongGrid ID="gridInvitation" runat="server" />
</form>
</body>
</html>
