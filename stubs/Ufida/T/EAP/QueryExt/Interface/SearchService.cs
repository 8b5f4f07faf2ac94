// Stand-in for the platform's search plan service (implements Ufida.T.EAP.QueryExt.Interface.ISearchService): the plans of a
// search as the IDE's query-scheme and plan cards keep them (eap_searchinfo_ext, eap_searchitem_ext and its editor settings,
// eap_searchplaninfo_ext, eap_searchplanitem_ext), found by the search's name or by the plan's id, and each user's current plan
// of a search (eap_searchcurrentplan). A search with no plan gets an empty one.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.QueryExt.DTO;

namespace Ufida.T.EAP.QueryExt.Interface
{
    public class SearchService : ISearchService
    {
        /// <summary>The signed-in user's current plan of the search.</summary>
        public SearchPlanInfo GetCurrentSearchPlan(string searchName, SearchStyle style)
        {
            return GetCurrentSearchPlan(searchName, style, Ufida.T.BAP.Base.Util.LoginInfoHelper.GetUserID());
        }

        public SearchPlanInfo GetCurrentSearchPlan(string searchName, SearchStyle style, string userId)
        {
            return GetCurrentSearchPlan(searchName, style, (object)userId);
        }

        /// <summary>The plan the user last made current, else the user's own plan of the search, else a public one (a default
        /// before the others); an empty plan of that name when the search has none.</summary>
        public SearchPlanInfo GetCurrentSearchPlan(string searchName, SearchStyle style, object userId)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("name", searchName ?? "");
            session.addParamenter("user", Convert.ToString(userId) ?? "");
            object planId = session.findValue("select planid from eap_searchcurrentplan c where lower(c.searchname) = lower(@name) and c.userid = @user"
                + " and exists (select 1 from eap_searchplaninfo_ext p where p.id = c.planid)");
            if (planId == null)
                return GetDefaultSearchPlan(searchName, style, userId);
            return GetSearchPlanInfoByID(planId.ToString());
        }

