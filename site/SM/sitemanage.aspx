<%@ Page Language="C#" Inherits="RuntimeView" %>
<%@ Register TagPrefix="g" Namespace="Ufida.T.EAP.WebControls.Grid" Assembly="Stubs" %>
<%@ Register TagPrefix="s" Namespace="Smart.Web.UI.WebControls" Assembly="Stubs" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><title></title></head>
<body>
<form id="form1" runat="server">
<asp:Literal ID="Literal1" runat="server" /><asp:Label ID="lbPeriodOfValidity" runat="server" />
<g:TongGrid ID="SiteGrid" runat="server"><Columns>
<s:SmartGridColumn DataField="ModelType" Visible="false" /><s:SmartGridColumn DataField="ModelTitle" /><s:SmartGridColumn DataField="Sites" /><s:SmartGridColumn DataField="Comment" />
</Columns></g:TongGrid>
<g:TongGrid ID="TongGridOnlineList" runat="server" OnPreRender="TongGridOnlineList_PreRender"><Columns>
<s:SmartGridColumn DataField="AccountNum" /><s:SmartGridColumn DataField="AccountName" /><s:SmartGridColumn DataField="UserName" /><s:SmartGridColumn DataField="MachineName" />
<s:SmartGridColumn DataField="LoginedTime" /><s:SmartGridColumn DataField="LoginSysTime" /><s:SmartGridColumn DataField="SessionID" Visible="false" />
</Columns></g:TongGrid>
<asp:Button ID="BtnDel" runat="server" />
<asp:Button ID="btnRefresh" runat="server" OnClick="Button1_Click" /><asp:Button ID="btnClose" runat="server" />
</form>
</body>
</html>
