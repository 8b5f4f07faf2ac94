<%@ Page Language="C#" Inherits="Ufida.T.AA.UI.AccountCopy" %>
<%@ Register TagPrefix="uf" Namespace="Ufida.T.EAP.WebControls" Assembly="Stubs" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><title></title></head>
<body>
<form id="form1" runat="server">
<table id="Table1" runat="server"><tr id="Tr1" runat="server">
<td id="left" runat="server"><uf:RefComboBox ID="refTxtBoxSrc" runat="server" /></td>
<td id="middle" runat="server"><uf:DropDownGrid ID="ddcListSpreadLevel" runat="server" /></td>
<td id="right" runat="server"><uf:RefComboBox ID="refTxtBoxTarget" runat="server" /></td>
</tr></table>
<asp:Button ID="btnOK" runat="server" OnClick="btnOK_Click" />
<asp:Button ID="btnCancel" runat="server" />
</form>
</body>
</html>
