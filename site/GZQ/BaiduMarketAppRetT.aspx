<%@ Page Language="C#" Inherits="BaiduMarketAppRetT" %>
<!DOCTYPE html>
<html>
<head><title></title></head>
<body>
<form id="form1" runat="server"></form>
</body>
</html>
