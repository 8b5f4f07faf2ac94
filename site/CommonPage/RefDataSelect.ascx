<%@ Control Language="C#" Inherits="CommonPage_RefDataSelect" %>
<%@ Register Assembly="Stubs" Namespace="Ufida.T.EAP.WebControls.Grid" TagPrefix="ufgrid" %>
<%@ Register Assembly="Stubs" Namespace="Ufida.T.EAP.WebControls" TagPrefix="ufweb" %>
<table id="tbTreeContainer" runat="server"><tr><td id="tdTree" runat="server"><img id="imgSplit" runat="server" /></td>
<td><ufweb:RefComboBox ID="dpSearchColumnName" runat="server" /><asp:Button ID="btnSearch" runat="server" /><asp:Button ID="btnAdd" runat="server" /><asp:Button ID="btnEdit" runat="server" /><asp:Button ID="btnColumnSet" runat="server" /></td>
<td id="tdDisabled" runat="server"><asp:CheckBox ID="cbDisabled" runat="server" /><asp:CheckBox ID="cbCover1" runat="server" /></td></tr></table>
<ufgrid:TongGrid ID="sgRefSelect" runat="server" /><ufweb:DropDownComboList ID="dropDownComboList1" runat="server" /><div id="divPageItem" runat="server"></div>
<table id="tbButtons" runat="server"><tr><td id="tdContinueSelectLeftSpace" runat="server"></td><td id="tdContinueSelect" runat="server"><asp:Button ID="btnAllLoad" runat="server" /><asp:Button ID="btnSelect" runat="server" /></td>
<td id="tdButtonOKCancelSpace" runat="server"><asp:Button ID="btnOK" runat="server" /><asp:Button ID="btnCancel" runat="server" /></td></tr></table>
