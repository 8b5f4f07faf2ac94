<%@ Page Language="C#" Inherits="Ufida.T.SM.Upgrade.LANVAVIA.VersionUpgrade" %>
<!DOCTYPE html>
<html>
<head runat="server"><title></title></head>
<body>
<form id="form1" runat="server">
<div id="directRegion" runat="server">
<input id="directRadio" type="radio" name="upgradeMode" runat="server" /><asp:Label ID="directRadioTxt" runat="server" />
<input id="cbNeedBackupAccount" type="checkbox" runat="server" /><asp:Label ID="Label1" runat="server" />
<asp:Label ID="accText" runat="server" /><asp:Label ID="accName" runat="server" />
<div id="divBackupAccountPath" runat="server"><asp:TextBox ID="txtBackupPath" runat="server" /><asp:Button ID="BtnBrowser" runat="server" /></div>
</div>
<div id="Div1" runat="server"></div>
<div id="restoreRegion" runat="server">
<input id="restoreRadio" type="radio" name="upgradeMode" runat="server" /><asp:Label ID="restoreRadioTxt" runat="server" />
<asp:TextBox ID="restorePath" runat="server" /><asp:Button ID="selectRestorePath" runat="server" />
</div>
<asp:Label ID="tips0" runat="server" /><asp:Label ID="tips1" runat="server" /><asp:Label ID="tips2" runat="server" />
<div id="ifmUpPrintTemplete" runat="server"></div>
<asp:Button ID="confirm" runat="server" OnClientClick="return false;" /><asp:Button ID="cancel" runat="server" OnClientClick="return false;" />
</form>
</body>
</html>
