/*
 * Lists privilege records next to a menu tree and serves that tree through ITree. GetData returns
 * the children of a node, AjaxClickEvent pages the grid for a clicked node, and Delete removes a
 * tree node. Filters are OQL strings. "root" means every record attached to any node in
 * Eap_MenuTree, and any other value is quoted with its single quotes doubled. InitAjaxProcess and
 * InitTemplateInfo set the same root filter as the default, and the FindPage override replaces an
 * empty filter with one that finds nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ufida.T.IDE.Interface;
using Ufida.T.BAP.Web.BaseInfo.List;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.EAP.Data;
using Ufida.T.BAP.Web.Base.AjaxAction;
using System.Web.UI;
using Ufida.T.BAP.Web.Base;
using Ufida.T.BAP.Domain.Base;
using Ufida.T.EAP.Domains;
using Ufida.T.BAP.Web.Extend;
using Ufida.T.BAP.Web.Base.Attribute;
using Ufida.T.BAP.Web.Manager;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.Aop;

namespace Ufida.T.IDE.LANVAVIA
{
    [ClientObject("Ufida.T.IDE.Client.PrivilegeList")]
    public class PrivilegeListController : BaseInfoListController<IMenuTreeRelationService, MenuTreeRelationDTO>, ITree
    {
        public string AddUrl
        {
            // This is the card page opened for adding. Its mId matches FunctionCode.
            get { return "BAPView/BaseInfoCard.aspx?sysId=IDE&mId=IDE0401&pId=baseInfoCardView"; }
        }
        public ResponseData AjaxClickEvent(Dictionary<string, object> data)
        {
            
            // A request without "NodeValue" throws here, because the Dictionary indexer does not
            // accept missing keys.
            string tArgument = data["NodeValue"].ToString();
            string where;
            ResponseData ret = new ResponseData();
            if (tArgument == "root")
            {
                where = "MenuTreeRelationDTO.TreeID in (select id from Eap_MenuTree) ";
            }
            else
            {
                // Doubling quotes keeps the value inside the literal, so a'b becomes a''b. The
                // filter matches the node itself and its direct children only, not deeper
                // descendants.
                string safeArgument = tArgument.Replace("'", "''");
                where = "MenuTreeRelationDTO.TreeID='" + safeArgument + "' or MenuTreeRelationDTO.TreeID in (select id from Eap_MenuTree where parentid='" + safeArgument + "')";
            }
            where += this.OrderSql;
            var fields = ColumnSetHelp.GetSelectFieldsByColumnSet("MenuTreeRelationDTO", "MenuTreeRelationDTO", BusinessCode);

            // The paging values come from the request and are applied through UpdatePageSize
            // before the query runs.
            PageIndex =  Convert.ToInt32(data["PageIndex"]);
            PageSize = Convert.ToInt32(data["PageSize"]);
            UpdatePageSize();

            // Calling base.FindPage skips this class's empty-filter override, but here the filter
            // is never empty.
            UFTable table = base.FindPage(fields, where);
            ret.Data = table;
            return ret;
        }
        public void Delete(object value, int level)
        {
            // The root is not a stored node, so deleting it does nothing.
            if (value.ToString() == "root")
                return;
            IMenuTreeService service = ServiceFactory.getService(typeof(IMenuTreeService)) as IMenuTreeService;
            MenuTreeDTO menu = service.FindById(value);
            service.Delete(menu);
        }
        public string FunctionCode
        {
            get { return "IDE0401"; }
        }
        public IList<TreeNodeInfo> GetData(object value, int level)
        {
            IMenuTreeService service = ServiceFactory.getService(typeof(IMenuTreeService)) as IMenuTreeService;
            // A null parent asks the service for the top-level nodes.
            string parentID = value.ToString() == "root" ? null : value.ToString();
            UFTable table = service.FindTableByParent("id,Title,isEndNode", parentID);
            IList<TreeNodeInfo> tnodeInfo = new List<TreeNodeInfo>();
            // A null table yields a count of zero, so an empty list is returned.
            int count = table == null ? 0 : table.Count;
            if (table != null && count > 0)
            {
                for (int i = 0; i < count; i++)
                {
                    // A DBNull isEndNode counts as not a leaf, and any other value is a leaf only
                    // when it equals 1. string.Format turns a null title into an empty string.
                    TreeNodeInfo tinfo = new TreeNodeInfo()
                    {
                        IsLeaf = (DBNull.Value == table[i]["isEndNode"]) ? false : Convert.ToInt32(table[i]["isEndNode"]) == 1,
                        Text = string.Format("{0}", table[i]["Title"]),
                        Value = table[i]["ID"].ToString(),
                    };
                    tnodeInfo.Add(tinfo);
                }
            }
            return tnodeInfo;
        }
        public string RootName
        {
            get { return "权限"; }
        }
        public bool Visible
        {
            get { return true; }
        }

        /// <summary>
        /// 覆盖分页方法，屏蔽根结点查询
        /// </summary>
        /// <param name="selectedFields"></param>
        /// <param name="whereOql"></param>
        /// <returns></returns>
        public override UFTable FindPage(string selectedFields, string whereOql)
        {
            // An empty filter is replaced so the full table is never listed. Only rows whose ID is
            // null would match.
            if (string.IsNullOrEmpty(whereOql)) whereOql = "MenuTreeRelationDTO.ID is null";
            return base.FindPage(selectedFields, whereOql);
        }

        protected override void ImportJsFile()
        {
            base.ImportJsFile();
            AddJsFile(this.ControllerConfigFolder + "../Js/PrivilegeList.js");
        }
        protected override void InitTemplateInfo()
        {
            base.InitTemplateInfo();
            if (!IsPostBack)//第一次加载时，Grid的默认查询条件
            {
                // The first load shows every record attached to any tree node.
                DefaultWhereSql = "MenuTreeRelationDTO.TreeID in (select id from Eap_MenuTree) ";
            }
        }

        #region 高级查询

        protected override void InitSearchSql()
        {
            // The saved advanced search of PrivilegeList is used only for an advanced search or an
            // export. Otherwise SearchSql keeps its current value.
            if (GetQueryString("searchStyle") == "Advanced" || this.Action == "Export")
            {
                SearchSql = SearchControlManager.GetSeachSql("PrivilegeList", SearchStyle.Advanced);
            }
        }

        #endregion

        protected override void InitAjaxProcess(Dictionary<string,object> data)
        {
            base.InitAjaxProcess(data);
            if( data.ContainsKey("NodeValue") )
            {
                string tArgument = data["NodeValue"].ToString();
                // This runs after the base so it overrides the base's SearchSql. A node selects
                // only its own records, unlike AjaxClickEvent, which also includes direct
                // children.
                this.SearchSql = tArgument == "root" ? "MenuTreeRelationDTO.TreeID in (select id from Eap_MenuTree) " : "MenuTreeRelationDTO.TreeID ='" + tArgument.Replace("'", "''") + "'";
                this.SearchSql += this.OrderSql;
            }
            else if( !data.ContainsKey("Action") )
            {
                // Without a node and without an Action, the grid falls back to the root filter.
                DefaultWhereSql = "MenuTreeRelationDTO.TreeID in (select id from Eap_MenuTree) ";
            }
        }
    }
}
