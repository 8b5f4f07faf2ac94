/*
 * Keeps per-session caches of search plans, keyed by plan ID, in two ASP.NET session entries:
 * "WFSearchPlans" for the latest cached copy of each plan and "DefaultWFSearchPlans" for the first
 * copy cached. Each instance loads both dictionaries from the session when it is constructed.
 * After a change, it writes the dictionary back to the session. Lookups take a lowercased ID and
 * compare keys exactly. ClearSession drops both entries, so the next instance starts with empty
 * dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.QueryExt.DTO;

public class WFSessionMsg
{
    /// <summary>
    /// 保存方案中的默认搜索计划<br></br>
    /// 键：方案ID，值：搜索计划
    /// </summary>
    private Dictionary<string, SearchPlanInfo> id_DefaultSearchPlanDic = new Dictionary<string, SearchPlanInfo>();

    /// <summary>
    /// Requires HttpContext.Current and its Session to be available. If a session entry holds
    /// something other than this dictionary type, the `as` cast leaves the field null.
    /// </summary>
    public WFSessionMsg()
    {
        if (HttpContext.Current.Session["DefaultWFSearchPlans"] != null)
        {
            id_DefaultSearchPlanDic = HttpContext.Current.Session["DefaultWFSearchPlans"] as Dictionary<string, SearchPlanInfo>;
        }

        if (HttpContext.Current.Session["WFSearchPlans"] != null)
        {
            id_searchPlanDic = HttpContext.Current.Session["WFSearchPlans"] as Dictionary<string, SearchPlanInfo>;
        }
    }

    public void AddDefaultSearchPlan(SearchPlanInfo searchPlan)
    {
       // The existence check uses the lowercased ID, but the entry is stored under ID.ToString().
       // Once a default is present, later calls leave it unchanged and do not write to the
       // session.
       string planID = searchPlan.ID.ToString().ToLower();
       if (!this.CheckHasExistDefaultSearchPlan(planID))
       {
           id_DefaultSearchPlanDic.Add(searchPlan.ID.ToString(), searchPlan);
           HttpContext.Current.Session["DefaultWFSearchPlans"] = id_DefaultSearchPlanDic;
       }
    }

    /// <summary>
    /// 保存方案中的搜索计划<br></br>
    /// 键：方案ID，值：搜索计划
    /// </summary>
    private Dictionary<string, SearchPlanInfo> id_searchPlanDic = new Dictionary<string, SearchPlanInfo>();
     
    /// <summary>
    /// 重构了已经修改后的搜索计划并添加到Session
    /// </summary>
    public void AddSearchPlan(SearchPlanInfo searchPlan)
    {
        string planID = searchPlan.ID.ToString().ToLower();
        if (!this.CheckHasExistSearchPlan(planID))
        {
            id_searchPlanDic.Add(searchPlan.ID.ToString(), searchPlan);
        }
        else
        {
            // An existing entry is overwritten under the lowercased key, so the newest copy
            // replaces the earlier one.
            id_searchPlanDic[planID] = searchPlan;
        }

        HttpContext.Current.Session["WFSearchPlans"] = id_searchPlanDic;
    }

    public bool CheckHasExistDefaultSearchPlan(string planID)
    {
        // This is a linear scan with ordinal, case-sensitive equality. For example, "ABC" does not
        // match a stored key "abc".
        if ((from p in id_DefaultSearchPlanDic.Keys where p == planID select p).Contains(planID))
        {
            return true;
        }
        return false;
    }

    public bool CheckHasExistSearchPlan(string planID)
    {
        if ((from p in id_searchPlanDic.Keys where p == planID select p).Contains(planID))
        {
            return true;
        }
        return false;
    }

    public SearchPlanInfo GetDefaultSearchPlan(string planID)
    {
        // Lowercasing a null planID throws before the lookup runs. A missing plan returns null
        // rather than throwing.
        string lowPlanID = planID.ToLower();
        if (!this.CheckHasExistDefaultSearchPlan(lowPlanID))
        {
            return null;
        }
        return id_DefaultSearchPlanDic[lowPlanID];
    }

    public SearchPlanInfo GetSearchPlan(string planID)
    {
        string lowPlanID = planID.ToLower();
        if (!this.CheckHasExistSearchPlan(lowPlanID))
        {
            return null;
        }
        return id_searchPlanDic[lowPlanID];
    }

    public List<SearchPlanInfo> GetCachedDefaultSearchPlans()
    {
        // Returns a new list, so the caller can iterate over it while the session cache is cleared
        // or changed.
        List<SearchPlanInfo> list = new List<SearchPlanInfo>();

        foreach (SearchPlanInfo item in id_DefaultSearchPlanDic.Values)
        {
            list.Add(item);
        }

        return list;
    }

    public void ClearSession()
    {
        // Only the session entries are removed. This instance's dictionaries keep their contents
        // until it is discarded.
        HttpContext.Current.Session.Remove("WFSearchPlans");
        HttpContext.Current.Session.Remove("DefaultWFSearchPlans");
    }
}
