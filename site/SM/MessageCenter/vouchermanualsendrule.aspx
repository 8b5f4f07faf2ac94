<%@ Page Language="C#" Inherits="Ufida.T.SM.MessageCenter.UI.VoucherManualSendRule" %>
<%@ Register Assembly="Stubs" Namespace="Ufida.T.EAP.WebControls" TagPrefix="ufweb" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><title></title></head>
<body>
<form id="form2010" runat="server">
<fieldset id="Fieldset1" runat="server"><asp:Literal ID="Literal1" runat="server" /><asp:Literal ID="Literal2" runat="server" />
<asp:RadioButtonList ID="rdoSendTime" runat="server" /></fieldset>
<fieldset id="fieldset_AccRecievers" runat="server"><asp:Literal ID="Literal5" runat="server" />
<asp:CheckBoxList ID="chkAssociateReceiver" runat="server" /></fieldset>
<asp:Literal ID="Literal7" runat="server" /><div id="divOtherReceiver" runat="server"><textarea name="OtherReceivers"></textarea></div>
<asp:Literal ID="Literal8" runat="server" /><asp:CheckBox ID="chkSMS" runat="server" /><asp:Literal ID="Literal9" runat="server" />
<input id="btnSetSMSTemplate" type="button" runat="server" disabled="disabled" />
<asp:CheckBox ID="chkMail" runat="server" /><asp:Literal ID="Literal11" runat="server" />
<asp:CheckBox ID="chkInterMessage" runat="server" /><asp:Literal ID="Literal12" runat="server" /><asp:Literal ID="Literal13" runat="server" />
<ufweb:RefComboBox ID="rcbPriority" runat="server" />
<asp:CheckBox ID="chkSns" runat="server" /><asp:Literal ID="Literal20" runat="server" /><asp:Literal ID="Literal15" runat="server" />
<ufweb:RefComboBox ID="rcbSentTemplate" runat="server" /><asp:Literal ID="Literal16" runat="server" /><asp:Literal ID="Literal3" runat="server" />
<ufweb:DropDownComboList ID="DropDownComboList1" runat="server" />
<asp:Button ID="btnOK" runat="server" OnClick="btnOK_Click" /><input id="btnCancel" type="button" runat="server" />
<asp:HiddenField ID="hidAttachment" runat="server" /><asp:HiddenField ID="hidSendOption" runat="server" />
<asp:HiddenField ID="dtoState" runat="server" /><asp:HiddenField ID="hidWFRuleID" runat="server" />
<asp:Label ID="lblShow" runat="server" />
</form>
</body>
</html>
