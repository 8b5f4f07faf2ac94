<%@ Page Language="C#" Inherits="CommonPage_CarryForward_CarryForward" %>
<%@ Register Assembly="Stubs" Namespace="Ufida.T.EAP.WebControls" TagPrefix="ufweb" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><title></title></head>
<body>
<form id="form1" runat="server">
<ufweb:DropDownComboList ID="ddlAccountCode" runat="server" /><asp:TextBox ID="tbAccountName" runat="server" /><ufweb:DropDownComboList ID="ddllbAccountCarryForwardPeriod" runat="server" />
<asp:TextBox ID="tbNewAccountCode" runat="server" /><asp:TextBox ID="tbNewAccountName" runat="server" /><asp:Label ID="tdllbNewAccountPeriod" runat="server" />
<asp:CheckBox ID="CheckBoxCarryForward" runat="server" /><asp:CheckBox ID="CheckBoxSale" runat="server" /><asp:CheckBox ID="CheckBoxStock" runat="server" /><asp:HiddenField ID="HiddenCarryForwardDetail" runat="server" />
<asp:Button ID="ButtCancelCarryForward" runat="server" /><asp:Button ID="btnSave" runat="server" /><asp:Button ID="btnCancel" runat="server" />
</form>
</body>
</html>
