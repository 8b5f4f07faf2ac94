<%@ Page Language="C#" Inherits="RestoreChoose" %>
<%@ Register Assembly="Stubs" Namespace="Ufida.T.EAP.WebControls.Grid" TagPrefix="ufgrid" %>
<%@ Register Assembly="Stubs" Namespace="Ufida.T.EAP.WebControls" TagPrefix="ufweb" %>
<%@ Register Assembly="Stubs" Namespace="Smart.Web.UI.WebControls" TagPrefix="s" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><title></title></head>
<body>
<form id="form1" runat="server">
<asp:Label ID="Label4" runat="server" /><ufweb:DropDownComboList ID="ddlAccount" runat="server" />
<asp:RadioButton ID="RButtNew" runat="server" GroupName="restore" /><asp:RadioButton ID="rdoCoverAccount" runat="server" GroupName="restore" />
<asp:Panel ID="PanelRestoreNew" runat="server"><asp:TextBox ID="TxtBoxCode" runat="server" /><asp:TextBox ID="TxtBoxName" runat="server" /></asp:Panel>
<asp:FileUpload ID="RadUpload1" runat="server" /><asp:FileUpload ID="fuFile" runat="server" /><asp:HiddenField ID="HiddenFileName" runat="server" /><asp:HiddenField ID="txtValue" runat="server" />
<ufgrid:TongGrid ID="RestorePlanGrid" runat="server" ShowRowCheckBox="true"><Columns>
<s:SmartGridColumn DataField="cAcc_Name" /><s:SmartGridColumn DataField="BackName" /><s:SmartGridColumn DataField="backDate" /><s:SmartGridColumn DataField="BackPath" />
<s:SmartGridColumn DataField="Remark" /><ufgrid:LinkColumn DataField="ImageButton" />
</Columns></ufgrid:TongGrid>
<input type="radio" name="hiddenType" value="Server" checked="checked" /><input type="radio" name="hiddenType" value="Client" /><input type="submit" value="OK" />
</form>
</body>
</html>
