<%@ Page Language="C#" Inherits="ConfigOrg" %>
<!DOCTYPE html>
<html>
<head runat="server"><title></title></head>
<body>
<form id="form1" runat="server">
<div id="divShow" runat="server" style="display:none"></div>
<div id="divLastConnectTime" runat="server"></div>
</form>
</body>
</html>
