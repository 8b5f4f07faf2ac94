<%@ Page Language="C#" Inherits="Ufida.T.BAP.UI.InventoryCentre" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><title></title></head>
<body>
<form id="form1" runat="server">
<asp:Label ID="Direction" runat="server" /><div id="divSearch" runat="server"></div><div id="voucherContainer" runat="server"></div><asp:Literal ID="BizInfoLabel" runat="server" />
</form>
</body>
</html>
