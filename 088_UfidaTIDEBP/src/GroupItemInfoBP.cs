/*
 * Maintains report group items and keeps them in step across every search plan that shares the
 * same SearchName, and keeps a matching report matrix item for groups marked horizontal. Create,
 * Update and DeleteGroupInfo first save or locate the item. They then resolve its plan to a
 * SearchName, list all plans with that name and apply the same change to the items of the other
 * plans. Matrix items are keyed by report solution and column name when checked, and by SearchName
 * and column name when deleted. All filters are built as text, with string values passed through
 * Quote first.
 */
namespace Ufida.T.IDE.BP
{
	using System;
	using Ufida.T.EAP.Domains;
    using Ufida.T.EAP.Query;
    using System.Collections.Generic;
    using Ufida.T.IDE.BE;
    using Ufida.T.EAP.QueryExt.DTO;
	using Ufida.T.BAP.BusinessApplication.Entity;
	using Ufida.T.IDE.Interface;
	using Ufida.T.EAP.Aop;
	using Ufida.T.EAP.QueryExt.Interface;
	using Ufida.T.EAP.DataStruct;
    using Ufida.T.EAP.Report.DTO;
    using Ufida.T.EAP.Data;
    using System.Collections;
    using System.Data;
    ///<summary>
	/// 实体分组项服务
	///</summary>
	public class GroupItemInfoBP : BusinessEntityBpBase<GroupItemInfoBE, GroupItemInfo>, IGroupItemService
	{

        /// <summary>
        /// 通过ID得到GroupItemInfo 
        /// </summary>
        /// <param name="groupId"></param>
        /// <returns></returns>
        public GroupItemInfo GetGroupItemInfoByID(string groupId)
        {
            // Resolves ISearchService from ServiceFactory on each call rather than holding it in a
            // field.
            ISearchService searchService = ServiceFactory.getService(typeof(ISearchService)) as ISearchService;

            return searchService.GetGroupInfoByID(groupId);
        }

        /// <summary>
        /// 创建实体分组项
        /// </summary>
        /// <param name="dto">实体分组项信息Dto</param>
        public override void Create(GroupItemInfo dto)
        {
            // The item is saved first, then copied to the sibling plans; the matrix item is added
            // only for horizontal groups, using the item's own Ideap_reportsolution and plan.
            base.Create(dto);
            CreateSynGroupItem(dto);
            if (dto.IsHorizontal)
            {
                CreateMatrixItem(dto);
            }
        }

        /// <summary>
        /// 修改实体分组项
        /// </summary>
        /// <param name="dto">实体分组项信息Dto</param>
        public override void Update(GroupItemInfo dto)
        {
            base.Update(dto);
            // UpdateSynGroupItem returns the SearchName of the item's plan, or an empty string
            // when the plan is not found; that name is what DeleteMatrixItem matches on below.
            string searchName = UpdateSynGroupItem(dto);
            //矩阵表
            if (dto.IsHorizontal)
            {
                // A horizontal group gets a matrix item only when none exists yet for its report
                // solution and column, so repeated updates do not add duplicates.
                if (!IsExistMatrixItem(dto))
                    CreateMatrixItem(dto);
            }
            else {
                // Turning a group non-horizontal removes the matrix items for this column under
                // every solution with the same SearchName, not just this item's solution.
                DeleteMatrixItem(searchName,dto.ColumnName);
            }
        }

        //转义条件中的字符串值
        private static string Quote(object value)
        {
            // Doubles each single quote so the value can sit inside a quoted filter literal, e.g.
            // it's becomes it''s; null becomes an empty string.
            return value == null ? string.Empty : value.ToString().Replace("'", "''");
        }

