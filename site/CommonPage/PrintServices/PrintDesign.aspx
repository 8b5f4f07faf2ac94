<%@ Page Language="C#" Inherits="PrintDesign" %>
<%@ Register TagPrefix="ps" TagName="DetailSetContent" Src="~/CommonPage/printservices/DetailSetContent.ascx" %>
<%@ Register TagPrefix="ps" TagName="DoubleSelectList" Src="~/CommonPage/printservices/DoubleSelectList.ascx" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><title></title></head>
<body>
<form id="form1" runat="server">
<div id="imageToolbarContainer"></div>
<ps:DetailSetContent ID="DetailSetContent1" runat="server" /><ps:DoubleSelectList ID="DoubleSelectList1" runat="server" />
</form>
</body>
</html>
