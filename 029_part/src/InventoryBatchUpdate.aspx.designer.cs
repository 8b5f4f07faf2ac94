// The controls of site/BaseInfo/InventoryBatchUpdate.aspx that the page's code uses (the designer file that ASP.NET would generate from the view).
public partial class BaseInfo_InventoryBatchUpdate
{
    protected global::Ufida.T.EAP.Voucher.WebComponent.WebVoucher WebVoucher1;
    protected global::System.Web.UI.WebControls.Button SimpleSearchButton;
    protected global::System.Web.UI.WebControls.Button CancelButton;
}
