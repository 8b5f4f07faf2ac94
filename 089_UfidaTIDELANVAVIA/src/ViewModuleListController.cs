/*
 * List controller for view modules. It builds the list filter from the tree node sent with each
 * Ajax request, switches to the saved advanced search for advanced queries and exports, pages the
 * list on a node click and deletes records by ID. SearchSql is the shared state: InitAjaxProcess
 * and InitSearchSql each overwrite it, and the OrderSql ordering text is appended after the
 * filter.
 */
using System;
using System.Collections.Generic;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.MetaInfo;
using System.Collections;
using Ufida.T.EAP.Aop;

using Ufida.T.IDE.Interface;
using Ufida.T.BAP.Web.Base;

using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.BAP.Web.Base.AjaxAction;
using Ufida.T.BAP.Web.BaseInfo.List;

namespace Ufida.T.IDE.LANVAVIA
{
    [Ufida.T.BAP.Web.Base.Attribute.ClientObjectAttribute("Ufida.T.IDE.Client.ViewModuleList")]
    public class ViewModuleListController : BaseInfoListController<IViewModuleService, ViewModuleDTO>
    {      
        protected override void ImportJsFile()
        {
            base.ImportJsFile();            
            base.AddJsFile(ControllerConfigFolder + "../Js/ViewModuleList.js");            
        }       

        protected override void InitTemplateInfo()
        {
            base.InitTemplateInfo();

            if (!this.IsPostBack)
            {
                this.DefaultWhereSql = " (1=1) ";
            }
        }

        private void ProcessSQL()
        {
            return;
        }

        protected override void InitAjaxProcess(Dictionary<string, object> data)
        {
            // Base runs first, so the filter written below is what SearchSql holds when this
            // returns; without a NodeValue it stays "1=1 " plus the ordering.
            base.InitAjaxProcess(data);
            this.SearchSql = "1=1 " ;
            this.SearchSql += this.OrderSql;
            if (data.ContainsKey("NodeValue"))
            {
                string nodeCode = data["NodeValue"].ToString();
                //加载页面展现时 清空简单查询条件 重新查询
                if (nodeCode == "root" && data.ContainsKey("Action") && (data["Action"].ToString().ToLower() == "search") && data.ContainsKey("ClickNode")
                    && (data["ClickNode"].ToString().ToLower() == "false"))
                {
                    // The page-load search from the root (Action "search", ClickNode "false", both
                    // compared case-insensitively) matches every row and appends no ordering.
                    this.SearchSql = "1=1 ";
                }
                else
                { 
                     // Any other node filters by package, with single quotes doubled so the value
                     // stays inside the literal: node a'b gives ViewModuleDTO.iDPackage ='a''b'
                     // followed by the ordering.
                     this.SearchSql = nodeCode == "root" ? "1=1 " : "ViewModuleDTO.iDPackage ='" + nodeCode.Replace("'", "''") + "' ";
                     this.SearchSql += this.OrderSql;
                }

            }
        }

      
        public override UFTable FindPage(string selectedFields, string whereOql)
        {
          
            return base.FindPage(selectedFields, whereOql);
        }

        protected override void InitSearchSql()
        {
            // Only advanced searches and exports replace SearchSql with the saved advanced search
            // for this list; otherwise the value set during Ajax processing is kept, since the
            // base method is not called.
            if (GetQueryString("searchStyle") == "Advanced" || this.Action == "Export")
            {
                this.SearchSql = Ufida.T.BAP.Web.Manager.SearchControlManager.GetSeachSql("ViewModuleList", SearchStyle.Advanced);
            }         
        }

        public string AddUrl
        {
            get { return ""; }
        }

        /// <summary>
        /// Pages the list over all rows in OrderSql order; page index and size come from the
        /// request and go through UpdatePageSize before FindPage runs.
        /// </summary>
        public ResponseData AjaxClickEvent(Dictionary<string, object> data)
        {
            string nodeCode = data["NodeValue"].ToString();
            string childCondition ="1=1";
            childCondition += this.OrderSql;
            string selectFields = ColumnSetHelp.GetSelectFieldsByColumnSet("ViewModuleDTO", "ViewModuleDTO", this.BusinessCode);
            this.PageIndex = Convert.ToInt32(data["PageIndex"]);
            this.PageSize = Convert.ToInt32(data["PageSize"]);
            this.UpdatePageSize();
            UFTable viewModules = FindPage(selectFields, childCondition);
            return new ResponseData() { Data = viewModules };
        }

        public void Delete(object value, int level)
        {
            // Deleting the root node does nothing, because no record stands behind it.
            if (value.ToString() == "root")
                return;

            IViewModuleService viewModuleService = ServiceFactory.getService(typeof(IViewModuleService)) as IViewModuleService;

            ViewModuleDTO viewmodule = viewModuleService.FindById(value);


            viewModuleService.Delete(viewmodule);
        }

        public string FunctionCode
        {
            get { return ""; }
        }

        public IList<TreeNodeInfo> GetData(object value, int level)
        {
            IList<TreeNodeInfo> al = new List<TreeNodeInfo>();
     
            return al;
        }

        public string RootName
        {
            get { return ""; }
        }

        public bool Visible
        {
            get { return true; }
        }
    }
}
