<%@ Page Language="C#" Inherits="FormReport_search" %>
<%@ Register TagPrefix="w" Namespace="Ufida.T.EAP.WebControls" Assembly="Stubs" %>
<%@ Register TagPrefix="s" Namespace="Ufida.T.EAP.SearchControl" Assembly="Stubs" %>
<!DOCTYPE html>
<html>
<head runat="server"><title><%= pageTitle %></title></head>
<body>
<form id="form1" runat="server">
<w:TabStrip ID="FormRptTab" runat="server" /><w:Tab ID="Tab1" runat="server" /><w:Tab ID="Tab2" runat="server" />
<w:MultiPage ID="RadMultiPage1" runat="server">
<w:PageView ID="PageView1" runat="server"><s:SimpleSearchControl ID="searchctrl" runat="server" /><table><%= KeyWordsTable %></table></w:PageView>
<w:PageView ID="PageView2" runat="server"><s:SimpleSearchControl ID="searchctr2" runat="server" /></w:PageView>
</w:MultiPage>
<asp:Button ID="btnBack" runat="server" OnClick="btnBack_Click" />
<script type="text/javascript"><%= keyStr %> <%= findkeyStr %></script>
</form>
</body>
</html>
