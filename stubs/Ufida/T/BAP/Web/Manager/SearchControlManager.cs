// Stand-in for the platform's search panel manager (Ufida.T.BAP.Web.Manager.SearchControlManager): binds a search panel to the
// signed-in user's current plan of a search (ISearchService): the panel shows the plan's items and gives its filter.
using Ufida.T.BAP.Base;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.QueryExt.Interface;
using Ufida.T.EAP.SearchControl;

namespace Ufida.T.BAP.Web.Manager
{
    public class SearchControlManager
    {
        public SearchControlManager(SimpleSearchControl control, string searchName, SearchStyle style)
        {
            ISearchService service = (ISearchService)ServiceFactory.getService(typeof(ISearchService));
            CurrentSearchPlan = service.GetCurrentSearchPlan(searchName, style, BusinessContext.Current.UserInfo.UserID);
            control.SearchPlan = CurrentSearchPlan;
            control.SearchPlanSQLWhere = "1=1" + service.GetSearchPlanSQLWhere(CurrentSearchPlan);
        }

        public SearchPlanInfo CurrentSearchPlan { get; private set; }

        /// <summary>The filter of the signed-in user's current plan of the search.</summary>
        public static string GetSeachSql(string searchName, SearchStyle style)
        {
            ISearchService service = (ISearchService)ServiceFactory.getService(typeof(ISearchService));
            var user = BusinessContext.Current.UserInfo;
            return "1=1" + service.GetSearchPlanSQLWhere(service.GetCurrentSearchPlan(searchName, style, user == null ? null : user.UserID));
        }
    }
}
