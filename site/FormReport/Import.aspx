<%@ Page Language="C#" Inherits="Ufida.T.EAP.FormReport.UI.FormReport_Import" %>
<!DOCTYPE html>
<html>
<head><title></title></head>
<body>
<form id="form1" runat="server" enctype="multipart/form-data">
<asp:FileUpload ID="UploadTemplate" runat="server" />
<asp:Button ID="Button1" runat="server" OnClick="Button1_Click" />
<asp:Label ID="Label1" runat="server" />
</form>
</body>
</html>