        public SearchPlanInfo GetDefaultSearchPlan(string searchName, SearchStyle style, object userId)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("name", searchName ?? "");
            session.addParamenter("user", Convert.ToString(userId) ?? "");
            object planId = session.findValue("select p.id from eap_searchplaninfo_ext p left join eap_searchinfo_ext s on s.id = p.searchid"
                + " where lower(coalesce(s.name, p.searchname)) = lower(@name) and (p.userid = @user or coalesce(p.userid, '') = '')"
                + " order by case when p.userid = @user then 0 else 1 end, coalesce(p.isdefault, 0) desc, p.searchstyle, p.id limit 1");
            return planId == null ? new SearchPlanInfo { Name = searchName } : GetSearchPlanInfoByID(planId.ToString());
        }

        /// <summary>The plan of that id with its items (each with its search item and editor settings), null if none.</summary>
        public SearchPlanInfo GetSearchPlanInfoByID(string planId)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("id", planId ?? "");
            DataTable plans = session.findDataTable("select p.id, p.planname, p.searchstyle, p.userid, p.issystem, p.ispublicplan, coalesce(s.name, p.searchname) as searchname,"
                + " s.id as searchid, s.searchtype from eap_searchplaninfo_ext p left join eap_searchinfo_ext s on s.id = p.searchid where lower(p.id) = lower(@id)");
            if (plans.Rows.Count == 0)
                return null;
            DataRow row = plans.Rows[0];
            var plan = new SearchPlanInfo
            {
                ID = row["id"].ToString(), Name = Text(row["searchname"]), PlanName = Text(row["planname"]), UserID = Text(row["userid"]),
                IsSystem = Flag(row["issystem"]), IsPublicPlan = Flag(row["ispublicplan"]), SearchStyle = (SearchStyle)Convert.ToInt32(row["searchstyle"] == DBNull.Value ? 0 : row["searchstyle"]),
            };
            if (row["searchid"] != DBNull.Value)
                plan.SearchInfo = new SearchInfo { ID = row["searchid"].ToString(), Name = plan.Name, SearchType = (SearchType)Convert.ToInt32(row["searchtype"] == DBNull.Value ? 0 : row["searchtype"]) };
            session.addParamenter("id", plan.ID.ToString());
            foreach (DataRow item in session.findDataTable("select coalesce(i.fieldname, pi.fieldname) as fieldname, pi.beginvalue, pi.endvalue, pi.begintext, pi.endtext,"
                + " pi.selected, pi.ordernum, i.id as itemid, i.fieldtitle, i.isbetween, i.issystem, i.canfiltersearch, i.columnname, i.status1, coalesce(c.controltype, i.controltype) as controltype,"
                + " c.enumname, c.refdatasource, c.refwhere, c.valuetype, c.dtoname from eap_searchplanitem_ext pi left join eap_searchitem_ext i on i.id = pi.searchitemid"
                + " left join eap_searchitemctrlinfo_ext c on c.itemid = i.id where pi.planid = @id order by pi.ordernum").Rows)
                plan.SearchPlanItems.Add(new SearchPlanItem
                {
                    // a value left empty reads as "" (the reports test the values against "")
                    FieldName = Text(item["fieldname"]), BeginValue = Text(item["beginvalue"]) ?? "", EndValue = Text(item["endvalue"]) ?? "",
                    BeginText = Text(item["begintext"]), EndText = Text(item["endtext"]), Selected = Flag(item["selected"]),
                    OrderNum = item["ordernum"] == DBNull.Value ? 0 : Convert.ToInt32(item["ordernum"]), SearchItem = ItemOf(item),
                });
            return plan;
        }

        private static SearchItem ItemOf(DataRow row)
        {
            ControlType type;
            Enum.TryParse(Text(row["controltype"]), true, out type);
            return new SearchItem
            {
                ID = row["itemid"] == DBNull.Value ? null : row["itemid"].ToString(), Name = Text(row["fieldname"]), FieldName = Text(row["fieldname"]),
                FieldTitle = Text(row["fieldtitle"]) ?? Text(row["fieldname"]), IsBetween = Flag(row["isbetween"]), IsSystem = Flag(row["issystem"]),
                CanFilterSearch = row["canfiltersearch"] == DBNull.Value || Flag(row["canfiltersearch"]), ColumnName = Text(row["columnname"]),
                CtrlInfo = new SearchItemCtrlInfo
                {
                    ControlType = type, CanSQL = row["itemid"] == DBNull.Value || (Convert.ToInt32(row["status1"] == DBNull.Value ? 0 : row["status1"]) & 16) != 0, EnumName = Text(row["enumname"]), RefDataSource = Text(row["refdatasource"]), RefWhere = Text(row["refwhere"]),
                    ValueType = Text(row["valuetype"]), DtoName = Text(row["dtoname"]),
                },
            };
        }

        private static string Text(object value)
        {
            return value == DBNull.Value || value == null ? null : value.ToString();
        }

        private static bool Flag(object value)
        {
            return value != DBNull.Value && value != null && Convert.ToInt32(value) != 0;
        }

        /// <summary>Makes the plan the signed-in user's current plan of its search.</summary>
        public void SetCurrentSearchPlan(SearchPlanInfo searchPlanInfo)
        {
            SetCurrentSearchPlan(searchPlanInfo.Name, SearchStyle.None, searchPlanInfo, Ufida.T.BAP.Base.Util.LoginInfoHelper.GetUserID());
        }

        /// <summary>Keeps the plan with its values and makes it the user's current plan of the search; the values given to a plan that is
        /// not the user's own (a public one) are kept in the user's own copy of it, so that other users' plan stays as it was.</summary>
        public void SetCurrentSearchPlan(string searchName, SearchStyle style, SearchPlanInfo searchPlanInfo, object userId)
        {
            if (searchPlanInfo.Name == null)
                searchPlanInfo.Name = searchName;
            string user = Convert.ToString(userId);
            if (!string.IsNullOrEmpty(user) && searchPlanInfo.UserID != user)
            {
                searchPlanInfo.ID = Guid.NewGuid().ToString();
                searchPlanInfo.UserID = user;
                searchPlanInfo.IsPublicPlan = searchPlanInfo.IsSystem = false;
            }
            UpdateSearchPlanInfo(searchPlanInfo, false);
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("name", searchName ?? "");
            session.addParamenter("user", Convert.ToString(userId) ?? "");
            session.addParamenter("plan", searchPlanInfo.ID.ToString());
            session.executeNonQuery("delete from eap_searchcurrentplan where lower(searchname) = lower(@name) and userid = @user;"
                + " insert into eap_searchcurrentplan (searchname, userid, planid) values (@name, @user, @plan)");
        }

        public void AddSearchPlanInfo(SearchPlanInfo searchPlanInfo)
        {
            UpdateSearchPlanInfo(searchPlanInfo, false);
        }

        /// <summary>Writes the plan and its items' values (a plan with no id is added under its search). An item keeps the row of the
        /// same field; items the plan no longer holds are removed.</summary>
        public void UpdateSearchPlanInfo(SearchPlanInfo searchPlanInfo, bool isCheck)
        {
            if (searchPlanInfo.ID == null || searchPlanInfo.ID.ToString() == "")
                searchPlanInfo.ID = Guid.NewGuid().ToString();
            string planId = searchPlanInfo.ID.ToString();
            DBSession session = DBSessionFactory.getDBSession();
            // the plan's own values go with each of the two statements that may write them
            Action planValues = () =>
            {
                session.addParamenter("id", planId);
                session.addParamenter("name", searchPlanInfo.Name ?? "");
                session.addParamenter("planname", searchPlanInfo.PlanName ?? searchPlanInfo.Name ?? "");
                session.addParamenter("user", searchPlanInfo.UserID);
                session.addParamenter("issystem", searchPlanInfo.IsSystem ? 1 : 0);
                session.addParamenter("ispublic", searchPlanInfo.IsPublicPlan ? 1 : 0);
            };
            planValues();
            if (session.executeNonQuery("update eap_searchplaninfo_ext set planname = @planname, userid = @user, issystem = @issystem, ispublicplan = @ispublic where lower(id) = lower(@id)") == 0)
            {
                planValues();
                session.addParamenter("style", (int)searchPlanInfo.SearchStyle);
                session.executeNonQuery("insert into eap_searchplaninfo_ext (id, searchid, searchname, planname, userid, issystem, ispublicplan, searchstyle)"
                    + " values (@id, (select id from eap_searchinfo_ext where lower(name) = lower(@name) limit 1), @name, @planname, @user, @issystem, @ispublic, @style)");
            }
            session.addParamenter("id", planId);
            DataTable rows = session.findDataTable("select pi.id, pi.searchitemid, lower(coalesce(i.fieldname, pi.fieldname)) as fieldname from eap_searchplanitem_ext pi"
                + " left join eap_searchitem_ext i on i.id = pi.searchitemid where pi.planid = @id");
            var kept = new List<string>();
            int order = 0;
            foreach (SearchPlanItem item in searchPlanInfo.SearchPlanItems)
            {
                string field = item.FieldName ?? (item.SearchItem == null ? null : item.SearchItem.FieldName);
                DataRow row = rows.Rows.Cast<DataRow>().FirstOrDefault(r => r["fieldname"].ToString() == (field ?? "").ToLowerInvariant() && !kept.Contains(r["id"].ToString()));
                string id = row == null ? Guid.NewGuid().ToString() : row["id"].ToString();
                kept.Add(id);
                session.addParamenter("id", id);
                session.addParamenter("plan", planId);
                session.addParamenter("item", row != null ? row["searchitemid"] : item.SearchItem != null && item.SearchItem.ID != null ? item.SearchItem.ID.ToString() : null);
                session.addParamenter("field", field);
                session.addParamenter("begin", item.BeginValue);
                session.addParamenter("end", item.EndValue);
                session.addParamenter("begintext", item.BeginText);
                session.addParamenter("endtext", item.EndText);
                session.addParamenter("selected", item.Selected ? 1 : 0);
                session.addParamenter("order", item.OrderNum == 0 ? ++order : item.OrderNum);
                session.executeNonQuery("delete from eap_searchplanitem_ext where id = @id; insert into eap_searchplanitem_ext (id, planid, searchitemid, fieldname, beginvalue,"
                    + " endvalue, begintext, endtext, selected, ordernum) values (@id, @plan, @item, @field, @begin, @end, @begintext, @endtext, @selected, @order)");
            }
            foreach (DataRow row in rows.Rows)
                if (!kept.Contains(row["id"].ToString()))
                {
                    session.addParamenter("id", row["id"].ToString());
                    session.executeNonQuery("delete from eap_searchplanitem_ext where id = @id");
                }
        }

        /// <summary>Removes the plan of that id with its items.</summary>
        public void DeleteSearchPlanInfo(string planId)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("id", planId ?? "");
            session.executeNonQuery("delete from eap_searchplanitem_ext where lower(planid) = lower(@id); delete from eap_searchcurrentplan where lower(planid) = lower(@id);"
                + " delete from eap_searchplaninfo_ext where lower(id) = lower(@id)");
        }

        /// <summary>The group items live in the plan the caller holds; nothing else keeps them here.</summary>
        public void UpdateGroupItemInfo(GroupItemInfo groupItemInfo)
        {
        }

        /// <summary>" and field='v'" (or a range) for each item of the plan that names a column, has a value and whose search
        /// item, if it has one, may go into the SQL.</summary>
        public string GetSearchPlanSQLWhere(SearchPlanInfo searchPlanInfo)
        {
            var sb = new StringBuilder();
            foreach (SearchPlanItem item in searchPlanInfo.SearchPlanItems)
            {
                if (string.IsNullOrEmpty(item.FieldName) || item.FieldName.IndexOf('.') < 0 || item.SearchItem != null && !item.SearchItem.CtrlInfo.CanSQL)
                    continue;
                if (!string.IsNullOrEmpty(item.BeginValue) && !string.IsNullOrEmpty(item.EndValue))
                    sb.Append(" and " + item.FieldName + " >= " + Quote(item.BeginValue) + " and " + item.FieldName + " <= " + Quote(item.EndValue));
                else if (!string.IsNullOrEmpty(item.BeginValue))
                    sb.Append(" and " + item.FieldName + "=" + Quote(item.BeginValue));
            }
            return sb.ToString();
        }

        private static string Quote(string value)
        {
            return "'" + value.Replace("'", "''") + "'";
        }

        // The IDE's calls (088) on the query schemes.
        /// <summary>Copies the search with its items, their editor settings, its plans and their items under the new name.</summary>
        public void CopySearchInfo(string oldSearchName, string newSearchName)
        {
            DBSession session = DBSessionFactory.getDBSession();
            var ids = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            session.addParamenter("name", oldSearchName ?? "");
            DataTable searches = session.findDataTable("select * from eap_searchinfo_ext where lower(name) = lower(@name)");
            if (searches.Rows.Count == 0)
                return;
            searches.Rows[0]["name"] = newSearchName;
            CopyRows(session, "eap_searchinfo_ext", searches, ids);
            string oldId = searches.Rows[0]["id"].ToString();
            foreach (string table in new[] { "eap_searchitem_ext where searchid = @id", "eap_searchitemctrlinfo_ext where idsearchinfo = @id or itemid in (select id from eap_searchitem_ext where searchid = @id)",
                "eap_searchplaninfo_ext where searchid = @id", "eap_searchplanitem_ext where planid in (select id from eap_searchplaninfo_ext where searchid = @id)" })
            {
                session.addParamenter("id", oldId);
                DataTable rows = session.findDataTable("select * from " + table);
                if (rows.Columns.Contains("searchname"))
                    foreach (DataRow row in rows.Rows)
                        row["searchname"] = newSearchName;
                CopyRows(session, table.Substring(0, table.IndexOf(' ')), rows, ids);
            }
        }

        /// <summary>Inserts the rows again under new ids; a column that holds an id copied before takes the copy's id.</summary>
        private static void CopyRows(DBSession session, string table, DataTable rows, Dictionary<string, string> ids)
        {
            foreach (DataRow row in rows.Rows)
                ids[row["id"].ToString()] = Guid.NewGuid().ToString();
            foreach (DataRow row in rows.Rows)
            {
                var columns = rows.Columns.Cast<DataColumn>().Select(c => c.ColumnName).ToList();
                foreach (string column in columns)
                {
                    string copied;
                    object value = row[column];
                    session.addParamenter(column, value != DBNull.Value && ids.TryGetValue(value.ToString(), out copied) ? copied : value);
                }
                session.executeNonQuery("insert into " + table + " (" + string.Join(", ", columns.Select(c => "\"" + c + "\"")) + ") values ("
                    + string.Join(", ", columns.Select(c => "@" + c)) + ")");
            }
        }

        public SearchInfo GetSearchInfoByName(string searchName)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("name", searchName ?? "");
            DataTable rows = session.findDataTable("select id, name, code, title, searchtype from eap_searchinfo_ext where lower(name) = lower(@name)");
            if (rows.Rows.Count == 0)
                return null;
            DataRow row = rows.Rows[0];
            return new SearchInfo { ID = row["id"].ToString(), Name = Text(row["name"]), Code = Text(row["code"]), SearchType = (SearchType)Convert.ToInt32(row["searchtype"] == DBNull.Value ? 0 : row["searchtype"]) };
        }

        public SearchItem GetSearchItemByFieldName(string searchName, string fieldName)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("name", searchName ?? "");
            session.addParamenter("field", fieldName ?? "");
            DataTable rows = session.findDataTable("select i.id as itemid, i.fieldname, i.fieldtitle, i.isbetween, i.issystem, i.canfiltersearch, i.columnname, i.status1,"
                + " coalesce(c.controltype, i.controltype) as controltype, c.enumname, c.refdatasource, c.refwhere, c.valuetype, c.dtoname from eap_searchitem_ext i"
                + " join eap_searchinfo_ext s on s.id = i.searchid left join eap_searchitemctrlinfo_ext c on c.itemid = i.id"
                + " where lower(s.name) = lower(@name) and lower(i.fieldname) = lower(@field)");
            return rows.Rows.Count == 0 ? null : ItemOf(rows.Rows[0]);
        }

        /// <summary>Writes the item's title, field and range flag.</summary>
        public void UpdateSearchItem(SearchItem searchItem)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("id", Convert.ToString(searchItem.ID));
            session.addParamenter("title", searchItem.FieldTitle);
            session.addParamenter("field", searchItem.FieldName);
            session.addParamenter("between", searchItem.IsBetween ? 1 : 0);
            session.executeNonQuery("update eap_searchitem_ext set fieldtitle = @title, fieldname = @field, isbetween = @between where id = @id");
        }

        /// <summary>The group item of that id (eap_searchplanitemgroupinfo_ext).</summary>
        public GroupItemInfo GetGroupInfoByID(string groupId)
        {
            return new Ufida.T.EAP.Domains.NewDTOPersister().SearchByID(new GroupItemInfo(), groupId) as GroupItemInfo;
        }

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

        /// <summary>The items of the plan of that id (none for an unknown plan).</summary>
        public System.Collections.IList GetSearchPlanItemList(string searchPlanInfoId)
        {
            SearchPlanInfo plan = GetSearchPlanInfoByID(searchPlanInfoId);
            return plan == null ? new SearchPlanItemCollection() : plan.SearchPlanItems;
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
