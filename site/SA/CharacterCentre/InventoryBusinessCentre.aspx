<%@ Page Language="C#" Inherits="Ufida.T.BAP.Web.Base.TongPage" %>
<%@ Register TagPrefix="t" Namespace="Ufida.T.EAP.WebControls.Grid" Assembly="Stubs" %>
<!DOCTYPE html>
<html>
<head runat="server"><title></title></head>
<body>
<form id="form1" runat="server">
<t:TongGrid ID="grid" runat="server" /><asp:HiddenField ID="selectId" runat="server" /><asp:HiddenField ID="selectRowId" runat="server" />
</form>
</body>
</html>
