<%@ Page Language="C#" Inherits="SA_Common_PriceQuery" %>
<%@ Register Assembly="Stubs" Namespace="Ufida.T.EAP.WebControls.Grid" TagPrefix="ufgrid" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><title></title></head>
<body>
<form id="form1" runat="server">
<ufgrid:TongGrid ID="GridDoc1" runat="server" /><ufgrid:TongGrid ID="GridDoc2" runat="server" />
<asp:Button ID="OK" runat="server" /><asp:Button ID="Cancel" runat="server" />
</form>
</body>
</html>
