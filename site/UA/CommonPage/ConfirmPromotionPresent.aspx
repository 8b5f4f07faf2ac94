<%@ Page Language="C#" Inherits="UA_CommonPage_ConfirmPromotionPresent" %>
<%@ Register TagPrefix="uf" Namespace="Ufida.T.EAP.WebControls" Assembly="Stubs" %>
<%@ Register TagPrefix="ug" Namespace="Ufida.T.EAP.WebControls.Grid" Assembly="Stubs" %>
<!DOCTYPE html>
<html>
<head runat="server"><title></title></head>
<body>
<form id="form1" runat="server">
<asp:Label ID="lblStep1" runat="server" /><asp:Label ID="lblStep2" runat="server" /><asp:Label ID="lblStep3" runat="server" />
<asp:Label ID="lblInvTitle" runat="server" />
<ug:TongGrid ID="grid" runat="server" />
<uf:TabStrip ID="tabStripPresentScheme" runat="server" />
<uf:Tab ID="tabSchemeInfo" PageViewID="pvSchemeInfo" runat="server" /><uf:Tab ID="tabPresentInfo" PageViewID="pvPresentInfo" runat="server" />
<uf:MultiPage ID="multiPresentScheme" runat="server" />
<uf:PageView ID="pvSchemeInfo" runat="server"><ug:TongGrid ID="gridSchemeInfo" runat="server" /></uf:PageView>
<uf:PageView ID="pvPresentInfo" runat="server">
<asp:Label ID="lblInvCode" runat="server" /><asp:Label ID="lblPresentDetailTitle" runat="server" />
<asp:Label ID="lblMeet" runat="server" /><asp:TextBox ID="txtMeetQuantity" runat="server" />
<asp:Label ID="lblGiftQuantity" runat="server" /><asp:TextBox ID="txtPresentQuantity" runat="server" />
<asp:Label ID="lblDouble" runat="server" /><asp:CheckBox ID="chkDouble" runat="server" />
<ug:TongGrid ID="gridPresentInfo" runat="server" />
<asp:Label ID="lblSelPresentDetailTitle" runat="server" />
<ug:TongGrid ID="gridSelectPresentInfo" runat="server" />
</uf:PageView>
<uf:Calculator ID="Calculator" runat="server" />
<asp:Button ID="btnOK" runat="server" /><asp:Button ID="btnCancel" runat="server" />
</form>
</body>
</html>