        //同步分组项
        private void CreateSynGroupItem(GroupItemInfo dto)
        {

            NewDTOPersister persister = new NewDTOPersister();            
            OqlCommand oql = new OqlCommand();

                        oql.SelectOql = "SearchName";
                        // First step: read the SearchName of the item's own plan; if the plan is
                        // missing, nothing is copied.
                        oql.WhereOql = "id = '" + Quote(dto.PlanID) + "'";
           UFTable table= persister.SearchTable(new SearchPlanInfo(), oql);
           if (table.Count > 0)
           {
               oql = new OqlCommand();
               oql.SelectOql = "id";
               oql.WhereOql = "SearchName = '" + Quote(table.DataTable.Rows[0]["SearchName"]) + "'";

               // Second step: find every plan sharing that SearchName, including the item's own
               // plan, which the loop skips.
               UFTable u = persister.SearchTable(new SearchPlanInfo(), oql);
               if (u.Count > 0)
               {
                   for (int i = 0; i < u.Count; i++)
                   {
                       string pId = u.DataTable.Rows[i]["id"].ToString();
                       // Plan ids are compared case-insensitively so the source plan is not given
                       // a second copy.
                       if (pId.ToLower() == dto.PlanID.ToLower())
                           continue;
                       // Each copy is a clone of the dto with a fresh ID and the sibling plan's
                       // id, so one Create call adds one item per other plan sharing the
                       // SearchName.
                       GroupItemInfo groupItemInfo = dto.Clone() as GroupItemInfo;
                       groupItemInfo.ID=ObjectID.NewObjectID().ToString();
                       groupItemInfo.PlanID = pId;
                       oql = new OqlCommand();
                        oql.SelectOql = "ideap_reportsolution";
                       oql.Distinct = true;
                        // The copy takes its report solution from an existing group item of the
                        // target plan (first distinct value); if that plan has no items yet, the
                        // clone keeps the dto's value.
                        oql.WhereOql = "PlanId = '" + Quote(pId) + "'";

                        UFTable tb = persister.SearchTable(new GroupItemInfo(), oql);
                      if (tb.Count > 0)
                       {
                           if (tb.DataTable.Rows[0]["ideap_reportsolution"] != null)
                           {
                             groupItemInfo.Ideap_reportsolution =  tb.DataTable.Rows[0]["ideap_reportsolution"].ToString();
                           }
                       }
                       persister.Create(groupItemInfo); 
                   }
               }
           }
       }
        //修改同步的分组项
        private string UpdateSynGroupItem(GroupItemInfo dto)
        {

            NewDTOPersister persister = new NewDTOPersister();
            OqlCommand oql = new OqlCommand();

            oql.SelectOql = "SearchName";
            // Same plan-to-SearchName lookup as CreateSynGroupItem; SearchName stays empty when
            // the plan is missing, and that empty value is returned.
            oql.WhereOql = "id = '" + Quote(dto.PlanID) + "'";
            UFTable table = persister.SearchTable(new SearchPlanInfo(), oql);
            string SearchName = string.Empty;
            if (table.Count > 0)
            {
                oql = new OqlCommand();
                oql.SelectOql = "id";
                 SearchName = table.DataTable.Rows[0]["SearchName"].ToString();
                oql.WhereOql = "SearchName = '" + Quote(SearchName) + "'";

                UFTable u = persister.SearchTable(new SearchPlanInfo(), oql);
                if (u.Count > 0)
                {
                    for (int i = 0; i < u.Count; i++)
                    {
                        string pId = u.DataTable.Rows[i]["id"].ToString();
                        if (pId.ToLower() == dto.PlanID.ToLower())
                            continue;
                        oql = new OqlCommand();
                        // Sibling items are matched by plan and by the dto's current ColumnName,
                        // so only items whose ColumnName already equals it are updated.
                        oql.WhereOql = "PlanId = '" + Quote(pId) + "' and ColumnName = '" + Quote(dto.ColumnName) + "'";
                        IList groupItems = persister.Search(new GroupItemInfo(), oql);
                       foreach (GroupItemInfo item in groupItems)
                       {
                           // Copies the grouping settings field by field onto each matched item;
                           // ID, PlanID and Ideap_reportsolution are left as they are.
                           item.BeginGroupLevel = dto.BeginGroupLevel;
                           item.ColumnName = dto.ColumnName;
                           item.DateFieldGrpStyle = dto.DateFieldGrpStyle;
                           item.DateFieldGrpStyleText = dto.DateFieldGrpStyleText;
                           item.EndGroupLevel = dto.EndGroupLevel;
                           item.FieldName = dto.FieldName;
                           item.GroupTitle = dto.GroupTitle;
                           item.GrpFieldType = dto.GrpFieldType;
                           item.IsGroup = dto.IsGroup;
                           item.IsHorizontal = dto.IsHorizontal;
                           item.IsHorizontalLayout = dto.IsHorizontalLayout;
                           item.IsMutiLevelGroup = dto.IsMutiLevelGroup;
                           item.IsSum = dto.IsSum;
                           item.IsSystem = dto.IsSystem;
                           item.IsStaticGroup = dto.IsStaticGroup;
                           item.IsMutiLevelGroup = dto.IsMutiLevelGroup;
                           persister.Update(item);
                       }
                        
                    }
                }
            }
            return SearchName;
        }
        //是否有矩阵表
        private bool IsExistMatrixItem(GroupItemInfo dto)
        {
            ReportMatrixItemDTO matrixItem = new ReportMatrixItemDTO();
            NewDTOPersister persister = new NewDTOPersister();
          // Existence is keyed on report solution and FieldName, where FieldName holds the group's
          // ColumnName as written by CreateMatrixItem.
          string whereSql=string.Format("ReportMatrixItemDTO.Ideap_reportsolution = '{0}' and ReportMatrixItemDTO.FieldName = '{1}' ", Quote(dto.Ideap_reportsolution), Quote(dto.ColumnName));
            int count=persister.GetCount(matrixItem, whereSql);
            if (count > 0)
                return true;
            else
                return false;
        }

