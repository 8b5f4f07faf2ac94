<%@ Control Language="C#" Inherits="Ufida.T.EAP.Formula.Formula_Guide" %>
<%@ Register Assembly="Stubs" Namespace="Ufida.T.EAP.WebControls" TagPrefix="uf" %>
<% GetFuncDefinitionList(); %>
<script type="text/javascript">
var funcTypeXml = '<%= HttpUtility.JavaScriptStringEncode(FuncTypeXML) %>';
var funcListJson = <%= string.IsNullOrEmpty(funcListJson) ? "null" : funcListJson %>;
var __DefalutSelFormula = '<%= HttpUtility.JavaScriptStringEncode(__DefalutSelFormula) %>';
var _NodeList = '<%= HttpUtility.JavaScriptStringEncode(_NodeList) %>';
</script>
<uf:RefComboBox ID="txtInputOrSelectCode" runat="server" />
<uf:DropDownGrid ID="rcbAccountList" runat="server" />
<asp:Panel ID="Panel1" runat="server">
<span><%= title97 %></span> <span><%= title1004 %></span>
<asp:ListBox ID="funcDefinitionList" runat="server" />
<textarea id="formulaBox" runat="server"></textarea>
<asp:Label ID="txtFunc" runat="server" /> <span id="lblFunc"><%= HttpUtility.HtmlEncode(lblFunc) %></span>
<asp:Label ID="txtFuncFormat" runat="server" /> <span id="lblFuncFormat"><%= HttpUtility.HtmlEncode(lblFuncFormat) %></span>
<asp:Label ID="txtDes" runat="server" /> <span id="lblDes"><%= HttpUtility.HtmlEncode(lblDes) %></span>
<span><%= title101 %></span> <span id="lblExample"><%= HttpUtility.HtmlEncode(lblExample) %></span>
</asp:Panel>
