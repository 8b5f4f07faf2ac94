<%@ Page Language="C#" Inherits="Ufida.T.Privilege.UI.First" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><title></title></head>
<body>
<form id="form1" runat="server">
<input type="button" id="GroupAdd" runat="server" /><input type="button" id="GroupModify" runat="server" /><input type="button" id="GroupDelete" runat="server" />
<input type="button" id="UserAdd" runat="server" /><input type="button" id="UserModify" runat="server" /><input type="button" id="UserDel" runat="server" /><input type="button" id="btnAuth" runat="server" />
<asp:Label ID="Label1" runat="server" />
</form>
</body>
</html>
