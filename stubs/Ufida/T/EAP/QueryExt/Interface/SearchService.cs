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

        private static System.NotSupportedException NotKept(string member)
        {
            return new System.NotSupportedException("ISearchService." + member + " is not in the stand-in");
        }

        /// <summary>The plan as the report reads it: the same plan (its items already hold the values).</summary>
        public SearchPlanInfo FormatSearchPlan(SearchPlanInfo searchPlanInfo)
        {
            return searchPlanInfo;
        }
    }
}
