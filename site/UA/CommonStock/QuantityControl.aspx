<%@ Page Language="C#" Inherits="UA_CommonStock_QuantityControl" %>
<%@ Register Assembly="Stubs" Namespace="Ufida.T.EAP.WebControls.Grid" TagPrefix="ufgrid" %>
<%@ Register Assembly="Stubs" Namespace="Ufida.T.EAP.WebControls" TagPrefix="ufweb" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><title></title></head>
<body>
<form id="form1" runat="server">
<ufweb:TabStrip ID="RadTabStrip1" runat="server" /><ufweb:Tab ID="tab1" runat="server" /><ufweb:Tab ID="tab2" runat="server" /><ufweb:Tab ID="tab3" runat="server" /><ufweb:Tab ID="tab4" runat="server" /><ufweb:Tab ID="tab5" runat="server" />
<asp:Label ID="Label1" runat="server" />
<ufweb:MultiPage ID="RadMultiPage1" runat="server" />
<ufweb:PageView ID="PageView1" runat="server"><ufgrid:TongGrid ID="TongGrid1" runat="server" /></ufweb:PageView>
<ufweb:PageView ID="PageView2" runat="server"><ufgrid:TongGrid ID="TongGrid2" runat="server" /></ufweb:PageView>
<ufweb:PageView ID="PageView3" runat="server"><ufgrid:TongGrid ID="TongGrid3" runat="server" /></ufweb:PageView>
<ufweb:PageView ID="PageView4" runat="server"><ufgrid:TongGrid ID="TongGrid4" runat="server" /></ufweb:PageView>
<ufweb:PageView ID="PageView5" runat="server"><ufgrid:TongGrid ID="TongGrid5" runat="server" /></ufweb:PageView>
<asp:LinkButton ID="LinkButton1" runat="server" /><asp:LinkButton ID="LinkButton2" runat="server" /><asp:LinkButton ID="LinkButton3" runat="server" /><asp:LinkButton ID="LinkButton4" runat="server" /><asp:LinkButton ID="LinkButton5" runat="server" />
<asp:Button ID="butQuantity" runat="server" /><asp:Label ID="Label2" runat="server" /><asp:Label ID="Label3" runat="server" />
<asp:CheckBox ID="chkIsDelete" runat="server" /><asp:Label ID="IsDelete" runat="server" /><asp:Label ID="pwd" runat="server" /><asp:TextBox ID="TextBox1" runat="server" />
<asp:Label ID="OnlineTip" runat="server" /><asp:Button ID="btnOK" runat="server" /><asp:Button ID="btnCancel" runat="server" />
</form>
</body>
</html>
