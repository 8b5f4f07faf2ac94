<%@ Page Language="C#" Inherits="Ufida.T.BAP.Web.Report.ReportPage" %>
<!DOCTYPE html>
<html>
<head runat="server"><title></title></head>
<body>
<form id="form1" runat="server"><asp:PlaceHolder ID="report" runat="server" /></form>
</body>
</html>
