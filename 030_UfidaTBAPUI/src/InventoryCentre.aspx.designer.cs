// The controls of site/BaseInfo/InventoryCentre.aspx that the view's code uses (the designer file that ASP.NET would generate from the view).
namespace Ufida.T.BAP.UI
{
    public partial class InventoryCentre
    {
        protected global::System.Web.UI.WebControls.Label Direction;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl divSearch;
        protected global::System.Web.UI.HtmlControls.HtmlGenericControl voucherContainer;
        protected global::System.Web.UI.WebControls.Literal BizInfoLabel;
    }
}
