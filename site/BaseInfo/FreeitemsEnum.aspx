<%@ Page Language="C#" Inherits="Ufida.T.AA.UI.FreeitemsEnum" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><title></title></head>
<body>
<form id="form1" runat="server">
<asp:ListBox ID="ListBox_left" runat="server" /><asp:ListBox ID="ListBox_right" runat="server" />
<asp:Button ID="Button1" runat="server" OnClick="Button1_Click" /><asp:Button ID="Button2" runat="server" /><asp:Button ID="Button0" runat="server" OnClick="OnClickEnumAdd" />
<asp:HiddenField ID="HiddenField1" runat="server" /><asp:HiddenField ID="HiddenField2" runat="server" /><div id="hiddenScript" runat="server"></div>
</form>
</body>
</html>
