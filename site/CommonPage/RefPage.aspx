<%@ Page Language="C#" %>
<%-- The reference page that the references name (~/CommonPage/RefPage.aspx): a reference shown as a tree (refDisplayMode=Tree)
     in RefTreeSelect, any other in RefDataSelect (its rows, with its category tree). --%>
<script runat="server">
    protected void Page_Init(object sender, EventArgs e)
    {
        refControl.Controls.Add(LoadControl(string.Equals(Request.QueryString["refDisplayMode"], "Tree", StringComparison.OrdinalIgnoreCase) ? "RefTreeSelect.ascx" : "RefDataSelect.ascx"));
    }
</script>
<!DOCTYPE html>
<html>
<head runat="server"><title></title></head>
<body><form id="form1" runat="server"><asp:PlaceHolder ID="refControl" runat="server" /></form></body>
</html>
