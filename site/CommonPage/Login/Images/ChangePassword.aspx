<%@ Page Language="C#" Inherits="CommonPage_Login_Images_ChangePassword" %>
<%@ Register TagPrefix="uc" TagName="RefStyleSheet" Src="~/CommonPage/RefStyleSheet.ascx" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><title></title></head>
<body>
<form id="form1" runat="server">
<uc:RefStyleSheet ID="RefStyleSheet1" runat="server" />
<asp:TextBox ID="tbOldPassword" runat="server" TextMode="Password" />
<asp:TextBox ID="tbNewPassword" runat="server" TextMode="Password" />
<asp:TextBox ID="tbConfirmPassword" runat="server" TextMode="Password" />
<asp:RequiredFieldValidator ID="rfvNewPassword" runat="server" ControlToValidate="tbNewPassword" />
<asp:RequiredFieldValidator ID="rfvConfirmPassword" runat="server" ControlToValidate="tbConfirmPassword" />
<asp:CompareValidator ID="CompareValidator1" runat="server" ControlToValidate="tbConfirmPassword" ControlToCompare="tbNewPassword" />
<asp:CustomValidator ID="CustomValidator1" runat="server" />
<asp:CustomValidator ID="CustomValidator2" runat="server" />
<asp:CustomValidator ID="CustomValidator3" runat="server" />
<asp:CustomValidator ID="CustomValidator4" runat="server" />
<input id="Button1" type="button" runat="server" />
<input id="Button2" type="button" runat="server" />
</form>
</body>
</html>
