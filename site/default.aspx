<%@ Page Language="C#" Inherits="Default" %>
<!DOCTYPE html>
<html>
<head runat="server"><title></title></head>
<body>
<form id="form1" runat="server">
<div id="logo" runat="server"></div>
<span id="userVersion" runat="server"></span><span id="dogCompanyName" runat="server"></span>
<span id="userAccount" runat="server"></span><span id="userName" runat="server"></span><span id="userDate" runat="server"></span>
</form>
</body>
</html>
