<%@ Control Language="C#" Inherits="printservices_DoubleSelectList" %>
<asp:Panel ID="maincontainer" runat="server">
<asp:Label ID="LabelItem" runat="server" />
<asp:ListBox ID="leftList" runat="server" SelectionMode="Multiple" />
<asp:Button ID="toRight" runat="server" Text="&gt;" OnClick="toRight_Click" />
<asp:Button ID="toLeft" runat="server" Text="&lt;" OnClick="toLeft_Click" />
<asp:Button ID="toRightAll" runat="server" Text="&gt;&gt;" OnClick="toRightAll_Click" />
<asp:Button ID="toLeftAll" runat="server" Text="&lt;&lt;" OnClick="toLeftAll_Click" />
<asp:Label ID="LabelSelect" runat="server" />
<asp:ListBox ID="rightList" runat="server" SelectionMode="Multiple" />
</asp:Panel>
