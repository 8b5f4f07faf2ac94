<%@ Page Language="C#" Inherits="Ufida.T.BAP.Web.MVC.ControllerPage" %>
<!DOCTYPE html>
<html>
<head runat="server"><title>标准库</title></head>
<body>
<form id="form1" runat="server">
<asp:Label ID="lblserver" runat="server" Text="服务器" /><asp:TextBox ID="txtserver" runat="server" />
<asp:Label ID="lblusername" runat="server" Text="用户" /><asp:TextBox ID="txtusername" runat="server" />
<asp:Label ID="lblpwd" runat="server" Text="密码" /><asp:TextBox ID="txtpwd" runat="server" TextMode="Password" />
<asp:Button ID="btnconn" runat="server" Text="连接" />
<asp:Label ID="lbldb" runat="server" Text="标准库" /><asp:DropDownList ID="ddldb" runat="server" />
<asp:Button ID="btnok" runat="server" Text="保存" /><asp:Button ID="btnexportdiffsql" runat="server" Text="导出差异" />
<asp:Label ID="lblstatus" runat="server" />
</form>
</body>
</html>
