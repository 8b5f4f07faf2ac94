// Stand-in implementation of the platform's reference-data service (Ufida.T.EAP.Interface.IRefSetService) over the references the
// IDE's reference card keeps (eap_refset): a reference's data is the table of its entity (the entity of CategoryDataID, else the
// one its key names: "Ref" + entity name, eap_dto.tablename), shown in the columns of its column set; its trees are the rows of
// the tree entities (CategoryTree), with the entity's rows under the node they are in, or, for a reference with no category, of its own
// entity, by their idparent.
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.DataStruct;

namespace Ufida.T.EAP.Interface
{
    public class RefSetService : IRefSetService
    {
        public UFTable GetRefSetTableByDataSourceKey(string dataSourceKey)
        {
            return GetRefSetTableByDataSourceKey(dataSourceKey, null);
        }

        /// <summary>The reference of that key: DataSourceKey, DataSourceName, CategoryData, CategoryTree, SolutionName, DisplayType,
        /// BaseArchiveUrl, ReturnFieldNames and the tree settings; the condition (SQL on eap_refset) narrows it further.</summary>
        public UFTable GetRefSetTableByDataSourceKey(string dataSourceKey, string condition)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("key", dataSourceKey ?? "");
            return new UFTable(session.findDataTable("select r.datasourcekey as \"DataSourceKey\", r.datasourcename as \"DataSourceName\", coalesce(d.name, r.categorydata) as \"CategoryData\","
                + " r.categorytree as \"CategoryTree\", coalesce(s.name, r.solutionname) as \"SolutionName\", r.displaytype as \"DisplayType\", r.basearchiveurl as \"BaseArchiveUrl\","
                + " r.returnfieldnames as \"ReturnFieldNames\", r.treelevelgradefield as \"TreeLevelGradeField\", r.treetitle as \"TreeTitle\" from eap_refset r"
                + " left join eap_dto d on d.id = r.categorydataid left join eap_columnsetsolution s on s.id = r.solutionid where r.datasourcekey = @key"
                + (string.IsNullOrWhiteSpace(condition) ? "" : " and (" + condition + ")")));
        }

        /// <summary>The reference's entity: its category data, else the entity its key names.</summary>
        private string EntityOf(string dataSourceKey, string categoryData)
        {
            if (!string.IsNullOrEmpty(categoryData))
                return categoryData;
            UFTable set = GetRefSetTableByDataSourceKey(dataSourceKey);
            string entity = set.Count > 0 ? set.DataTable.Rows[0]["CategoryData"] as string : null;
            return !string.IsNullOrEmpty(entity) ? entity : dataSourceKey != null && dataSourceKey.StartsWith("Ref") ? dataSourceKey.Substring(3) : dataSourceKey;
        }

