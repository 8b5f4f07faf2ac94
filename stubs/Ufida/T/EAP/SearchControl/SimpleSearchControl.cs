// Stand-in for the platform's simple search panel (Ufida.T.EAP.SearchControl.SimpleSearchControl): the filter its search plan makes.
using System.Web.UI.WebControls;

namespace Ufida.T.EAP.SearchControl
{
    public class SimpleSearchControl : SearchPlanControl
    {
        /// <summary>The plan's filter as a SQL condition ("1=1" and one condition an item with a value).</summary>
        public string SearchPlanSQLWhere { get; set; }

        /// <summary>Takes the user's current plan of that search (the search service's) and its filter.</summary>
        public void LoadSearchPlan(string searchName, Ufida.T.EAP.QueryExt.DTO.SearchStyle style)
        {
            var service = (Ufida.T.EAP.QueryExt.Interface.ISearchService)Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(Ufida.T.EAP.QueryExt.Interface.ISearchService));
            Ufida.T.EAP.QueryExt.DTO.SearchPlanInfo plan = service.GetCurrentSearchPlan(searchName, style, Ufida.T.BAP.Base.Util.LoginInfoHelper.GetUserID());
            SearchPlanSQLWhere = plan == null ? "" : service.GetSearchPlanSQLWhere(plan);
        }
    }
}
