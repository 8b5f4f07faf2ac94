<%@ Page Language="C#" Inherits="CommonPage_CardDesigner_RefFreeEnumItemEdit" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><title></title></head>
<body>
<form id="form1" runat="server">
<input id="rtbCode" type="text" runat="server" /><input id="rtbName" type="text" runat="server" />
<asp:Button ID="btnAdd" runat="server" OnClick="btnAdd_Click" /><asp:Button ID="btnSave" runat="server" OnClick="btnSave_Click" />
<div id="saveRes" style="display:none"></div>
<script type="text/javascript">var newItem = { id: '<%= HttpUtility.JavaScriptStringEncode(strID) %>', code: '<%= HttpUtility.JavaScriptStringEncode(strCode) %>', name: '<%= HttpUtility.JavaScriptStringEncode(strName) %>' }; <%= strLoadJavaScript %></script>
</form>
</body>
</html>
