<%@ Page Language="C#" Inherits="RegistOrgRetF" %>
<!DOCTYPE html>
<html>
<head><title></title></head>
<body>
<form id="form1" runat="server">
<div id="divErrorDes" runat="server"></div>
</form>
</body>
</html>