        /// <summary>The table of an entity (eap_dto.tablename, else the persister's map) and its title.</summary>
        private static string TableOf(string entity, out string title)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("name", entity ?? "");
            DataTable rows = session.findDataTable("select tablename, coalesce(title, name) from eap_dto where lower(name) = lower(@name)");
            title = rows.Rows.Count > 0 ? rows.Rows[0][1].ToString() : entity;
            return rows.Rows.Count > 0 && rows.Rows[0][0] != DBNull.Value ? rows.Rows[0][0].ToString() : DTOTables.TableOfName(entity);
        }

        private static HashSet<string> ColumnsOf(string table)
        {
            return new HashSet<string>(DBSessionFactory.getDBSession().findDataTable("select * from " + table + " where 1 = 0").Columns.Cast<DataColumn>()
                .Select(c => c.ColumnName), StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>A page of the reference's rows in its column set's fields (and ID): those of the condition, of the category node
        /// chosen (EndCodeValues, an id of the tree entity's table t_name, with the nodes under it, as the row's idname says), matching the quick search ("field#field,text"),
        /// and not disabled unless asked for.</summary>
        public UFTable GetRefGridTable(DataParas paras)
        {
            string entity = EntityOf(paras.DataSourceKey, paras.CategoryData), title;
            string table = TableOf(entity, out title);
            HashSet<string> columns = ColumnsOf(table);
            var fields = new List<string> { "ID" };
            foreach (DataRow column in new ColumnSetService().GetGridValidFieldsInfor(null, paras.UserId, paras.ColumnKey, paras.MustShowField, null, null, false).DataTable.Rows)
                if (!fields.Contains(column["Field"].ToString(), StringComparer.OrdinalIgnoreCase))
                    fields.Add(column["Field"].ToString());
            var conditions = new List<string>();
            if (!string.IsNullOrWhiteSpace(paras.Where))
                conditions.Add(paras.Where.Trim().StartsWith("and ", StringComparison.OrdinalIgnoreCase) ? "1=1 " + paras.Where : paras.Where);
            if (!paras.IncludeDisabled && columns.Contains("disabled"))
                conditions.Add("coalesce(" + entity + ".disabled, 0) = 0");
            string tree = (paras.CategoryTree ?? "").Split(',')[0], treeTable = tree == "" ? "" : TableOf(tree, out title) ?? "";
            string pointer = "id" + treeTable.Substring(treeTable.IndexOf('_') + 1);
            if (!string.IsNullOrEmpty(paras.EndCodeValues) && treeTable != "" && columns.Contains(pointer))
                conditions.Add(entity + "." + pointer + " in (" + Under(treeTable, paras.EndCodeValues) + ")");
            string[] search = (paras.RefControlText ?? "").Split(new[] { ',' }, 2);
            if (search.Length == 2 && search[1] != "")
                conditions.Add("(" + string.Join(" or ", search[0].Split('#').Where(columns.Contains).Select(f => "cast(" + entity + "." + f + " as varchar) like '%" + search[1] + "%'")) + ")");
            DataTable rows = OqlQuery.Find(table + " " + entity, string.Join(",", fields.Select(f => entity + "." + f)), string.Join(" and ", conditions.Where(c => c != "()")), "order by " + entity + ".id");
            foreach (DataColumn column in rows.Columns)
                column.ColumnName = column.ColumnName.Substring(entity.Length + 1);
            return Page(rows, paras.CurrentPage, paras.PageSize, paras.IsLoadAll);
        }

        /// <summary>The ids of the tree node and the nodes under it.</summary>
        private static string Under(string treeTable, string nodeId)
        {
            return "with recursive node(id) as (select id from " + treeTable + " where id = '" + nodeId.Replace("'", "''") + "' union select t.id from " + treeTable
                + " t join node on t.idparent = node.id) select id from node";
        }

        /// <summary>The rows of the page (pages counted from 1; 0 is the first), or all of them.</summary>
        private static UFTable Page(DataTable rows, int currentPage, int pageSize, bool all)
        {
            int total = rows.Rows.Count, size = all || pageSize <= 0 ? Math.Max(total, 1) : pageSize, page = Math.Max(currentPage, 1);
            DataTable shown = rows.Clone();
            foreach (DataRow row in rows.Rows.Cast<DataRow>().Skip((page - 1) * size).Take(size))
                shown.ImportRow(row);
            return new UFTable(shown) { PagePara = new PagePara { TotalCount = total, CurrentPageNum = page, PerPageSize = size, TotalPageNum = (total + size - 1) / size } };
        }

        /// <summary>The nodes of an entity's tree: ID, Value (the code), Text (the name), TCode, IdParent and IsEndNode ("1" for a node
        /// with none under it); only those under the parent when one is given.</summary>
        private static DataTable Nodes(string entity, string parentId, out string title)
        {
            string table = TableOf(entity, out title);
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("parent", parentId ?? "");
            DataTable nodes = session.findDataTable("select t.id as \"ID\", t.code as \"Value\", t.name as \"Text\", t.code as \"TCode\", t.idparent as \"IdParent\","
                + " case when exists (select 1 from " + table + " c where c.idparent = t.id) then '0' else '1' end as \"IsEndNode\" from " + table + " t"
                + (parentId == null ? "" : " where coalesce(t.idparent, '') = @parent") + " order by t.code");
            nodes.TableName = entity;
            return nodes;
        }

        /// <summary>The first tree entity's nodes under the parent (its roots for none), and its title.</summary>
        public UFTable GetRefSelectListTreeTable(string dataSourceKey, string categoryTree, out string rootName, string where, string parentId)
        {
            return new UFTable(Nodes((categoryTree ?? "").Split(',')[0], parentId ?? "", out rootName));
        }

        /// <summary>All nodes of each tree entity (a table each, named after it), and the first one's title.</summary>
        public DataSet GetRefSelectListTreeDataSet(string dataSourceKey, string categoryData, string categoryTree, out string rootName, string parentId, string where)
        {
            var set = new DataSet();
            rootName = null;
            foreach (string entity in (categoryTree ?? "").Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
            {
                string title;
                set.Tables.Add(Nodes(entity, null, out title));
                rootName = rootName ?? title;
            }
            return set;
        }

        /// <summary>The reference's own tree: all nodes of its entity (Value its id; the table's namespace, the path the tree filters
        /// by, is the entity), or, with no key, the rows of the SQL given as refText.</summary>
        public UFTable GetRefSelectTreeTable(string dataSourceKey, string refText, string where, bool onlyEndNode)
        {
            if (string.IsNullOrEmpty(dataSourceKey))
                return new UFTable(DBSessionFactory.getDBSession().findDataTable(refText));
            string title;
            DataTable nodes = Nodes(EntityOf(dataSourceKey, null), null, out title);
            foreach (DataRow node in nodes.Rows)
                node["Value"] = node["ID"];
            nodes.Namespace = nodes.TableName;
            return new UFTable(nodes);
        }

        /// <summary>The tree of a reference whose entity is classed by a category tree: [0] the tree's roots, [1] the nodes under them and
        /// the entity's rows not disabled (RelationCodeField: the node a row is in, as its id&lt;tree table&gt; says), [2] and [3] the rows
        /// of [0] and [1] that may be shown (all); Value is a row's id. A reference with no category tree: its own tree's nodes.</summary>
        public DataSet GetRefSelectTreeDataSet(string dataSourceKey, string refText, string where, bool onlyEndNode)
        {
            var set = new DataSet();
            UFTable reference = GetRefSetTableByDataSourceKey(dataSourceKey);
            string tree = reference.Count == 0 ? "" : (reference.DataTable.Rows[0]["CategoryTree"] as string ?? "").Split(',')[0], title;
            if (tree == "")
            {
                set.Tables.Add(GetRefSelectTreeTable(dataSourceKey, refText, where, onlyEndNode).DataTable);
                return set;
            }
            string entity = EntityOf(dataSourceKey, null), table = TableOf(entity, out title), treeTable = TableOf(tree, out title);
            DataTable nodes = Nodes(tree, null, out title), roots = nodes.Clone(), under = nodes.Clone();
            under.TableName = entity;
            under.Columns.Add("RelationCodeField");
            foreach (DataRow node in nodes.Rows)
            {
                node["Value"] = node["ID"];
                node["IsEndNode"] = "0";
                (node["IdParent"].ToString() == "" ? roots : under).ImportRow(node);
            }
            string pointer = "id" + treeTable.Substring(treeTable.IndexOf('_') + 1);
            foreach (DataRow row in DBSessionFactory.getDBSession().findDataTable("select id, code, name, " + pointer + " from " + table
                + (ColumnsOf(table).Contains("disabled") ? " where coalesce(disabled, 0) = 0" : "") + " order by code").Rows)
                under.Rows.Add(row["id"], row["id"], row["name"], row["code"], null, "1", row[pointer]);
            DataTable shownRoots = roots.Copy(), shownUnder = under.Copy();
            shownRoots.TableName += "Shown";
            shownUnder.TableName += "Shown";
            set.Tables.AddRange(new[] { roots, under, shownRoots, shownUnder });
            return set;
        }

        /// <summary>A page of the rows of the SQL given that meet the condition and the quick search ("field#field,text").</summary>
        public UFTable GetDataFromCustomQueryClause(string sqlClause, string fields, string where, string search, int page, int pageSize, bool loadAll, string dbAccount)
        {
            var conditions = new List<string>();
            if (!string.IsNullOrWhiteSpace(where))
                conditions.Add(where.Trim().StartsWith("and ", StringComparison.OrdinalIgnoreCase) ? "1=1 " + where : where);
            string[] quick = (fields ?? "").Split(new[] { ',' }, 2);
            DataTable rows = DBSessionFactory.getDBSession().findDataTable("select * from (" + sqlClause + ") q" + (conditions.Count == 0 ? "" : " where " + string.Join(" and ", conditions)));
            if (quick.Length == 2 && quick[1] != "")
            {
                string[] searched = quick[0].Split('#').Where(f => rows.Columns.Contains(f)).ToArray();
                foreach (DataRow row in rows.Rows.Cast<DataRow>().Where(r => !searched.Any(f => r[f].ToString().IndexOf(quick[1], StringComparison.OrdinalIgnoreCase) >= 0)).ToList())
                    rows.Rows.Remove(row);
            }
            return Page(rows, page, pageSize, loadAll);
        }

        public string GetXmlDataFromCustomQueryClause(string sqlClause, string fields, string where, string search, int page, int pageSize, bool loadAll, string dbAccount)
        {
            return Xml(GetDataFromCustomQueryClause(sqlClause, fields, where, search, page, pageSize, loadAll, dbAccount));
        }

        public string GetXMlRefData(DataParas paras)
        {
            return Xml(GetRefGridTable(paras));
        }

        /// <summary>The rows as XML (a Table element a row), with the page's counts on the root.</summary>
        private static string Xml(UFTable rows)
        {
            var set = new DataSet("Data");
            rows.DataTable.TableName = "Table";
            set.Tables.Add(rows.DataTable);
            string xml = set.GetXml();
            return "<Data TotalCount=\"" + rows.PagePara.TotalCount + "\" TotalPageNum=\"" + rows.PagePara.TotalPageNum + "\"" + xml.Substring("<Data".Length);
        }
    }
}
