<%@ Page Language="C#" Inherits="FormReport_Default" %>
<%@ Register TagPrefix="g" Namespace="Ufida.T.EAP.WebControls.Grid" Assembly="Stubs" %>
<!DOCTYPE html>
<html>
<head runat="server"><title></title></head>
<body>
<form id="form1" runat="server">
<div id="imageToolbarContainer"></div><div id="toolbarContainer"></div>
<asp:HiddenField ID="selectedNodeValue" runat="server" /><asp:HiddenField ID="selectedNodeLevel" runat="server" />
<g:TongGrid ID="templateList" runat="server" />
<div id="DivHelp" runat="server"></div><div id="DivHelp2" runat="server"></div>
</form>
</body>
</html>
