<%@ Page Language="C#" Inherits="ARAP_ArapAdvReceiveArPage" %>
<%@ Register TagPrefix="sc" Namespace="Ufida.T.EAP.SearchControl" Assembly="Stubs" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><title></title></head>
<body>
<form id="form1" runat="server">
<sc:SimpleSearchControl ID="s" runat="server" />
<input type="hidden" id="hiddenVoucherDate" runat="server" />
<asp:Button ID="btnOK" runat="server" />
<asp:Button ID="btnCancle" runat="server" />
</form>
</body>
</html>
