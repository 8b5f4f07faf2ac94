<%@ Page Language="C#" Inherits="RuntimeView" %>
<%@ Register TagPrefix="g" Namespace="Ufida.T.EAP.WebControls.Grid" Assembly="Stubs" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><title></title></head>
<body>
<form id="form1" runat="server">
<asp:Literal ID="Literal1" runat="server" /><asp:Label ID="lbPeriodOfValidity" runat="server" />
<g:TongGrid ID="SiteGrid" runat="server" />
<g:TongGrid ID="TongGridOnlineList" runat="server" OnPreRender="TongGridOnlineList_PreRender" />
<asp:Button ID="BtnDel" runat="server" />
<asp:Button ID="btnRefresh" runat="server" OnClick="Button1_Click" /><asp:Button ID="btnClose" runat="server" />
</form>
</body>
</html>
