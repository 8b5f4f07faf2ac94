<%@ Page Language="C#" Inherits="ASP.DR_Member_MemberAccuracyQuery_MemberAccuracyQuery" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><title></title></head>
<body>
<form id="mqform" runat="server">
<asp:Label ID="lab_codeno" runat="server" /><asp:TextBox ID="codeno" runat="server" />
<asp:Label ID="lab_cardno" runat="server" /><asp:TextBox ID="cardno" runat="server" />
<asp:Label ID="lab_cellphoneno" runat="server" /><asp:TextBox ID="cellphone" runat="server" />
<asp:Button ID="btnReadCard" runat="server" /><asp:Button ID="btnSearch" runat="server" /><asp:Button ID="btnAdd" runat="server" />
</form>
</body>
</html>
