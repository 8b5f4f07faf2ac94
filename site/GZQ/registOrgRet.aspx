<%@ Page Language="C#" Inherits="RegistOrgRetT" %>
<!DOCTYPE html>
<html>
<head><title></title></head>
<body>
<form id="form1" runat="server"></form>
</body>
</html>
