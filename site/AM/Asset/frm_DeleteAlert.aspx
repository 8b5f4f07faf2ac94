<%@ Page Language="C#" Inherits="AM_Asset_frm_DeleteAlert" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><title></title></head>
<body>
<form id="form1" runat="server">
<asp:Table ID="tabMsg" runat="server" />
</form>
</body>
</html>
