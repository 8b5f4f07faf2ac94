<%@ Control Language="C#" Inherits="Ufida.T.EAP.Formula.Formula_Guide" %>
<%@ Register Assembly="Stubs" Namespace="Ufida.T.EAP.WebControls" TagPrefix="uf" %>
<uf:RefComboBox ID="txtInputOrSelectCode" runat="server" />
<uf:DropDownGrid ID="rcbAccountList" runat="server" />
<asp:Panel ID="Panel1" runat="server">
<asp:ListBox ID="funcDefinitionList" runat="server" />
<textarea id="formulaBox" runat="server"></textarea>
<asp:Label ID="txtFunc" runat="server" />
<asp:Label ID="txtFuncFormat" runat="server" />
<asp:Label ID="txtDes" runat="server" />
</asp:Panel>
