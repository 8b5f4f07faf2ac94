// Stand-in implementation of the workflow audit service: a task waiting on a user is a row of eap_wftask with handled = 0.
namespace Ufida.T.EAP.WF.Interface
{
    public class WFAuditService : IWFAuditService
    {
        public bool CheckHasUnHandledWFTasksByUserID(string userId)
        {
            Ufida.T.EAP.Dal.DBSession session = Ufida.T.EAP.Dal.DBSessionFactory.getDBSession();
            session.addParamenter("@userid", userId ?? "");
            return session.getCount("eap_wftask", "lower(userid) = lower(@userid) and handled = 0") > 0;
        }

        /// <summary>Whether tasks of the document type (eap_wftask.bizcode) are not handled yet.</summary>
        public bool CheckHasUnHandledWFTasksByBizCode(string bizCode)
        {
            Ufida.T.EAP.Dal.DBSession session = Ufida.T.EAP.Dal.DBSessionFactory.getDBSession();
            session.addParamenter("@bizcode", bizCode ?? "");
            return session.getCount("eap_wftask", "bizcode = @bizcode and handled = 0") > 0;
        }

        /// <summary>A document type has a process under way while one of its tasks is not handled.</summary>
        public bool CheckHasInProcess(string bizCode)
        {
            return CheckHasUnHandledWFTasksByBizCode(bizCode);
        }

        /// <summary>Removes the tasks of the document type not handled (and with them what was submitted to approval).</summary>
        public bool ClearUnHandledTaskAndSubmitLogs(string bizCode)
        {
            Ufida.T.EAP.Dal.DBSession session = Ufida.T.EAP.Dal.DBSessionFactory.getDBSession();
            session.addParamenter("@bizcode", bizCode ?? "");
            session.executeNonQuery("delete from eap_wftask where bizcode = @bizcode and handled = 0");
            return true;
        }

        /// <summary>The text of a condition plan (a search plan, ISearchService): "title: value" or "title: from - to" for each
        /// item with a value, joined by "; "; empty for an unknown plan.</summary>
        public string GetConditionDescription(string planID)
        {
            var search = (Ufida.T.EAP.QueryExt.Interface.ISearchService)Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(Ufida.T.EAP.QueryExt.Interface.ISearchService));
            Ufida.T.EAP.QueryExt.DTO.SearchPlanInfo plan = search.GetSearchPlanInfoByID(planID);
            var conditions = new System.Collections.Generic.List<string>();
            if (plan != null)
                foreach (Ufida.T.EAP.QueryExt.DTO.SearchPlanItem item in plan.SearchPlanItems)
                {
                    string begin = string.IsNullOrEmpty(item.BeginText) ? item.BeginValue : item.BeginText, end = string.IsNullOrEmpty(item.EndText) ? item.EndValue : item.EndText;
                    if (!string.IsNullOrEmpty(begin) || !string.IsNullOrEmpty(end))
                        conditions.Add(item.SearchItem.FieldTitle + ": " + (string.IsNullOrEmpty(end) ? begin : begin + " - " + end));
                }
            return string.Join("; ", conditions);
        }
    }
}
