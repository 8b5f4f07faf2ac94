<%@ Page Language="C#" Inherits="CommonPage_FreeItemsEdit" %>
<%@ Register Assembly="Stubs" Namespace="Ufida.T.EAP.Voucher.WebComponent" TagPrefix="ufv" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><title></title></head>
<body>
<form id="frmMain" runat="server">
<ufv:WebVoucher ID="WebVoucher1" runat="server" /><asp:Button ID="Button1" runat="server" /><asp:Button ID="btnSaveData" runat="server" /><asp:Button ID="btCancel" runat="server" />
</form>
</body>
</html>
