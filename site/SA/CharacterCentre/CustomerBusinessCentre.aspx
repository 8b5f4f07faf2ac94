<%@ Page Language="C#" Inherits="Ufida.T.SA.Report.LANVAVIA.SA_CharacterCentre_CustomerBusinessCentre" %>
<%@ Register TagPrefix="t" Namespace="Ufida.T.EAP.WebControls.Grid" Assembly="Stubs" %>
<!DOCTYPE html>
<html>
<head runat="server"><title></title></head>
<body>
<form id="form1" runat="server">
<div id="searchContainer" runat="server"><div id="SimpleSearchControl1" runat="server"></div>
<input id="btnSearch" type="button" runat="server" /><input id="btnFilterSet" type="button" runat="server" /></div>
<div id="gridHeader" runat="server"></div><t:TongGrid ID="grid" runat="server" /><div id="gridBottom" runat="server"></div>
<input id="selectId" type="hidden" runat="server" /><input id="selectRowId" type="hidden" runat="server" />
</form>
</body>
</html>
