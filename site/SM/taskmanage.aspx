<%@ Page Language="C#" Inherits="Ufida.T.SM.UI.TaskManage" %>
<%@ Register TagPrefix="t" Namespace="Ufida.T.EAP.WebControls" Assembly="Stubs" %>
<%@ Register TagPrefix="g" Namespace="Ufida.T.EAP.WebControls.Grid" Assembly="Stubs" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><title></title></head>
<body>
<form id="form1" runat="server">
<asp:Label ID="AccountNameLabel" runat="server" /><t:RefComboBox ID="Account" runat="server" />
<asp:Label ID="UserLabel" runat="server" /><t:RefComboBox ID="User" runat="server" />
<asp:Label ID="StatusLabel" runat="server" /><t:RefComboBox ID="Status" runat="server" />
<asp:Button ID="Search" runat="server" /><g:TongGrid ID="grid" runat="server" />
<asp:GridView ID="GridView" runat="server" AutoGenerateColumns="true" />
<asp:PlaceHolder ID="tipsContainer" runat="server" /><asp:Button ID="Save" runat="server" />
<t:DropDownComboList ID="DropDownComboList1" runat="server" />
</form>
</body>
</html>
