<%@ Page Language="C#" Inherits="FormReport_SearchCreate_Step2_Hander" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><title></title></head>
<body>
<form id="form1" runat="server">
<asp:Button ID="btnExecute" runat="server" OnClick="btnExecute_Click" />
<script type="text/javascript"><%= calcReportjs %> <%= clientScript %></script>
</form>
</body>
</html>
