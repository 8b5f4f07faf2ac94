/*
 * Drives the voucher list page: the tree shows DTO packages and the grid lists vouchers filtered
 * by the chosen node. Both InitAjaxProcess and AjaxClickEvent turn a node value into a SQL filter
 * on VoucherInfo.DtoName. The root node means no DtoName filter. Any other node keeps DTOs whose
 * id equals the value or whose package's inId contains it; AjaxClickEvent uses the isDTO flag to
 * choose between those two cases. GetData fills the tree one level of children per call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ufida.T.BAP.Web.Base.Attribute;
using Ufida.T.IDE.Interface;
using Ufida.T.EAP.SystemObject;
using Ufida.T.BAP.Web.BaseInfo.List;
using Ufida.T.EAP.Data;
using Ufida.T.BAP.Web.Base;
using Ufida.T.BAP.Web.Base.AjaxAction;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.EAP.Aop;

namespace Ufida.T.IDE.LANVAVIA
{
    [ClientObject("Ufida.T.IDE.Client.VoucherListController")]
    public class VoucherListController : BaseInfoListController<IVoucherService, VoucherInfo>,ITree
    {

        protected override void ImportJsFile()
        {
            base.ImportJsFile();
            AddJsFile(ControllerConfigFolder + "../Js/VoucherListController.js");
        }

        #region 列表模板设置
        protected override void InitTemplateInfo()
        {
            base.InitTemplateInfo();
        }
        #endregion

        protected override void InitAjaxProcess(Dictionary<String, Object> data)
        {
            base.InitAjaxProcess(data);
            // The list starts unfiltered with the base order appended. This stays in place when
            // the request has no NodeValue.
            SearchSql = "1=1 ";
            SearchSql += OrderSql;

            if (data.ContainsKey("NodeValue"))
            {
                String nodeValue = data["NodeValue"].ToString();
                // A search started from root without a node click gets 1=1 alone, with no order
                // clause.
                if (nodeValue == "root" && data.ContainsKey("Action") && data["Action"].ToString().ToLower() == "search"
                    && data.ContainsKey("ClickNode") && data["ClickNode"].ToString().ToLower() == "false")
                {
                    SearchSql = "1=1 ";
                }
                else
                {
                    String condDTO = "";
                    if (nodeValue == "root")
                    {
                        condDTO = "";
                    }
                    else
                    {
                        // Doubling quotes keeps the node value inside its string literals in both
                        // subqueries.
                        String safeValue = EscapeSqlValue(nodeValue);
                        condDTO = " (select Name from eap_DTO where (id = '" + safeValue +
                            "') or IDPackage in (select id from EAP_Package where inId LIKE '%" + safeValue + "%'))";
                    }
                    SearchSql = nodeValue == "root" ? " 1=1 " : "VoucherInfo.DtoName in " + condDTO;
                    SearchSql += OrderSql;
                }
            }
        }

        /// <summary>
        /// 搜索控件
        /// </summary>
        protected override void InitSearchSql()
        {
            base.InitSearchSql();
            // Replaces the filter from the base call with the one built from the
            // IDE_VoucherSearchCondition search control, using the OnlyVisitSelf style.
            SearchSql = BAP.Web.Manager.SearchControlManager.GetSeachSql("IDE_VoucherSearchCondition"
                , EAP.QueryExt.DTO.SearchStyle.OnlyVisitSelf);
        }

        private static string EscapeSqlValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        #region 树形接口
        public string AddUrl
        {
            get { return ""; }
        }

        public ResponseData AjaxClickEvent(System.Collections.Generic.Dictionary<string, object> data)
        {
            // Builds the node filter, puts the column-set order ahead of the page's base order,
            // and then loads one page of the column-set fields.
            ColumnSetSolutionDTO dto = new ColumnSetSolutionDTO();

            String nodeValue = data["NodeValue"].ToString();
            String safeValue = EscapeSqlValue(nodeValue);

            String condDTO = "";
            // When isDTO is TRUE, the filter matches that single DTO. Otherwise a non-root node
            // matches every DTO in packages whose inId contains the value. The data must carry
            // NodeValue, isDTO, PageIndex and PageSize, or the dictionary indexer throws.
            if (data["isDTO"].ToString().ToUpper() == "TRUE")
            {
                condDTO = " (select Name from eap_DTO where id = '" + safeValue + "')";
            }
            else
            {
                if (nodeValue != "root")
                {
                    condDTO = " (select Name from eap_DTO where IDPackage in " +
                        "(select id from EAP_Package where inId LIKE '%" + safeValue + "%'))";
                }
            }

            String cond = nodeValue == "root" ? " 1=1 " : "VoucherInfo.DtoName in " + condDTO;
            // Example: with OrderSql order by Code and ColumnSetOrderSql Name desc, the filter
            // ends with order by Name desc, Code. If both are empty, no order clause is added.
            String baseOrder = (OrderSql ?? "").Trim();
            if (baseOrder.StartsWith("order by", StringComparison.OrdinalIgnoreCase))
            {
                baseOrder = baseOrder.Substring("order by".Length).Trim();
            }
            String order = String.Join(", ", new[] { ColumnSetOrderSql, baseOrder }.Where(o => !String.IsNullOrEmpty(o)));
            if (order.Length > 0)
                cond += " order by " + order;

            String fields = ColumnSetHelp.GetSelectFieldsByColumnSet("VoucherInfo", "VoucherDTO", BusinessCode);

            // Paging values come from the request and are applied before FindPage runs.
            this.PageIndex = Convert.ToInt32(data["PageIndex"]);
            this.PageSize = Convert.ToInt32(data["PageSize"]);
            this.UpdatePageSize();
            UFTable pageInfo = FindPage(fields, cond);

            return new ResponseData { Data = pageInfo };
        }

        /// <summary>
        /// Deleting a tree node does nothing here.
        /// </summary>
        public void Delete(object value, int level)
        {
        }

        public string FunctionCode
        {
            get { return ""; }
        }

        public System.Collections.Generic.IList<TreeNodeInfo> GetData(object value, int level)
        {
            IDTOPackageService service = ServiceFactory.getService(typeof(IDTOPackageService)) as IDTOPackageService;
            // The root node maps to an empty parent, which lists the top-level packages. Each row
            // becomes a node with title as text, ID as value, and IsLeaf set when IsEndNode equals
            // 1.
            UFTable childTable = service.FindDTOTableByParent("ID,Name,title,IsEndNode", value.ToString() == "root" ? "" : value.ToString());
            IList<TreeNodeInfo> treeList = new List<TreeNodeInfo>();
            if (childTable != null && childTable.Count > 0)
            {
                for (int k = 0; k < childTable.Count; k++)
                {
                    TreeNodeInfo child = new TreeNodeInfo();
                    child.IsLeaf = Convert.ToInt32(childTable[k]["IsEndNode"]) == 1;
                    child.Text = string.Format("{0}", childTable[k]["title"]);
                    child.Value = childTable[k]["ID"].ToString();
                    treeList.Add(child);
                }
            }

            return treeList;
        }

        public string RootName
        {
            get { return "实体包"; }
        }
        public Boolean Visible
        {
            get { return true; }
        }
        #endregion
    }
}
