<%@ Page Language="C#" Inherits="CommonPage_CardDesigner_UserDefineItems" %>
<%@ Register TagPrefix="uf" Namespace="Ufida.T.EAP.WebControls" Assembly="Stubs" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><title></title></head>
<body>
<form id="frmMain" runat="server">
<uf:TabStrip ID="RadTabStrip1" runat="server" />
<uf:MultiPage ID="RadMultiPage1" runat="server" />
<asp:Label ID="LabTip" runat="server" />
<asp:TextBox ID="txtPostBack" runat="server" />
<asp:Button ID="btnSave" runat="server" OnClick="btnSave_Click" />
<input type="hidden" id="hidValue" runat="server" />
<input type="hidden" id="isUADUsed" runat="server" />
<input type="hidden" id="isForMultiTabs" runat="server" />
</form>
</body>
</html>
