/*
 * List page for business-operation main records, with a menu tree supplied through ITree. GetData
 * turns a parent menu's children into tree nodes, using the menu code as the value and the menu id
 * as an attribute. A NodeValue in Ajax data, or a click handled by AjaxClickEvent, narrows the
 * list to menus whose code starts with the node's code. Advanced search and export replace the
 * filter with SQL from the search control.
 */
using System;
using System.Collections.Generic;
using Ufida.T.BAP.Web.BaseInfo.List;
using Ufida.T.IDE.Interface;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.EAP.Data;
using Ufida.T.BAP.Web.Base.AjaxAction;
using Ufida.T.EAP.Aop;
using Ufida.T.BAP.Web.Base;
using Ufida.T.BAP.Web.Manager;
using Ufida.T.BAP.Web.Base.Attribute;
using Ufida.T.EAP.Domains;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.EAP.LANVAVIA.Menu.XmlHandler;
using Ufida.T.EAP.DataStruct;


namespace Ufida.T.IDE.LANVAVIA
{
    /// <summary>
    /// 业务操作定义列表(主表)
    /// </summary>
    [ClientObject("Ufida.T.IDE.Client.BusOperationMainList")]
    public class BusOperationListController : BaseInfoListController<IBusOperationMainService, BusOperationMainDTO>, ITree
    {

        protected override void ImportJsFile()
        {
            base.ImportJsFile();
            this.AddJsFile(this.ControllerConfigFolder + "../Js/BusOperationMainList.js");
        }

        protected override void InitTemplateInfo()
        {

            base.InitTemplateInfo();
            // The default filter is set only on the first load, not on postbacks.
            if (!this.IsPostBack)
            {
                // 设置默认过滤条件
                this.DefaultWhereSql = "(1=1)";
            }
        }

        protected override void InitAjaxProcess(Dictionary<string, object> data)
        {
            base.InitAjaxProcess(data);
            if (data.ContainsKey("NodeValue"))
            {
                string Value = data["NodeValue"].ToString();
                // A node value is used as a code prefix: "01" gives Code like '01%', which matches
                // 01, 0101 and 0102. "root" applies no filter, and OrderSql is appended straight
                // after.
                this.SearchSql = Value == "root" ? "1=1 " : "BusOperationMainDTO.Menu.Code like '" + EscapeSql(Value) + "%'";
                this.SearchSql += this.OrderSql;
            }


        }


        protected override void InitSearchSql()
        {
            base.InitSearchSql();
            // Runs after the base and replaces any SearchSql already built when the query string
            // asks for advanced search or the action is Export.
            if (this.GetQueryString("searchStyle") == "Advanced" || this.Action == "Export")
            {
                // 业务查询条件的处理
                this.SearchSql = SearchControlManager.GetSeachSql("eap_busoperationmain", Ufida.T.EAP.QueryExt.DTO.SearchStyle.Multi);
            }
        }

        public string AddUrl
        {
            get { return ""; }
        }


        /// <summary>
        /// 获取指定的树节点的数据
        /// </summary>
        public ResponseData AjaxClickEvent(Dictionary<string, object> data)
        {
            string value = data["NodeValue"].ToString();
            string searchSql = value == "root" ? "(1=1)" : "BusOperationMainDTO.Menu.Code like '" + EscapeSql(value) + "%'";
            string strOrderSec = "";
            // A column-set ordering takes precedence over the default OrderSql.
            if (string.IsNullOrEmpty(this.ColumnSetOrderSql))
            {
                strOrderSec = this.OrderSql;
            }
            else
            {
                strOrderSec = " order by " + this.ColumnSetOrderSql;
            }
            searchSql += strOrderSec;
            string Selectfields = ColumnSetHelp.GetSelectFieldsByColumnSet("BusOperationMainDTO", "BusOperationMain", this.BusinessCode); //获取查询字段列

            // The page number and size from the request are set before UpdatePageSize and
            // FindPage, which use them.
            this.PageIndex = Convert.ToInt32(data["PageIndex"]);
            this.PageSize = Convert.ToInt32(data["PageSize"]);

            //更改分页参数
            this.UpdatePageSize();

            UFTable entityTable = this.FindPage(Selectfields, searchSql);

            return new ResponseData { Data = entityTable };
        }

        public void Delete(object value, int level)
        {

        }

        public string FunctionCode
        {
            get { return ""; }
        }

        /// <summary>
        /// 查询树节点
        /// </summary>
        /// <param name="value"></param>
        /// <param name="level"></param>
        /// <returns></returns>
        public IList<TreeNodeInfo> GetData(object value, int level)
        {
            var service = (Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IIDEMenuService))) as IIDEMenuService;
            // "root" is sent as an empty parent, which fetches the top-level menus.
            UFTable result = service.FindTableByParent("ID,Code,Name,EndGrade", value.ToString() == "root" ? "" : value.ToString());
            IList<TreeNodeInfo> list = new List<TreeNodeInfo>();

            if (result != null && result.Count > 0)
            {
                for (int i = 0; i < result.Count; i++)
                {
                    var tree = new TreeNodeInfo()
                    {
                        IsLeaf = Convert.ToInt32(result[i]["EndGrade"]) == 1,
                        Text = string.Format("{0} {1}", result[i]["Code"], result[i]["Name"]),
                        Value = (result[i]["Code"]).ToString()
                    };
                    // The attribute key MenuID is the same name BusOperationEditController reads
                    // from its request data.
                    tree.Attributes.Add("MenuID", result[i]["ID"].ToString());

                    list.Add(tree);
                }

            }

            return list;
        }

        public string RootName
        {
            get { return "菜单"; }
        }

        public bool Visible
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeSql(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }


    }
}
