// Stand-in for the platform's query scheme service (Ufida.T.EAP.QueryExt.Interface.ISearchService).
using System;
using System.Collections;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;

namespace Ufida.T.EAP.QueryExt.Interface
{
    public interface ISearchService
    {
        Ufida.T.EAP.QueryExt.DTO.SearchPlanInfo GetCurrentSearchPlan(string searchName, Ufida.T.EAP.QueryExt.DTO.SearchStyle style);
        Ufida.T.EAP.QueryExt.DTO.SearchPlanInfo GetCurrentSearchPlan(string searchName, Ufida.T.EAP.QueryExt.DTO.SearchStyle style, object userId);
        Ufida.T.EAP.QueryExt.DTO.SearchPlanInfo GetDefaultSearchPlan(string searchName, Ufida.T.EAP.QueryExt.DTO.SearchStyle style, object userId);
        void SetCurrentSearchPlan(Ufida.T.EAP.QueryExt.DTO.SearchPlanInfo searchPlanInfo);
        void SetCurrentSearchPlan(string searchName, Ufida.T.EAP.QueryExt.DTO.SearchStyle style, Ufida.T.EAP.QueryExt.DTO.SearchPlanInfo searchPlanInfo, object userId);
        void AddSearchPlanInfo(Ufida.T.EAP.QueryExt.DTO.SearchPlanInfo searchPlanInfo);
        void UpdateGroupItemInfo(Ufida.T.EAP.QueryExt.DTO.GroupItemInfo groupItemInfo);
        string GetSearchPlanSQLWhere(Ufida.T.EAP.QueryExt.DTO.SearchPlanInfo searchPlanInfo);
    }
}
