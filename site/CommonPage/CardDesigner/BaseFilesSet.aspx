<%@ Page Language="C#" Inherits="DragDesign_BaseFilesSet" %>
<%@ Register TagPrefix="uf" Namespace="Ufida.T.EAP.WebControls" Assembly="Stubs" %>
<%@ Register TagPrefix="ug" Namespace="Ufida.T.EAP.WebControls.Grid" Assembly="Stubs" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><title></title></head>
<body>
<form id="frmMain" runat="server">
<asp:Label ID="LabTitle" runat="server" />
<uf:RefComboBox ID="rcbBaseFiles" runat="server" />
<uf:TabStrip ID="RadTabStrip1" runat="server" />
<uf:MultiPage ID="RadMultiPage1" runat="server" />
<asp:PlaceHolder ID="plhMove" runat="server" />
<table><tr>
<td id="tdUserDefine" runat="server"><asp:Button ID="btnUserDefine" runat="server" /></td>
<td><asp:Button ID="btnAdvanceSet" runat="server" /><asp:Button ID="btnAuxAccountingSet" runat="server" /></td>
<td id="space" runat="server"></td>
<td><asp:Button ID="btnSave" runat="server" OnClick="btnSave_Click" /><asp:Button ID="btnCancel" runat="server" /></td>
</tr></table>
<input type="hidden" id="hidenThemeName" runat="server" />
<input type="hidden" id="txtCurVoucherName" runat="server" />
<input type="hidden" id="txtNewVoucherName" runat="server" />
<asp:Button ID="btnRefresh" runat="server" OnClick="btnRefresh_Click" />
<ug:TongGrid ID="TongGrid1" runat="server" />
<uf:DropDownComboList ID="DropDownComboList1" runat="server" />
</form>
</body>
</html>
