// Stand-in for the platform's search plan service (implements Ufida.T.EAP.QueryExt.Interface.ISearchService): the
// current plan of a search (report or list) per user, kept in memory; a search with no plan gets an empty one.
using System.Collections.Generic;
using System.Text;
using Ufida.T.EAP.QueryExt.DTO;

namespace Ufida.T.EAP.QueryExt.Interface
{
    public class SearchService : ISearchService
    {
        private static readonly Dictionary<string, SearchPlanInfo> plans = new Dictionary<string, SearchPlanInfo>();

        private static string Key(string searchName, object userId)
        {
            return (searchName ?? "").ToLowerInvariant() + "|" + userId;
        }

        public SearchPlanInfo GetCurrentSearchPlan(string searchName, SearchStyle style)
        {
            return GetCurrentSearchPlan(searchName, style, null);
        }

        public SearchPlanInfo GetCurrentSearchPlan(string searchName, SearchStyle style, string userId)
        {
            return GetCurrentSearchPlan(searchName, style, (object)userId);
        }

        public SearchPlanInfo GetCurrentSearchPlan(string searchName, SearchStyle style, object userId)
        {
            SearchPlanInfo plan;
            lock (plans)
            {
                if (plans.TryGetValue(Key(searchName, userId), out plan) || plans.TryGetValue(Key(searchName, null), out plan))
                    return plan;
            }
            return new SearchPlanInfo { Name = searchName };
        }

        public SearchPlanInfo GetDefaultSearchPlan(string searchName, SearchStyle style, object userId)
        {
            return GetCurrentSearchPlan(searchName, style, userId);
        }

        public void SetCurrentSearchPlan(SearchPlanInfo searchPlanInfo)
        {
            SetCurrentSearchPlan(searchPlanInfo.Name, SearchStyle.None, searchPlanInfo, null);
        }

        public void SetCurrentSearchPlan(string searchName, SearchStyle style, SearchPlanInfo searchPlanInfo, object userId)
        {
            lock (plans)
                plans[Key(searchName, userId)] = searchPlanInfo;
        }

        public void AddSearchPlanInfo(SearchPlanInfo searchPlanInfo)
        {
            SetCurrentSearchPlan(searchPlanInfo);
        }

        public void UpdateSearchPlanInfo(SearchPlanInfo searchPlanInfo, bool isCheck)
        {
            SetCurrentSearchPlan(searchPlanInfo);
        }

        /// <summary>Forgets the plans of that id.</summary>
        public void DeleteSearchPlanInfo(string planId)
        {
            lock (plans)
                foreach (var entry in new List<KeyValuePair<string, SearchPlanInfo>>(plans))
                    if (string.Equals(System.Convert.ToString(entry.Value.ID), planId, System.StringComparison.OrdinalIgnoreCase))
                        plans.Remove(entry.Key);
        }

        /// <summary>The group items live in the plan the caller holds; nothing else keeps them here.</summary>
        public void UpdateGroupItemInfo(GroupItemInfo groupItemInfo)
        {
        }

        /// <summary>" and field = 'v'" (or a range) for each item of the plan that names a column and has a value.</summary>
        public string GetSearchPlanSQLWhere(SearchPlanInfo searchPlanInfo)
        {
            var sb = new StringBuilder();
            foreach (SearchPlanItem item in searchPlanInfo.SearchPlanItems)
            {
                if (string.IsNullOrEmpty(item.FieldName) || item.FieldName.IndexOf('.') < 0)
                    continue;
                if (!string.IsNullOrEmpty(item.BeginValue) && !string.IsNullOrEmpty(item.EndValue))
                    sb.Append(" and " + item.FieldName + " >= " + Quote(item.BeginValue) + " and " + item.FieldName + " <= " + Quote(item.EndValue));
                else if (!string.IsNullOrEmpty(item.BeginValue))
                    sb.Append(" and " + item.FieldName + " = " + Quote(item.BeginValue));
            }
            return sb.ToString();
        }

        private static string Quote(string value)
        {
            return "'" + value.Replace("'", "''") + "'";
        }

