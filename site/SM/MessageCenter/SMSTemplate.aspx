<%@ Page Language="C#" Inherits="Ufida.T.SM.MessageCenter.UI.SMSTemplate" %>
<!DOCTYPE html>
<html>
<head runat="server"><title></title></head>
<body>
<form id="form1" runat="server">
<asp:Literal ID="Literal1" runat="server" /><asp:ListBox ID="lstDataItem" runat="server" />
<input id="imgVoucher" type="button" runat="server" /><asp:Literal ID="Literal24" runat="server" />
<asp:TextBox ID="txtVoucher" runat="server" TextMode="MultiLine" /><img id="Img3" runat="server" />
<asp:RequiredFieldValidator ID="RequiredFieldValidator2" runat="server" ControlToValidate="txtVoucher" />
<img id="Img1" runat="server" /><asp:CustomValidator ID="lengthvalid" runat="server" />
<input id="imgDetail" type="button" runat="server" /><asp:Literal ID="Literal2" runat="server" />
<asp:TextBox ID="txtDetail" runat="server" TextMode="MultiLine" /><img id="Img2" runat="server" />
<asp:CustomValidator ID="CustomValidator1" runat="server" />
<asp:Label ID="lblDetailSend" runat="server" /><input id="chkIsAll" type="checkbox" runat="server" /><asp:Label ID="lblDetailAll" runat="server" />
<asp:Label ID="lblDetailSendPre" runat="server" /><asp:TextBox ID="txtDetailCount" runat="server" /><asp:Label ID="lblDetailSendUnit" runat="server" />
<asp:Label ID="lblDetailNumTip" runat="server" /><asp:Label ID="lblShow" runat="server" />
<asp:Button ID="btnOK" runat="server" OnClick="btnOK_Click" /><input id="btnCancel" type="button" runat="server" />
</form>
</body>
</html>
