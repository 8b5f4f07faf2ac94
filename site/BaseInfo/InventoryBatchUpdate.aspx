<%@ Page Language="C#" Inherits="BaseInfo_InventoryBatchUpdate" %>
<%@ Register Assembly="Stubs" Namespace="Ufida.T.EAP.Voucher.WebComponent" TagPrefix="ufv" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><title></title></head>
<body>
<form id="form1" runat="server">
<ufv:WebVoucher ID="WebVoucher1" runat="server" /><asp:Button ID="SimpleSearchButton" runat="server" /><asp:Button ID="CancelButton" runat="server" />
</form>
</body>
</html>
