<%@ Page Language="C#" Inherits="MP_Common_DataCheck" %>
<%@ Register TagPrefix="sg" Namespace="Smart.Web.UI.WebControls" Assembly="Stubs" %>
<!DOCTYPE html>
<html>
<head runat="server"><title></title></head>
<body>
<form id="form1" runat="server">
<sg:SmartGrid ID="grid" runat="server" />
<asp:Button ID="btnCancel" runat="server" />
</form>
</body>
</html>
