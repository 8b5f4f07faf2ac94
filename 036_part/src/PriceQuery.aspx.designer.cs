// The controls of site/SA/Common/PriceQuery.aspx that the page's code fills (the designer file that ASP.NET would generate from the view).
public partial class SA_Common_PriceQuery
{
    protected global::Ufida.T.EAP.WebControls.Grid.TongGrid GridDoc1;
    protected global::Ufida.T.EAP.WebControls.Grid.TongGrid GridDoc2;
    protected global::System.Web.UI.WebControls.Button OK;
    protected global::System.Web.UI.WebControls.Button Cancel;
}
