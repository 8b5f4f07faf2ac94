/*
 * Serves a paged list of column-set solutions and also supplies the entity-package tree shown
 * beside it, as this class implements ITree. GetData fills the tree one level at a time from the
 * DTO package service. When a node is clicked or searched, InitAjaxProcess and AjaxClickEvent turn
 * the node value into a DtoName filter: the filter keeps DTOs whose own id equals the value, or
 * whose package's inId contains it. The literal node value "root" means no filter (" 1=1 "). Node
 * values are passed through EscapeSqlValue before they are placed inside quoted SQL literals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ufida.T.BAP.Web.BaseInfo.List;
using Ufida.T.IDE.Interface;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.BAP.Web.Base;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.Web.Base.AjaxAction;
using Ufida.T.BAP.Web.Base.Attribute;
using Ufida.T.BAP.Web.Manager;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.QueryExt.DTO;

namespace Ufida.T.IDE.LANVAVIA
{
    /// <summary>
    /// UAP体系包列表的后台Controller
    /// </summary>
    [ClientObject("Ufida.T.IDE.Client.ColumnSetSolutionList")]
    public class ColumnSetSolutionListController : BaseInfoListController<IColumnSetSolutionService, ColumnSetSolutionDTO>,ITree
    {
        protected override void ImportJsFile()
        {
            base.ImportJsFile();

            // The path is built from ControllerConfigFolder and steps up one folder into Js.
            this.AddJsFile(this.ControllerConfigFolder + "../Js/ColumnSetSolutionList.js");
        }

        protected override void InitTemplateInfo()
        {
            base.InitTemplateInfo();
            // The default filter is read from the search control only on first load; on postbacks
            // the existing DefaultWhereSql is kept.
            if (!this.IsPostBack)
            {
                this.DefaultWhereSql = SearchControlManager.GetSeachSql("ColumnSetList", SearchStyle.TextStyle);
            }
        }

        protected override void InitSearchSql()
        {
            // Uses the same "ColumnSetList" search-control source as the default filter.
            this.SearchSql = SearchControlManager.GetSeachSql("ColumnSetList", SearchStyle.TextStyle);
        }

        protected override void InitAjaxProcess(Dictionary<string, object> data)
        {
            base.InitAjaxProcess(data);
            // Starts from the unfiltered condition plus ordering, so a request without NodeValue
            // lists every row in OrderSql order.
            this.SearchSql = " 1=1 ";
            this.SearchSql += this.OrderSql;

            if (data.ContainsKey("NodeValue"))
            {
                string curNodeValue = data["NodeValue"].ToString();
                // A search at the root that did not come from a node click replaces the string
                // built above, which drops OrderSql as well as the filter.
                if (curNodeValue == "root" && data.ContainsKey("Action") && data["Action"].ToString().ToLower() == "search" && data.ContainsKey("ClickNode") && data["ClickNode"].ToString().ToLower() == "false")
                {
                    this.SearchSql = " 1=1 ";
                }
                else
                {
                    // Any other case at the root still gives " 1=1 ". For any other node, the
                    // filter keeps a DTO if its id equals the node value or if its package's inId
                    // contains the node value as a substring.
                    string tempSql = "";

                    //获取父节点
                    tempSql = " (select Name from eap_DTO where (id = '" + EscapeSqlValue(curNodeValue) + "') or IDPackage in (select id from EAP_Package where inId LIKE '%" + EscapeSqlValue(curNodeValue) + "%'))";
                    //完善查询条件
                    this.SearchSql = curNodeValue == "root" ? " 1=1 " : "ColumnSetSolutionDTO.DtoName in " + tempSql;
                    // This branch keeps the ordering, unlike the root-search branch above.
                    this.SearchSql += this.OrderSql;
                }
            }
        }

        public string AddUrl
        {
            // Always empty, so no add-page address is offered.
            get { return ""; }
        }

        /// <summary>
        /// 通过AJAX技术单击节点加载子表数据
        /// </summary>
        /// <param name="data">传输上下文json数据</param>
        /// <returns>AJAX返回对象</returns>
        public ResponseData AjaxClickEvent(Dictionary<string, Object> data)
        {
            ColumnSetSolutionDTO dto = new ColumnSetSolutionDTO();
            string curNodeValue = data["NodeValue"].ToString();

            string tempSql = "";
            // A DTO node filters to that single DTO by id. A package node takes every DTO in
            // packages whose inId contains it. The "isDTO", "NodeValue", "PageIndex" and
            // "PageSize" keys must all be present, or the dictionary indexer throws.
            if (data["isDTO"].ToString().ToUpper() == "TRUE")
            {
                //获取父节点
                tempSql = " (select Name from eap_DTO where id = '" + EscapeSqlValue(curNodeValue) + "')";
            }
            else
            {
                // At the root with isDTO false, tempSql stays empty. The next statement does not
                // use it, because "root" always yields " 1=1 ".
                if (curNodeValue != "root")
                {
                    //获取父节点
                    tempSql = " (select Name from eap_DTO where IDPackage in (select id from EAP_Package where inId LIKE '%" + EscapeSqlValue(curNodeValue) + "%'))";
                }
            }
            //完善查询条件
            string tempStrSql = curNodeValue == "root" ? " 1=1 " : "ColumnSetSolutionDTO.DtoName in " + tempSql;
            string strtemp = "";
            // A configured column-set order overrides OrderSql. It is stored without the keyword,
            // so " order by " is prefixed here.
            if (string.IsNullOrEmpty(this.ColumnSetOrderSql))
            {
                strtemp = this.OrderSql;
            }
            else
            {
                strtemp = " order by " + this.ColumnSetOrderSql;
            }
            tempStrSql = tempStrSql + strtemp;

            //获取选择字段
            string selectFields = ColumnSetHelp.GetSelectFieldsByColumnSet("ColumnSetSolutionDTO", "ColumnSetSolutionDTO", this.BusinessCode);

            // Paging values from the client are set before UpdatePageSize and FindPage are called.
            // Convert.ToInt32 throws if the text is not numeric.
            this.PageIndex = Convert.ToInt32(data["PageIndex"]);
            this.PageSize = Convert.ToInt32(data["PageSize"]);
            this.UpdatePageSize();
            //调用下级方法查询数据
            UFTable data1 = this.FindPage(selectFields, tempStrSql);
            // The page of rows is returned to the Ajax caller inside ResponseData.
            return new ResponseData { Data = data1 };
        }

        private static string EscapeSqlValue(string value)
        {
            // Doubles each single quote so the value can sit inside a '...' SQL literal; null
            // comes back as null.
            return value == null ? null : value.Replace("'", "''");
        }

        public void Delete(object value, int level)
        {
        }

        public string FunctionCode
        {
            get { return ""; }
        }

        public IList<TreeNodeInfo> GetData(object value, int level)
        {
            // The root node is passed to the service as an empty parent id. Any other value is
            // passed in its string form.
            IDTOPackageService service = ServiceFactory.getService(typeof(IDTOPackageService)) as IDTOPackageService;
            UFTable temp = service.FindDTOTableByParent("ID,Name,title,IsEndNode", value.ToString() == "root" ? "" : value.ToString());
            IList<TreeNodeInfo> retValue = new List<TreeNodeInfo>();
            // A null or empty table gives an empty list, never null.
            if (temp != null && temp.Count > 0)
            {
                for (int i = 0; i < temp.Count; i++)
                {
                    // The text joins Name and title with two spaces, so Name "Sale" and title
                    // "Sales" give "Sale  Sales". IsLeaf is true only when IsEndNode converts to
                    // 1.
                    TreeNodeInfo treeNode = new TreeNodeInfo
                    {
                        IsLeaf = Convert.ToInt32(temp[i]["IsEndNode"]) == 1,
                        Text = string.Format("{0}  {1}", temp[i]["Name"], temp[i]["title"]),
                        Value = temp[i]["ID"].ToString()
                    };
                    retValue.Add(treeNode);
                }
            }
            return retValue;
        }

        public string RootName
        {
            // Caption shown for the tree's root node.
            get { return "实体包"; }
        }

        public bool Visible
        {
            get { return true; }
        }
    }
}
