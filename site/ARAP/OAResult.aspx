<%@ Page Language="C#" Inherits="ARAP_OAResult" %>
<%@ Register Assembly="Stubs" Namespace="Ufida.T.EAP.WebControls.Grid" TagPrefix="ufgrid" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><title></title></head>
<body>
<form id="form1" runat="server">
<asp:Label ID="titleName" runat="server" /><ufgrid:TongGrid ID="Grid" runat="server" />
</form>
</body>
</html>
