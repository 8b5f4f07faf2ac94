<%@ Page Language="C#" Inherits="PrintDesign" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><title></title></head>
<body>
<form id="form1" runat="server">
<div id="imageToolbarContainer"></div>
</form>
</body>
</html>
