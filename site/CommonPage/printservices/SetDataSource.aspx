<%@ Page Language="C#" Inherits="CommonPage_printservices_SetDataSource" %>
<!DOCTYPE html>
<html>
<head runat="server"><title></title></head>
<body>
<form id="form1" runat="server">
<asp:Panel ID="pnlTreeBtns" runat="server" />
<script type="text/javascript">var voucherName = '<%= HttpUtility.JavaScriptStringEncode(VoucherName) %>';</script>
</form>
</body>
</html>
