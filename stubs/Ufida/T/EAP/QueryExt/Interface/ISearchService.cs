// Stand-in for the platform's query scheme service (Ufida.T.EAP.QueryExt.Interface.ISearchService).
using System;
using System.Collections;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.EAP.SystemObject;
using Ufida.T.EAP.Report.DTO;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.Privilege.DTO;
using Ufida.T.SM.MessageCenter.DTO;

namespace Ufida.T.EAP.QueryExt.Interface
{
    public interface ISearchService
    {
        public Ufida.T.EAP.QueryExt.DTO.SearchPlanInfo GetCurrentSearchPlan(string searchName, Ufida.T.EAP.QueryExt.DTO.SearchStyle style);
        public Ufida.T.EAP.QueryExt.DTO.SearchPlanInfo GetCurrentSearchPlan(string searchName, Ufida.T.EAP.QueryExt.DTO.SearchStyle style, string userId);
        public string GetSearchPlanSQLWhere(Ufida.T.EAP.QueryExt.DTO.SearchPlanInfo searchPlanInfo);
        /// <summary>The filter of the user's current plan of the search.</summary>
        string GetCurrentSearchPlanSQLWhere(string searchName, Ufida.T.EAP.QueryExt.DTO.SearchStyle style);
        public Ufida.T.EAP.QueryExt.DTO.SearchPlanInfo FormatSearchPlan(Ufida.T.EAP.QueryExt.DTO.SearchPlanInfo searchPlanInfo);
        void CopySearchInfo(string oldSearchName, string newSearchName);
        Ufida.T.EAP.QueryExt.DTO.SearchInfo GetSearchInfoByName(string searchName);
        Ufida.T.EAP.QueryExt.DTO.SearchItem GetSearchItemByFieldName(string searchName, string fieldName);
        void UpdateSearchItem(Ufida.T.EAP.QueryExt.DTO.SearchItem searchItem);
        Ufida.T.EAP.QueryExt.DTO.GroupItemInfo GetGroupInfoByID(string groupId);
        Ufida.T.EAP.QueryExt.DTO.SearchPlanInfo GetSearchPlanInfoByID(string planId);
        void UpdateSearchPlanInfo(Ufida.T.EAP.QueryExt.DTO.SearchPlanInfo searchPlanInfo, bool isCheck);
        void DeleteSearchPlanInfo(string planId);
        void SetConditionFieldVisibility(string searchName, string fieldName, bool visible);
        Ufida.T.EAP.QueryExt.DTO.SearchPlanInfo GetCurrentSearchPlan(string searchName, Ufida.T.EAP.QueryExt.DTO.SearchStyle style, object userId);
        Ufida.T.EAP.QueryExt.DTO.SearchPlanInfo GetDefaultSearchPlan(string searchName, Ufida.T.EAP.QueryExt.DTO.SearchStyle style, object userId);
        void SetCurrentSearchPlan(Ufida.T.EAP.QueryExt.DTO.SearchPlanInfo searchPlanInfo);
        void SetCurrentSearchPlan(string searchName, Ufida.T.EAP.QueryExt.DTO.SearchStyle style, Ufida.T.EAP.QueryExt.DTO.SearchPlanInfo searchPlanInfo, object userId);
        void AddSearchPlanInfo(Ufida.T.EAP.QueryExt.DTO.SearchPlanInfo searchPlanInfo);
        void UpdateGroupItemInfo(Ufida.T.EAP.QueryExt.DTO.GroupItemInfo groupItemInfo);
        string GetDTONameByRefDataSource(string refDataSource);
        string GetSearchItemIdByPlandItemId(string planItemId);
        int GetSearchItemMaxOrderBySearchName(string searchName);
        System.Collections.IList GetSearchPlanItemList(string searchPlanInfoId);
        bool IsExistPlandItem(string searchName, string searchItemId);
        void SearchPlanInfoDeleteByID(string id);
    }
}
