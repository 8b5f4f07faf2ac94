<%@ Page Language="C#" Inherits="CommonPage_printservices_BarcodePrint" %>
<!DOCTYPE html>
<html>
<head runat="server"><title></title></head>
<body>
<form id="form1" runat="server">
<div id="div2" runat="server"></div>
<input type="hidden" id="hidsolutions" runat="server" />
<input type="hidden" id="hiddefaultBarcodeTypetxt" runat="server" /><input type="hidden" id="hiddefaultBarcodeTypeValue" runat="server" />
<input type="hidden" id="hidDefaultTemptxt" runat="server" /><input type="hidden" id="hidDefaultTempValue" runat="server" />
<asp:Button ID="ok_btn" runat="server" />
</form>
</body>
</html>
