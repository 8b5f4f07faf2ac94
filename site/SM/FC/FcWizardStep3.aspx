<%@ Page Language="C#" Inherits="Ufida.T.SM.FC.FcWizardStep3" %>
<!DOCTYPE html>
<html>
<head runat="server"><title></title></head>
<body>
<form id="form1" runat="server">
<div id="gridContainer" runat="server"></div>
<asp:CheckBox ID="isMergePurchaseArrivalAndRdRecive" runat="server" /><asp:CheckBox ID="IsMergePurchaseInvoiceAndRdRecive" runat="server" />
<span id="docTypeSpan2" runat="server"></span><div id="DropDownGrid2" runat="server"></div><span id="DocType2" runat="server"></span><img id="img2" runat="server" />
<asp:CheckBox ID="cbDocData1" runat="server" /><asp:CheckBox ID="EntryOrder" runat="server" />
</form>
</body>
</html>
