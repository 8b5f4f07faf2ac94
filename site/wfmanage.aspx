<%@ Page Language="C#" Inherits="WFManage" %>
<!DOCTYPE html>
<html>
<head runat="server"><title></title></head>
<body>
<form id="form1" runat="server">
<asp:HiddenField ID="hidBizCode" runat="server" /><asp:HiddenField ID="hidInProcessFlag" runat="server" />
</form>
</body>
</html>
