<%@ Page Language="C#" Inherits="Ufida.T.EAP.GZQ.LANVAVIA.BaiduMarketAppRetF" %>
<!DOCTYPE html>
<html>
<head runat="server"><title></title></head>
<body>
<form id="form1" runat="server">
<div id="divErrorDes" runat="server"></div>
</form>
</body>
</html>
