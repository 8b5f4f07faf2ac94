/*
 * Serves search plans and the search-info rows they are built on. The read methods build SQL over
 * EAP_SearchInfo_Ext and EAP_SearchItem_Ext and run it on a session from DBSessionFactory. Create
 * and Update normalise a plan before handing it to the base class: they map style names to numeric
 * codes, stamp the plan ID onto every item, and copy the linked search info's Name. Every value
 * put into SQL text goes through EscapeSql first.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using Ufida.T.IDE.Interface;
using Ufida.T.IDE.BE;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Data;

namespace Ufida.T.IDE.BP
{
/// <summary>
/// 查询方案BP
/// </summary>
public class SearchPlanInfoBP : BusinessEntityBpBase<SearchPlanInfoBE, SearchPlanInfoAA>, ISearchPlanInfoService
		{
		
		/// <summary>
		/// An empty or null parentCode returns the top-level rows (EndGrade 0). Otherwise it
		/// returns leaf rows (EndGrade 1) whose SearchType matches that of the row with ID
		/// parentCode. Both results are ordered by SearchType.
		/// </summary>
		public UFTable FindTableByParent(string selectedFields,string parentCode)
        {
				string strWhere = "";

                DBSession dbServer = DBSessionFactory.getDBSession();

				if (string.IsNullOrEmpty(parentCode))
				{
					strWhere = " EndGrade = 0 ";
				}
                else
                {
					strWhere = "SearchType IN (select SearchType from EAP_SearchInfo_Ext where ID = '" + EscapeSql(parentCode) + "') and EndGrade = 1 ";
                }
                return dbServer.findTable(string.Format("select ID,Code,Title,EndGrade,SearchType  from EAP_SearchInfo_Ext where {1} order by [SearchType]", string.IsNullOrEmpty(selectedFields) ? "*" : selectedFields, strWhere));
		}

		/// <summary>
		/// Returns at most one Id row for the search info whose Name matches exactly.
		/// </summary>
		public UFTable FindIdByName(string SearchName)
		{
				string strWhere = " where Name = '"+EscapeSql(SearchName)+"'";

                DBSession dbServer = DBSessionFactory.getDBSession();
                return dbServer.findTable(string.Format("select top 1 Id from EAP_SearchInfo_Ext " + strWhere));
		}
		/// <summary>
		/// Matches the field title only within the search info given by strId, so the same title
		/// under another search info is not found.
		/// </summary>
		public UFTable FindBodyIdByName(string strTitle, string strId)
		{
			string strWhere = "where FieldTitle = '" + EscapeSql(strTitle) + "' and SearchId = '" + EscapeSql(strId) + "'";

			DBSession dbServer = DBSessionFactory.getDBSession();
			return dbServer.findTable(string.Format("select top 1 Id from EAP_SearchItem_Ext " + strWhere ));
		}

        public override void Create(SearchPlanInfoAA dto)
        {
            // An unknown or null style name falls back to code 1 and its name is rewritten to
            // match, so code and name never disagree. For example, "高级查询" gives 2 and "abc" gives
            // 1 with the name "简单查询".
            switch(dto.SearchStylename)
            {
                case "简单查询":
                  dto.SearchStyle = 1;
                  break;
                case "高级查询":
                  dto.SearchStyle = 2;
                  break;
                default:
                  dto.SearchStyle = 1;
                  dto.SearchStylename = "简单查询";
                  break;
            }
            switch (dto.LayoutStylename)
            {
                case "水平布局":
                  dto.LayoutStyle = 1;
                    break;
                case "垂直布局":
                  dto.LayoutStyle = 2;
                    break;
                default:
                  dto.LayoutStyle = 1;
                  dto.LayoutStylename = "水平布局";
                    break;
            }
            // PlanItemAAs must not be null. Each item gets this plan's ID in both link fields and
            // copies its search item ID from Idsearchitem.
            foreach (SearchPlanItemAA i in dto.PlanItemAAs)
            {
                i.IdSearchPlanInfo = dto.ID;//查询方案ID
                i.PlanId = dto.ID;
                i.SearchItemId = i.Idsearchitem;
            }
            dto.SearchId = dto.IdSearchInfo;
			DBSession dbServer = DBSessionFactory.getDBSession();
			// If no search info row has this ID, SearchName keeps whatever value the caller set.
			UFTable ut = dbServer.findTable(string.Format("select top 1 Name from EAP_SearchInfo_Ext where id = '" + EscapeSql(dto.IdSearchInfo) + "'"));
			if (ut != null && ut.Count > 0)
			{
				dto.SearchName = ut[0]["Name"].ToString();
			}
			dto.Name = dto.PlanName;
            // Called last so the base class persists the adjusted codes, names and item links.
            base.Create(dto);
        }

		/// <summary>
		/// Repeats Create's normalisation step for step before saving, so a change to one path
		/// needs the same change in the other.
		/// </summary>
		public override void Update(SearchPlanInfoAA dto)
		{
			switch (dto.SearchStylename)
			{
				case "简单查询":
					dto.SearchStyle = 1;
					break;
				case "高级查询":
					dto.SearchStyle = 2;
					break;
				default:
					dto.SearchStyle = 1;
					dto.SearchStylename = "简单查询";
					break;
			}
			switch (dto.LayoutStylename)
			{
				case "水平布局":
					dto.LayoutStyle = 1;
					break;
				case "垂直布局":
					dto.LayoutStyle = 2;
					break;
				default:
					dto.LayoutStyle = 1;
					dto.LayoutStylename = "水平布局";
					break;
			}
			foreach (SearchPlanItemAA i in dto.PlanItemAAs)
			{
				i.IdSearchPlanInfo = dto.ID;//查询方案ID
				i.PlanId = dto.ID;
				i.SearchItemId = i.Idsearchitem;
			}
			dto.SearchId = dto.IdSearchInfo;
			DBSession dbServer = DBSessionFactory.getDBSession();
			UFTable ut = dbServer.findTable(string.Format("select top 1 Name from EAP_SearchInfo_Ext where id = '" + EscapeSql(dto.IdSearchInfo) + "'"));
			if (ut != null && ut.Count > 0)
			{
				dto.SearchName = ut[0]["Name"].ToString();
			}
			dto.Name = dto.PlanName;
			base.Update(dto);
		}

        public IList FindExportList()
        {
            return Be.FindList("", "");
        }

		public SearchPlanInfoAA CreateByDtoInfo(DTOObjDTO dto)
		{
			SearchPlanInfoAA model = new SearchPlanInfoAA();

			return model;
		}

		/// <summary>
		/// Doubles each single quote so the value stays inside its quoted SQL literal, e.g. it's
		/// becomes it''s. Null becomes an empty string.
		/// </summary>
		private static string EscapeSql(object value)
		{
			return value == null ? "" : value.ToString().Replace("'", "''");
		}
    }
}
