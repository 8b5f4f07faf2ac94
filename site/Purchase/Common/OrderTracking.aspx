<%@ Page Language="C#" Inherits="Purchase_Common_OrderTracking" %>
<%@ Register Assembly="Stubs" Namespace="Ufida.T.EAP.SearchControl" TagPrefix="ufsearch" %>
<%@ Register Assembly="Stubs" Namespace="Ufida.T.EAP.WebControls.Grid" TagPrefix="ufgrid" %>
<%@ Register Assembly="Stubs" Namespace="Ufida.T.EAP.WebControls" TagPrefix="ufweb" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><title></title></head>
<body>
<form id="form1" runat="server">
<ufsearch:SimpleSearchControl ID="SimpleSearchControl1" runat="server" /><asp:Button ID="btnFilter" runat="server" /><asp:Button ID="btnSetFilter" runat="server" />
<ufgrid:TongGrid ID="GridDoc1" runat="server" /><asp:Button ID="btnColumnSet" runat="server" /><asp:Button ID="btnOK" runat="server" /><asp:Button ID="btnCancel" runat="server" />
<ufweb:DropDownComboList ID="DropDownComboList1" runat="server" /><ufweb:DropDownGrid ID="DropDownGrid1" runat="server" /><ufweb:DropDownGrid ID="DropDownGrid2" runat="server" />
</form>
</body>
</html>
