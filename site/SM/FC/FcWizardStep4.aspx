<%@ Page Language="C#" Inherits="Ufida.T.SM.FC.FcWizardStep4" %>
<!DOCTYPE html>
<html>
<head runat="server"><title></title></head>
<body>
<form id="form1" runat="server">
<div id="gridContainer" runat="server"></div>
<span id="docTypeSpan" runat="server"></span><div id="DropDownGrid1" runat="server"></div><span id="DocType" runat="server"></span><img id="img1" runat="server" />
<asp:CheckBox ID="cbDocData2" runat="server" /><asp:CheckBox ID="EntryOrder" runat="server" />
</form>
</body>
</html>
