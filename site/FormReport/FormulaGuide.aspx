<%@ Page Language="C#" Inherits="FormReport_FormulaGuide" %>
<%@ Register Src="tfguide.ascx" TagPrefix="uf" TagName="Guide" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><title></title></head>
<body>
<form id="form1" runat="server">
<uf:Guide ID="Guider" runat="server" />
</form>
</body>
</html>
