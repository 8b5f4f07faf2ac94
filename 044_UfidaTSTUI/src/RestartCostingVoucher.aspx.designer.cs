// The controls of site/Stock/StockTools/RestartCostingVoucher.aspx that the page's code uses (the designer file that ASP.NET would generate from the view).
namespace Ufida.T.ST.UI
{
    public partial class Stock_StockTools_RestartCostingVoucher
    {
        protected global::Ufida.T.EAP.SearchControl.SimpleSearchControl Stock_RestartInventoryCosting;
        protected global::Ufida.T.EAP.WebControls.Tab tabInventoryInfo;
        protected global::Ufida.T.EAP.WebControls.Tab tabPorductInfo;
        protected global::Ufida.T.EAP.WebControls.PageView tabInventoryInfoPage;
        protected global::Ufida.T.EAP.WebControls.Grid.TongGrid TongGrid1;
        protected global::Ufida.T.EAP.WebControls.Grid.TongGrid TongGrid2;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl panel;
        protected global::System.Web.UI.WebControls.Button btUP;
        protected global::System.Web.UI.WebControls.Button btDown;
        protected global::System.Web.UI.WebControls.Button btnSave;
        protected global::System.Web.UI.WebControls.Button btnCancle;
        protected global::System.Web.UI.HtmlControls.HtmlImage img_help;
    }
}
