/*
 * Serves an inventory card page with a class tree. GetData builds the tree one level at a time
 * from inventory classes and switches to inventory items under a class that has no subclasses. A
 * leaf click or a Load request fetches one item through get, which fills in cost fields and two
 * display strings before SetDTO hands it to the page. CollectControls has to assign the control
 * fields before InitStaticVoucherTemplate and InitCulture use them. The AjaxPro methods give the
 * client an item's class chain, the business-view labels to show, and the login period as a
 * query-string fragment.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Ufida.T.BAP.Web.Base;
using Ufida.T.EAP.Aop;
using Ufida.T.AA.DTO;
using Ufida.T.EAP.Data;
using System.Data;
using Ufida.T.BAP.Web.Plugin.Control;
using Ufida.T.BAP.WebControl;
using Ufida.T.AA.Interface;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.ST.Interface;
using System.Web.UI.WebControls;
using Ufida.T.BAP.Web.Base.Attribute;
using Ufida.T.BAP.Web.Base.AjaxAction;
using AjaxPro;
using Ufida.T.EAP.WebControls;
using System.Web.UI;
using System.Web;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.BAP.Web;
using Ufida.T.BAP.Base.SystemOption;

namespace Ufida.T.ST.Report.LANVAVIA
{
    [ClientObject("Ufida.T.AA.Client.InventoryCentre")]
    public class InventoryCentreController : VoucherControllerBase<IInventoryService, InventoryDTO>, ITree
    {
        /// <summary>
        /// Label whose text InitCulture sets; it stays null until CollectControls runs.
        /// </summary>
        private Literal bizInfoLabel;
        /// <summary>
        /// Inventory reference box taken from the view in CollectControls;
        /// InitStaticVoucherTemplate later restricts its drop-down and reference lists.
        /// </summary>
        private RefComboBox refInventory;

        protected override void SetRegisterClientObjectParam(Dictionary<string, string> param)
        {
            base.SetRegisterClientObjectParam(param);

            // Three account settings go to the client as string parameters under these keys.
            // Dictionary.Add throws if the base call has already added a key with the same name.
            param.Add("SAAccount", (ServiceFactory.getService(typeof(IAccountOptionService)) as IAccountOptionService).GetAccountInfo("SA", "SAAccount").Value);
            param.Add("SAcount", (ServiceFactory.getService(typeof(ICommonOfStock)) as ICommonOfStock).GetProperty("SM", "PS").Value);
            param.Add("StdIERPInfo", (ServiceFactory.getService(typeof(ICommonOfStock)) as ICommonOfStock).GetProperty("SM", "StdIERP").Value);
        }

        #region ITree Members

        /// <summary>
        /// Returns an empty string, so the tree is given no add URL.
        /// </summary>
        public string AddUrl
        {
            get { return ""; }
        }

        /// <summary>
        /// 交互执行AjaxAction
        /// 如何交互：前台会将当前执行交互的方法名称设为Action属性（此次为AjaxClickEvent），然后创建AjaxActionContext对象，并插值数据到RequestData中去，
        /// 接着约定方法TreeClickExecuter中id为NodeId的节点被触发，然后调用服务函数，然后将该方法返回值放入到AjaxActionContext的ResponseData中去
        /// ，最后调用交互函数返回数据。
        /// </summary>
        /// <param name="ctx">ajax需要上下文件</param>
        [AjaxActionAttribute]
        public void TreeClickExecuterAction(AjaxActionContext ctx)
        {
            ResponseData result = new ResponseData();
            // Both values are read with ToString, so the request must carry non-null NodeId and
            // IsLeaf values.
            string nodeId = ctx.RequestData["NodeId"].ToString();
            string isLeaf = ctx.RequestData["IsLeaf"].ToString();
            // Only a leaf other than the root loads a record, and clicks on class nodes or the
            // root do nothing. The comparisons ignore case, so "ROOT" and "True" also match.
            if (!nodeId.ToLower().Equals("root") && !string.IsNullOrEmpty(nodeId) && isLeaf.ToLower().Equals("true"))
            {
                InventoryDTO invdto = get(nodeId);
                SetDTO(invdto);
            }
        }

        /// <summary>
        /// 树结点点击事件
        /// </summary>
        public ResponseData AjaxClickEvent(Dictionary<string, object> data)
        {
            // Action is not "Load", so the ExecuteAjaxAction override below hands any call it
            // receives straight to the base handler.
            Action = "TreeClickExecuter";
            return ExecuteAjaxActionInternal("TreeClickExecuter", data);
        }

        public void Delete(object value, int level)
        {
        }

        public string FunctionCode
        {
            get { return ""; }
        }

        /// <summary>
        /// Returns the children of one tree node, where value is the node id (or "root") and level
        /// is that node's depth. Subclasses are tried first, and a class's inventory items are
        /// returned as leaves only when the class has no subclasses.
        /// </summary>
        public IList<TreeNodeInfo> GetData(object value, int level)
        {
            IList<TreeNodeInfo> nodes = new List<TreeNodeInfo>();
            // Row-permission condition for inventory, appended to the item query for a class node
            // further down.
            string rowData = base.PrivilegeManager.GetRowAuthSql("InventoryDTO");


            IInventoryService InventoryService = (IInventoryService)ServiceFactory.getService(typeof(IInventoryService));
            IInventoryClassService InventoryClassService = (IInventoryClassService)ServiceFactory.getService(typeof(IInventoryClassService));
            // Root: the top-level classes (depth 1) are listed, ordered by code. When there are no
            // such classes, inventory items are listed flat as leaves using a blank condition.
            if (value.ToString().ToLower().Equals("root"))
            {
                UFTable tableFirstNodeCodes = InventoryClassService.FindTable("id,code,name", "depth = 1 order by code ");

                if (tableFirstNodeCodes.DataTable.Rows.Count > 0)
                {
                    foreach (DataRow dr in tableFirstNodeCodes.DataTable.Rows)
                    {
                        TreeNodeInfo New = new TreeNodeInfo();
                        New.IsLeaf = false;
                        // Node text is the code and name joined by two spaces, for example code 01
                        // and name Steel give "01  Steel". The value is the row id, which comes
                        // back as value on the next expansion.
                        New.Text = dr["code"].ToString() + "  " + dr["name"].ToString();
                        New.Value = dr["id"].ToString();
                        nodes.Add(New);
                    }
                }
                else
                {
                    UFTable tableNonClassInv = InventoryService.FindTable("id,code,name", " ");
                    if (tableNonClassInv.DataTable.Rows.Count > 0)
                    {
                        foreach (DataRow dr in tableNonClassInv.DataTable.Rows)
                        {
                            TreeNodeInfo New = new TreeNodeInfo();
                            New.IsLeaf = true;
                            New.Text = dr["code"].ToString() + "  " + dr["name"].ToString();
                            New.Value = dr["id"].ToString();
                            nodes.Add(New);
                        }
                    }

                }
            }
            else if (!value.ToString().ToLower().Equals("root"))
            {
                // Subclasses sit one level deeper. For example, expanding a class at level 1
                // queries idParent equal to that id and depth = 2. Single quotes in the id are
                // doubled before it is embedded.
                string findWhere = "idParent = '" + value.ToString().Replace("'", "''") + "' and depth =" + (level + 1).ToString();
                string findOrder = " order by code ";
                UFTable tablesubCodes = InventoryClassService.FindTable("id,code,name", findWhere + findOrder);
                if (tablesubCodes.DataTable.Rows.Count > 0)
                {
                    foreach (DataRow dr in tablesubCodes.DataTable.Rows)
                    {
                        TreeNodeInfo New = new TreeNodeInfo();
                        New.IsLeaf = false;
                        New.Text = dr["code"].ToString() + "  " + dr["name"].ToString();
                        New.Value = dr["id"].ToString();
                        nodes.Add(New);
                    }
                }
                else
                {
                    // No subclasses means a bottom-level class, so its items are fetched, limited
                    // by the row-permission condition and sorted by code. findWhere is reused here
                    // with new content.
                    findWhere = "idInventoryClass = '" + value.ToString().Replace("'", "''") + "' and " + rowData;
                    UFTable tablesubInv = InventoryService.FindTable("id,code,name", findWhere + findOrder);
                    if (tablesubInv.DataTable.Rows.Count > 0)
                    {
                        foreach (DataRow dr in tablesubInv.DataTable.Rows)
                        {
                            TreeNodeInfo New = new TreeNodeInfo();
                            New.IsLeaf = true;
                            New.Text = dr["code"].ToString() + "  " + dr["name"].ToString();
                            New.Value = dr["id"].ToString();
                            nodes.Add(New);
                        }
                    }

                }
            }
            
            // An empty result is replaced by a single placeholder node with value "NoExpand", so
            // the client always receives at least one node.
            if (nodes.Count == 0)
            {
                nodes.Add(new TreeNodeInfo() { Value = "NoExpand" });//判断树节点是否有子节点：
            }
            return nodes;
        }

        /// <summary>
        /// The root label is read from the AA global resources under the key
        /// AA_InventoryCentre_Title.
        /// </summary>
        public string RootName
        {
            get { return GetGlobalResourceObject("AA", "AA_InventoryCentre_Title").ToString(); }
        }

        public bool Visible
        {
            get { return true; }
        }

        #endregion

        /// <summary>
        /// These three overrides are empty and do not call the base, so no toolbar, control or
        /// voucher state is set here.
        /// </summary>
        protected override void SetToolbarState()
        {
        }

        protected override void SetVoucherControlState()
        {
        }

        protected override void SetVoucherState()
        {
        }

        /// <summary>
        /// 获取当前市场组织
        /// </summary>
        private MarketingOrganDTO GetCurrentMarketingOrgan()
        {
           return (ServiceFactory.getService(typeof(ICommonOfStock)) as ICommonOfStock).GetCurrentMarketingOrgan();
        }

        /// <summary>
        /// Reads the item's latest and average cost for one marketing organization. Quotes in the
        /// inventory id are doubled before it goes into the SQL text.
        /// </summary>
        private DataTable GetCostData(string idInventory,string idMarketingOrgan)
        {
            return (ServiceFactory.getService(typeof(ICommonOfStock)) as ICommonOfStock).FindTable
                                      (" select latestCost,avagCost from st_marketingorganinvprice where idinventory='" + idInventory.Replace("'", "''") + "' and idMarketingOrgan='" + idMarketingOrgan + "'");
        }

        /// <summary>
        /// 如果没有市场组织管理，则不设置存货界面中的平均成本和现行成本，否则设置为维护的值
        /// </summary>
        private InventoryDTO get(object id)
        {
            // The item is loaded through the service field. Costs are then overlaid and two
            // display strings are filled in.
            InventoryDTO inventoryDTO = InventoryService.FindById(id);
            //获取是否有市场组织管理去控制存货平均成本和现行成本的维护
            bool IsMainMarketingOrgan = (ServiceFactory.getService(typeof(ICommonOfStock)) as ICommonOfStock).IsMarketingOrganManaged();
            // The cost overlay happens only under marketing-organization management; otherwise the
            // DTO keeps the costs the service returned.
            if (IsMainMarketingOrgan)
            {
                string idMarketingOrgan = "";
                idMarketingOrgan = GetCurrentMarketingOrgan().ID.ToString();
                DataTable table = GetCostData(id.ToString(), idMarketingOrgan);
                // Each row overwrites both costs, so with several rows the last one wins, and an
                // empty value becomes 0. With no row at all, both costs are set to zero.
                if (table.Rows.Count > 0)
                {
                    foreach (DataRow dr in table.Rows)
                    {
                        inventoryDTO.LatestCost = (string.IsNullOrEmpty(dr["latestCost"].ToString())) ? Convert.ToDecimal("0.00") : Convert.ToDecimal(dr["latestCost"].ToString());
                        inventoryDTO.AvagCost = (string.IsNullOrEmpty(dr["avagCost"].ToString())) ? Convert.ToDecimal("0.00") : Convert.ToDecimal(dr["avagCost"].ToString());
                    }
                }
                else
                {
                    inventoryDTO.LatestCost = Convert.ToDecimal("0.00");
                    inventoryDTO.AvagCost = Convert.ToDecimal("0.00");
                }
            }

            // Shorthand is built from the usage flags in a fixed order, with each later label
            // appended. For example, an item that is only sale and purchase ends as "销售/采购/".
            if (inventoryDTO.IsSale)
            {
                inventoryDTO.Shorthand = "销售/";
            }
            if (inventoryDTO.IsMadeSelf)
            {
                inventoryDTO.Shorthand = inventoryDTO.Shorthand + "自制/";
            }
            if (inventoryDTO.IsMadeRequest)
            {
                inventoryDTO.Shorthand = inventoryDTO.Shorthand + "委外/";
            }
            if (inventoryDTO.IsPurchase)
            {
                inventoryDTO.Shorthand = inventoryDTO.Shorthand + "采购/";
            }
            if (inventoryDTO.IsMaterial)
            {
                inventoryDTO.Shorthand = inventoryDTO.Shorthand + "生产耗用/";
            }
            if (inventoryDTO.IsSuite)
            {
                inventoryDTO.Shorthand = inventoryDTO.Shorthand + "成套件";
            }
            // The labor-cost flag replaces everything assembled above, so it takes precedence over
            // every other usage label.
            if (inventoryDTO.IsLaborCost)
            {
                inventoryDTO.Shorthand = "劳务性存货";
            }

            if (inventoryDTO.Disabled)
            {
                inventoryDTO.InventoryDescript = "停用";
            }
            else
            {
                inventoryDTO.InventoryDescript = "正常";
            }
            return inventoryDTO;
        }

        protected override void ExecuteAjaxAction(AjaxActionContext ctx)
        {
            // Load takes the record from the first key that is present and non-null, checked in
            // the order IDInventory, ID, Code. When none applies, a new empty DTO is shown.
            if (Action == "Load")
            {
                if (ctx.RequestData.ContainsKey("IDInventory") && ctx.RequestData["IDInventory"] != null)
                {
                    SetDTO(get(ctx.RequestData["IDInventory"]));
                    return;
                }
                else if (ctx.RequestData.ContainsKey("ID") && ctx.RequestData["ID"] != null)
                {
                    SetDTO(get(ctx.RequestData["ID"]));
                    return;
                }
                else if (ctx.RequestData.ContainsKey("Code") && ctx.RequestData["Code"] != null)
                {
                    // The code itself is read from the page query string and URL-decoded twice
                    // with Encoding.Default, which undoes a value that was encoded twice.
                    String code = HttpUtility.UrlDecode(HttpUtility.UrlDecode(GetQueryString("Code"),Encoding.Default),Encoding.Default);
                    int count = 0;
                    // Fetches the first item whose Code matches. Quotes are doubled, and a null
                    // code becomes an empty string.
                    SetDTO(InventoryService.FindFirst(out count, new InventoryDTO(), "Code='" + (code ?? string.Empty).Replace("'", "''") + "'", 2));
                    return;
                }
                else
                {
                    SetDTO(new InventoryDTO());
                    return;
                }
            }

            // Every action other than Load goes to the base handler.
            base.ExecuteAjaxAction(ctx);
        }

        /// <summary>
        /// Resolved once when the controller is constructed, and used by get and by the Load
        /// action.
        /// </summary>
        IInventoryService InventoryService = (IInventoryService)ServiceFactory.getService(typeof(IInventoryService));

        protected override void InitStaticVoucherTemplate()
        {
            // Client script that creates a splitter between the tree-side and grid-side elements.
            JsRender.Add("$T.Bap.UI.Splitter.Create('tree-side','grid-side',200);");
            VoucherInfo.SetFieldValue("SkipHeight", "100");
            VoucherInfo.WebControls[0].SetFieldValue("ReadOnly", true);
            VoucherInfo.SetFieldValue("AfterLoadVoucherClientEvent", "myAfterLoadClientEvent");
            // The row-permission condition is joined with Disabled = 0 in both filters, so the
            // reference lists offer only enabled items that pass the permission check. RefWhere
            // carries a leading colon, and DropDownWhere does not.
            string isMainMarketingOrgan = base.PrivilegeManager.GetRowAuthSql("InventoryDTO");
            refInventory.DropDownWhere = " InventoryDTO.Disabled = 0 and " + isMainMarketingOrgan;
            refInventory.RefWhere = ":InventoryDTO.Disabled = 0 and " + isMainMarketingOrgan;
        }

        protected override void CollectControls(Dictionary<string, Control> viewControls)
        {
            base.CollectControls(viewControls);

            // Both controls must exist in the view under these keys. A missing key throws, and a
            // control of another type leaves the field null.
            bizInfoLabel = viewControls["bizInfoLabel"] as Literal;
            refInventory = viewControls["refInventory"] as RefComboBox;

            //脚本组合生成，在控件注入之后初始化脚本
            refInventory.ID = "refInventory";
            // The ID is fixed before the init script is generated, so the script refers to the
            // control by that ID.
            string initScript = refInventory.GetInitScript(false);
            JsRender.Add(initScript);
        }

        protected override void ImportJsFile()
        {
            base.ImportJsFile();
            AddJsFile("BAPView/Js/BaseInfoCommonCard.js");
        }

        protected override void Init(ControllerContext context)
        {
            base.Init(context);
            base.UiFunction = new NonUiFunction();
        }

        protected override void InitTemplateInfo()
        {
            base.InitTemplateInfo();

            IsModalDialog = false;
            HasHelpLink = false;
            IsUseDefaultProcess = false;
        }

        protected override void InitCulture()
        {
            //业务情况
            bizInfoLabel.Text = "业务情况";

        }

        protected override void RegisterClientEvent()
        {
            base.RegisterClientEvent();
        }
        /// <summary>
        /// 获取物料的上层分类
        /// </summary>
        [AjaxPro.AjaxMethod]
        public IList<string> GetPartnerClassInId(string idPartner)
        {
            IList<string> list = new List<string>();
            // Looks up the item's class id, then that class's inId value, and returns inId split
            // on underscores. For example, "a_b_c" gives a, b and c. Returns an empty list when
            // the item or its class row is not found.
            UFTable tableInvClassId = base.CurrentService.FindTable("IdInventoryClass", "id = '" + (idPartner ?? string.Empty).Replace("'", "''") + "'");
            if (tableInvClassId.DataTable.Rows.Count > 0)
            {
                string idInvClass = tableInvClassId.DataTable.Rows[0][0].ToString();
                IInventoryClassService InventoryClassService = (IInventoryClassService)ServiceFactory.getService(typeof(IInventoryClassService));
                UFTable tableInInvClass = InventoryClassService.FindTable("inId", "id = '" + idInvClass + "'");
                if (tableInInvClass.DataTable.Rows.Count > 0)
                {
                    string inIds = tableInInvClass.DataTable.Rows[0][0].ToString();
                    string[] inArry = inIds.Split('_');
                    for (int i = 0; i < inArry.Length; i++)
                    {
                        list.Add(inArry[i]);
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// 获取物料的业务情况
        /// </summary>
        [AjaxPro.AjaxMethod]
        public IList<string> GetBizInfoList()
        {
            IList<string> list = new List<string>();

            //省基准查询启用业务模块（供应商采购价和客户销售价显示控制）
            AccInformationDTO acc = (ServiceFactory.getService(typeof(ICommonOfStock)) as ICommonOfStock).GetProperty("SM", "PS");
            // Both settings are compared with "1". When StdIERP is "1", the supplier, customer and
            // price-comparison views are listed, and the sales-trend and cost-change views are
            // not. Otherwise the cost-change view is listed, and PS being "1" adds the sales-trend
            // view and the same three views.
            AccInformationDTO accInfo = (ServiceFactory.getService(typeof(ICommonOfStock)) as ICommonOfStock).GetProperty("SM", "StdIERP");

            list.Add("存货库龄分析");
            list.Add("库存周转率分析");
            list.Add("存货毛利预估");
            list.Add("存货资金占用");
            list.Add("存货分布情况");
            list.Add("现存量");
            if (accInfo.Value == "1")//基准环境隐藏“存货销量变化情况”
            {
                list.Add("主要供应商排名及采购价");
                list.Add("主要客户排名及销售价");
                list.Add("销售比价查询");
            }
            else
            {
                if (acc.Value == "1")
                {
                    list.Add("存货销量变化情况");
                }
                list.Add("存货成本变动情况");
                if (acc.Value == "1")
                {
                    list.Add("主要供应商排名及采购价");
                    list.Add("主要客户排名及销售价");
                    list.Add("销售比价查询");
                }
            }
     
            // The detail-ledger view is added last in every case.
            list.Add("存货明细账");

            return list;
        }

        /// <summary>
        /// 是否显示地址明细表
        /// </summary>
        [AjaxPro.AjaxMethod]
        public bool IsAddressGridVisible()
        {
            return true;//供应商、客户地址明细显示

        }

        /// <summary>
        /// 获取当前会计期间
        /// </summary>
        [AjaxPro.AjaxMethod]
        public string LoginPeriod()
        {
            AccountInfo accoutnInfo = new AccountInfo();
            String bdate, edate;
            // Both dates are formatted as yyyy-MM-dd and joined into a fragment that starts with
            // "&", ready to be appended to an existing query string.
            bdate = accoutnInfo.LoginPeriod.BeginDate.ToString("yyyy-MM-dd");
            edate = accoutnInfo.LoginPeriod.EndDate.ToString("yyyy-MM-dd");
            return "&bdate=" + bdate + "&edate=" + edate;
        }
    }
}
