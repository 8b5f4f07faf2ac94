<%@ Control Language="C#" Inherits="CommonPage_RefTreeSelect" %>
<table id="tbTreeSlect" runat="server"><tr><td></td></tr></table>
<asp:CheckBox ID="cbCover" runat="server" /><asp:Button ID="btnSelect" runat="server" /><asp:Button ID="btnCancel" runat="server" />
