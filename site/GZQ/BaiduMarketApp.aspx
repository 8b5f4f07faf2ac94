<%@ Page Language="C#" Inherits="BaiduMarketApp" %>
<!DOCTYPE html>
<html>
<head runat="server"><title></title></head>
<body>
<form id="form1" runat="server">
<a id="aHref" runat="server"></a>
</form>
</body>
</html>
