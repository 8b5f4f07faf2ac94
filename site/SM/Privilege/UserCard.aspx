<%@ Page Language="C#" Inherits="SM_Privilege_UserCard" %>
<!DOCTYPE html>
<html>
<head runat="server"><title></title></head>
<body>
<form id="form1" runat="server">
<div id="toolbarContainer"></div>
<div id="card" runat="server"></div>
</form>
</body>
</html>