        // The IDE's calls (088): the stand-in keeps no query schemes of its own for these, so they are refused.
        public void CopySearchInfo(string oldSearchName, string newSearchName) { throw NotKept("CopySearchInfo"); }
        public SearchInfo GetSearchInfoByName(string searchName) { throw NotKept("GetSearchInfoByName"); }
        public SearchItem GetSearchItemByFieldName(string searchName, string fieldName) { throw NotKept("GetSearchItemByFieldName"); }
        public void UpdateSearchItem(SearchItem searchItem) { throw NotKept("UpdateSearchItem"); }
        public GroupItemInfo GetGroupInfoByID(string groupId) { throw NotKept("GetGroupInfoByID"); }
        public SearchPlanInfo GetSearchPlanInfoByID(string planId) { throw NotKept("GetSearchPlanInfoByID"); }

        // The IDE designer's calls (089) on the query schemes it keeps (eap_search*_ext).
        /// <summary>The DTO name of a full DTO type name (the part after the last dot).</summary>
        public string GetDTONameByRefDataSource(string refDataSource)
        {
            return refDataSource.Substring(refDataSource.LastIndexOf('.') + 1);
        }

        public string GetSearchItemIdByPlandItemId(string planItemId)
        {
            var session = Ufida.T.EAP.Dal.DBSessionFactory.getDBSession();
            session.addParamenter("id", planItemId);
            return System.Convert.ToString(session.findValue("select searchitemid from eap_searchplanitem_ext where id=@id"));
        }

        public int GetSearchItemMaxOrderBySearchName(string searchName)
        {
            var session = Ufida.T.EAP.Dal.DBSessionFactory.getDBSession();
            session.addParamenter("name", searchName);
            object max = session.findValue("select max(i.ordernum) from eap_searchitem_ext i join eap_searchinfo_ext s on s.id=i.searchid where s.name=@name");
            return max == null || max == System.DBNull.Value ? 0 : System.Convert.ToInt32(max);
        }

        public bool IsExistPlandItem(string searchName, string searchItemId)
        {
            var session = Ufida.T.EAP.Dal.DBSessionFactory.getDBSession();
            session.addParamenter("name", searchName);
            session.addParamenter("item", searchItemId);
            return System.Convert.ToInt32(session.findValue("select count(*) from eap_searchplanitem_ext pi join eap_searchplaninfo_ext p on p.id=pi.planid join eap_searchinfo_ext s on s.id=p.searchid where s.name=@name and pi.searchitemid=@item")) > 0;
        }

        public void SearchPlanInfoDeleteByID(string id)
        {
            var session = Ufida.T.EAP.Dal.DBSessionFactory.getDBSession();
            session.addParamenter("id", id);
            session.executeNonQuery("delete from eap_searchplanitem_ext where id=@id or searchitemid=@id");
        }

        public System.Collections.IList GetSearchPlanItemList(string searchPlanInfoId) { throw NotKept("GetSearchPlanItemList"); }

        private static System.NotSupportedException NotKept(string member)
        {
            return new System.NotSupportedException("ISearchService." + member + " is not in the stand-in");
        }

        /// <summary>The plan as the report reads it: the same plan (its items already hold the values).</summary>
        public SearchPlanInfo FormatSearchPlan(SearchPlanInfo searchPlanInfo)
        {
            return searchPlanInfo;
        }

        public string GetCurrentSearchPlanSQLWhere(string searchName, SearchStyle style)
        {
            SearchPlanInfo plan = GetCurrentSearchPlan(searchName, style, Ufida.T.BAP.Base.Util.LoginInfoHelper.GetUserID());
            return plan == null ? "" : GetSearchPlanSQLWhere(plan);
        }

        /// <summary>Whether each condition field of each search is shown, as last set.</summary>
        public static readonly System.Collections.Concurrent.ConcurrentDictionary<string, bool> ConditionFieldVisibility = new System.Collections.Concurrent.ConcurrentDictionary<string, bool>();

        public void SetConditionFieldVisibility(string searchName, string fieldName, bool visible)
        {
            ConditionFieldVisibility[searchName + "/" + fieldName] = visible;
        }
    }
}
