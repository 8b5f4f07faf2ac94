<%@ Page Language="C#" Inherits="GZQ_ConfigOrgRet" %>
<!DOCTYPE html>
<html>
<head runat="server"><title></title></head>
<body>
<form id="form1" runat="server">
<div id="divSucc" runat="server" visible="false"></div>
<div id="divErrorDes" runat="server" visible="false"></div>
</form>
</body>
</html>
