<%@ Page Language="C#" Inherits="Ufida.T.ST.UI.PSLocationOfInventory" %>
<%@ Register Assembly="Stubs" Namespace="Ufida.T.EAP.WebControls" TagPrefix="ufweb" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><title></title></head>
<body>
<form id="form1" runat="server">
<asp:Label ID="LabAuditStatus" runat="server" /><asp:Label ID="LabCode" runat="server" /><asp:Label ID="LabInventory" runat="server" />
<ufweb:RefComboBox ID="txtInventory" runat="server" /><asp:TextBox ID="txtCode" runat="server" /><ufweb:RefComboBox ID="rcbAuditStatus" runat="server" />
<ufweb:DropDownGrid ID="DropDownGrid1" runat="server" /><ufweb:DropDownGrid ID="DropDownGrid2" runat="server" /><ufweb:DropDownComboList ID="DropDownComboList1" runat="server" /><ufweb:DropDownComboList ID="rcbList" runat="server" />
<asp:Button ID="btnOK" runat="server" /><asp:Button ID="btnCancel" runat="server" />
</form>
</body>
</html>