        //添加矩阵表
        private void CreateMatrixItem(GroupItemInfo dto)
        {
            NewDTOPersister persister = new NewDTOPersister();
            ReportMatrixItemDTO matrixItem = new ReportMatrixItemDTO();
            matrixItem.ID = ObjectID.NewObjectID().ToString();
            matrixItem.Ideap_reportsolution = dto.Ideap_reportsolution;
             ISearchService searchService = ServiceFactory.getService(typeof(ISearchService)) as ISearchService;
            // SearchName comes from the plan's SearchInfo.Name; if the plan is not found the field
            // is left unset.
            SearchPlanInfo plan = searchService.GetSearchPlanInfoByID(dto.PlanID);
            if (plan!=null)
            matrixItem.SearchName = plan.SearchInfo.Name;
            matrixItem.FieldName=dto.ColumnName;
            matrixItem.DisplayName = dto.GroupTitle;
            matrixItem.IsSystem = false;
            // The remaining values are fixed for every matrix item created here: not system,
            // displayed, must display, show index 1.
            matrixItem.ItemType = 2;
            matrixItem.MustDisplay = true;
            matrixItem.ShowIndex = 1;
            matrixItem.Display = true;
            persister.Create(matrixItem);
        }
        //删除矩阵表
        private void DeleteMatrixItem(string searchName,string fieldName)
        {
            //删除矩阵表
                NewDTOPersister persister = new NewDTOPersister();
                OqlCommand oql = new OqlCommand();
                // Deletes all matrix items with this SearchName and FieldName, whatever their
                // report solution.
                string whereSql = string.Format("SearchName = '{0}' and FieldName = '{1}' ", Quote(searchName), Quote(fieldName));
                oql.WhereOql = whereSql;
                persister.Delete(new ReportMatrixItemDTO(), oql);

        }

        /// <summary>
        /// 删除实体分组项        
        /// </summary>
        /// <param name="groupId">实体分组项信息Dto</param>
        public void DeleteGroupInfo(string groupId)
        {
            // Passing true makes the delete include the item's own plan as well as the sibling
            // plans.
            DeleteGroupInfo(groupId, true);
            
        }
        /// <summary>
        /// With isSelf false, the item in its own plan is kept and only its copies in the sibling
        /// plans are removed; the matrix items for the column are removed in both cases, provided
        /// the item and its plan are found.
        /// </summary>
        public void DeleteGroupInfo(string groupId,bool isSelf)
        {
            NewDTOPersister persister = new NewDTOPersister();
            OqlCommand oql = new OqlCommand();
            oql.SelectOql = "PlanId,ColumnName,";
            oql.WhereOql = "id='" + Quote(groupId) + "'";
            // Reads the plan id and column name of the item; if the id matches nothing, nothing is
            // deleted.
            UFTable t = persister.SearchTable(new GroupItemInfo(), oql);
            if (t.Count > 0)
            {
                //查询方案名称
                oql = new OqlCommand();
                oql.SelectOql = "SearchName";
                oql.WhereOql = "id = '" + Quote(t.DataTable.Rows[0]["PlanId"]) + "'";

                UFTable tb = persister.SearchTable(new SearchPlanInfo(), oql);
                if (tb.Count > 0)
                {
                    //查询相同方案名称
                    oql = new OqlCommand();
                    oql.SelectOql = "id";
                    oql.WhereOql = "SearchName = '" + Quote(tb.DataTable.Rows[0]["SearchName"]) + "'";

                    UFTable tb1 = persister.SearchTable(new SearchPlanInfo(), oql);
                    if (tb1.Count > 0)
                    {                       
                            //删除相关修改项
                            oql = new OqlCommand();
                            System.Text.StringBuilder whereSql = new System.Text.StringBuilder();
                            // Builds an IN list of the sibling plan ids, e.g. PlanId in (
                            // 'p1','p2') and ColumnName = 'c', so a single delete removes the
                            // column's group item from every listed plan.
                            whereSql.Append("PlanId in ( ");
                            for (int i = 0; i < tb1.Count; i++)
                            {
                                string pId = tb1.DataTable.Rows[i]["id"].ToString();
                                // Skips the item's own plan when isSelf is false.
                                if (isSelf == false && pId.ToLower() == t.DataTable.Rows[0]["PlanId"].ToString().ToLower())
                                    continue;
                                whereSql.AppendFormat("'{0}',", Quote(pId));
                            }
                            // Drops the trailing comma left after the last appended id.
                            whereSql.Length -= 1;
                            whereSql.Append(")");
                            whereSql.AppendFormat(" and ColumnName = '{0}' ", Quote(t.DataTable.Rows[0]["ColumnName"]));
                            oql.WhereOql = whereSql.ToString();
                            persister.Delete(new GroupItemInfo(), oql);
                        
                    }
                    //删除矩阵表
                    DeleteMatrixItem(tb.DataTable.Rows[0]["SearchName"].ToString(),t.DataTable.Rows[0]["ColumnName"].ToString());
                }
            }
        }
	}
}
