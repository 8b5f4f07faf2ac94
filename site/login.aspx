<%@ Page Language="C#" Inherits="Ufida.T.SM.Login.LANVAVIA.Login" EnableViewState="false" %>
<!DOCTYPE html>
<html>
<head><title>登录</title></head>
<body>
<form method="post" action="login.aspx">
账套 <input type="text" name="account" /><br />
用户 <input type="text" name="userName" /><br />
密码 <input type="password" name="password" /><br />
日期 <input type="text" name="loginDate" id="loginDate" runat="server" /><br />
<input type="submit" value="登录" /> <span id="message" runat="server"></span>
</form>
</body>
</html>
