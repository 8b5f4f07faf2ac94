/*
 * List controller for view sets, shown next to a menu tree. GetData fills the tree from the menu
 * service, and a node click pages the list to the view sets whose menu code starts with that
 * node's code. SearchSql is rebuilt from the saved advanced search and from each Ajax request's
 * node. A node value of "root" stands for the top of the tree.
 */
using System;
using System.Collections.Generic;
using Ufida.T.BAP.Web.Base;
using Ufida.T.IDE.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.EAP.Data;
using Ufida.T.BAP.Web.Base.AjaxAction;
using Ufida.T.EAP.QueryExt.DTO;


namespace Ufida.T.IDE.LANVAVIA
{    
    [Ufida.T.BAP.Web.Base.Attribute.ClientObjectAttribute("Ufida.T.IDE.Client.ViewSetList")]
    public class ViewSetListController : Ufida.T.BAP.Web.BaseInfo.List.BaseInfoListController<IViewSetService , ViewSetDTO> ,ITree
    {
        protected override void ImportJsFile()
        {
            base.ImportJsFile();
            base.AddJsFile(ControllerConfigFolder + "../Js/ViewSetList.js");
        }

        protected override void InitTemplateInfo()
        {
            base.InitTemplateInfo();

            if (!this.IsPostBack)
            {
                this.DefaultWhereSql = " (1=1) ";
            }
        }

        protected override void InitSearchSql()
        {
            base.InitSearchSql();
                // The saved advanced search for this list replaces whatever the base call set, on
                // every request.
                this.SearchSql = Ufida.T.BAP.Web.Manager.SearchControlManager.GetSeachSql("ViewSetList", SearchStyle.Advanced);
        }

        private void ProcessSQL()
        {
            return;
        }

        protected override void InitAjaxProcess(Dictionary<string, object> data)
        {
            // Base runs first and the filter built here replaces SearchSql; without a NodeValue it
            // stays "1=1 " plus the ordering.
            base.InitAjaxProcess(data);
            this.SearchSql = "1=1 ";
            this.SearchSql += this.OrderSql;
            if (data.ContainsKey("NodeValue"))
            {
                string nodeCode = data["NodeValue"].ToString();
                //加载页面展现时 清空简单查询条件 重新查询
                if (nodeCode == "root" && data.ContainsKey("Action") && (data["Action"].ToString().ToLower() == "search") && data.ContainsKey("ClickNode")
                    && (data["ClickNode"].ToString().ToLower() == "false"))
                {
                    // The page-load search from the root (Action "search", ClickNode "false",
                    // compared case-insensitively) matches every row and appends no ordering.
                    this.SearchSql = "1=1 ";
                }
                else
                {
                    // Node x'y gives ViewSetDTO.iDDTOPackage ='x''y' plus the ordering; the
                    // doubled quote keeps the value inside the literal.
                    this.SearchSql = nodeCode == "root" ? "1=1 " : "ViewSetDTO.iDDTOPackage ='" + nodeCode.Replace("'", "''") + "' ";
                    this.SearchSql += this.OrderSql;
                }

            }
        }

        public string AddUrl
        {
            get { return ""; }
        }

        public ResponseData AjaxClickEvent(Dictionary<string, object> data)
        {

            string nodeCode = data["NodeValue"].ToString();
                            // A node matches its own menu code and every code beneath it by
                            // prefix: node GL01 gives ViewSetDTO.Menu.Code like 'GL01%', while
                            // root matches every row.
                            string childCondition = nodeCode=="root"?"1=1 ": "ViewSetDTO.Menu.Code like '"+nodeCode.Replace("'", "''")+"%'";


                            string ordersql = "";
                            // A column-set ordering is used when present, so a column-set order of
                            // Code gives " order by Code"; otherwise OrderSql is appended as is.
                            if (string.IsNullOrEmpty(this.ColumnSetOrderSql))
                            {
                                ordersql = this.OrderSql;
                            }
                            else
                            {
                                ordersql = " order by " + this.ColumnSetOrderSql;
                            }

                            childCondition += ordersql;
                            string selectFields = ColumnSetHelp.GetSelectFieldsByColumnSet("ViewSetDTO", "ViewSetDTO", this.BusinessCode);
                            // Page index and size come from the request; a missing key throws
                            // KeyNotFoundException, and a null value converts to 0.
                            this.PageIndex = Convert.ToInt32(data["PageIndex"]);
                            this.PageSize = Convert.ToInt32(data["PageSize"]);
                            this.UpdatePageSize();
                            UFTable viewSets = FindPage(selectFields, childCondition);
                            return new ResponseData() { Data = viewSets };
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
                            // Fetches the child menus of the given code, mapping root to an empty
                            // parent so that the top level is returned.
                            IIDEMenuService menuService = ServiceFactory.getService(typeof(IIDEMenuService)) as IIDEMenuService;
                            //获取菜单相关数据
                            UFTable childrens = menuService.FindTableByParent("ID,Code,Name,EndGrade", value.ToString() == "root" ? "" : value.ToString());

                            IList<TreeNodeInfo> treeNodeDatas = new List<TreeNodeInfo>();
                            // A null or empty table yields an empty node list.
                            if (childrens != null && childrens.Count > 0)
                            {
                                for (int i = 0; i < childrens.Count; i++)
                                {

                                    // EndGrade 1 marks a leaf. The label joins code and name with
                                    // a space, so code 01 and name Sales give "01 Sales". The node
                                    // value is the bare code, the same form AjaxClickEvent matches
                                    // as a prefix.
                                    TreeNodeInfo treeNodeInfo = new TreeNodeInfo() { IsLeaf = Convert.ToInt32(childrens[i]["EndGrade"]) == 1, Text = string.Format("{0} {1}", childrens[i]["Code"], childrens[i]["Name"]), Value = childrens[i]["Code"].ToString() };

                                    // The menu's ID is carried in the MenuID attribute, because
                                    // the node value holds the code.
                                    treeNodeInfo.Attributes.Add("MenuID", childrens[i]["ID"].ToString());
                                    treeNodeDatas.Add(treeNodeInfo);
                                }
                            }

                            return treeNodeDatas;
                        }

                        public string RootName
                        {
                            get { return "菜单"; }
                        }

                        public bool Visible
                        {
                            get { return true; }
                        }
                    }
}
