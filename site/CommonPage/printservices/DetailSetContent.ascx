<%@ Control Language="C#" Inherits="DetailSetContent" %>
<asp:RadioButton ID="RowsAdaptive" runat="server" GroupName="Rows" Checked="true" />
<asp:CheckBox ID="FillBlankRow" runat="server" />
<asp:RadioButton ID="RowsFixed" runat="server" GroupName="Rows" />
<asp:Label ID="Label1" runat="server" />
<asp:TextBox ID="FixRows" runat="server" />
<asp:CheckBox ID="PrintTotal" runat="server" />
<asp:CheckBox ID="PrintPageSubTotal" runat="server" />
<asp:CheckBox ID="PrintPageTotal" runat="server" />
<asp:CheckBox ID="PrintPaging" runat="server" Visible="false" />
