<%@ Page Language="C#" Inherits="Ufida.T.ST.UI.Stock_StockTools_RestartCostingVoucher" %>
<%@ Register Assembly="Stubs" Namespace="Ufida.T.EAP.SearchControl" TagPrefix="ufsearch" %>
<%@ Register Assembly="Stubs" Namespace="Ufida.T.EAP.WebControls.Grid" TagPrefix="ufgrid" %>
<%@ Register Assembly="Stubs" Namespace="Ufida.T.EAP.WebControls" TagPrefix="ufweb" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server"><title></title></head>
<body>
<form id="form1" runat="server">
<img id="img_help" runat="server" /><ufsearch:SimpleSearchControl ID="Stock_RestartInventoryCosting" runat="server" />
<ufweb:Tab ID="tabInventoryInfo" runat="server" /><ufweb:Tab ID="tabPorductInfo" runat="server" />
<ufweb:PageView ID="tabInventoryInfoPage" runat="server"><ufgrid:TongGrid ID="TongGrid1" runat="server"><Columns>
<ufgrid:CheckBoxColumn ColumnName="isNeedAudit_b" DataField="isNeedAudit_b" /><ufgrid:TextBoxColumn DataField="warehouseCode" ReadOnly="true" />
<ufgrid:TextBoxColumn DataField="warehouseName" ReadOnly="true" /><ufgrid:TextBoxColumn DataField="warehouseID" Visible="false" />
</Columns></ufgrid:TongGrid><asp:Button ID="btUP" runat="server" /><asp:Button ID="btDown" runat="server" /></ufweb:PageView>
<div id="panel" runat="server"><ufgrid:TongGrid ID="TongGrid2" runat="server" /></div>
<asp:Button ID="btnSave" runat="server" OnClick="btnSave_Click" /><asp:Button ID="btnCancle" runat="server" />
</form>
</body>
</html>
