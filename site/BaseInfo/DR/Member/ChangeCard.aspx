<%@ Page Language="C#" Inherits="BaseInfo_DR_Member_ChangeCard" %>
<!DOCTYPE html>
<html>
<head runat="server"><title></title></head>
<body>
<form id="form1" runat="server">
<div id="voucherContainer" runat="server"></div>
<asp:Button ID="btnReadCard" runat="server" />
<asp:Button ID="btnOK" runat="server" />
<asp:Button ID="btnCancle" runat="server" />
</form>
</body>
</html>
