/*
 * Drives a dialog that recalculates inventory costs for a chosen period, for warehouses and
 * production vouchers the user ticks in two grids. Page_Load binds the search plan, whose
 * AfterBindSearchPlan handler trims the period list and stores the chosen period in
 * Session["period"]; on the first request it then fills both grids. Ajax calls from the client
 * store edited selections in Session, and btnSave_Click sends them to
 * IInventoryCosting.SaveWarehouse and then emits a script that starts the client sequence. That
 * sequence calls InventoryRestartCosting_BeforOperation, then InvenoryRestartCosting, then polls
 * CheckIsFinished. CheckIsFinished reads the Session flags that notify sets, and ClearMutex resets
 * that shared state afterwards.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.ComponentModel;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Ufida.T.EAP.SearchControl;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.SearchControl.Presenter;
using Ufida.T.EAP.WebControls.Base;
using System.Data;

using Ufida.T.AA.Interface;
using Ufida.T.SM.Interface;
using Ufida.T.EAP.QueryExt.Interface;
using Ufida.T.ST.Interface;

using Ufida.T.EAP.WebControls.Grid;
using Smart.Web.UI.WebControls;

using Ufida.T.EAP.LANVAVIA.Base;
using Ufida.T.LANVAVIA.Base;
using AjaxPro;
using Ufida.T.EAP.WebController;
using Ufida.T.ST.DTO;

using Ufida.T.EAP.LANVAVIA.Util;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Aop;
using Ufida.T.AA.DTO;

using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.SM.PeriodSetting.DTO;
using Ufida.T.SM.PeriodSetting.Interface;
using Ufida.T.EAP.CommonInterface.SystemManagement;

using System.Text;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.SM.AccountInfo.DTO;

using Ufida.T.LANVAVIA.Base.ExceptionHandler;

using Ufida.T.EAP.Logging;

using Ufida.T.BAP.Util;

using Ufida.T.EAP.Domains.DTO;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.EAP.Privilege;

using PeriodDTO = Ufida.T.SM.PeriodSetting.DTO.PeriodDTO;

namespace Ufida.T.ST.UI
{
    public partial class Stock_StockTools_RestartCostingVoucher : Ufida.T.LANVAVIA.Base.DialogPageBase, Ufida.T.EAP.Aop.AyncListener
    {
        /// <summary>
        /// Shared by Page_Load, btnSave_Click and InventoryRestartCosting_BeforOperation, which all
        /// read the plan named "Stock_RestartInventoryCosting".
        /// </summary>
        private ISearchService searchService = ServiceFactory.getService(typeof(ISearchService)) as ISearchService;

        public string currSkin = "Ufida";
        /// <summary>
        /// Filter text that InventoryRestartCosting_BeforOperation sets and InvenoryRestartCosting
        /// passes to RestartCosting; it starts empty on each page instance.
        /// </summary>
        private string whereOQL = "";

        private IWarehouseService warehouseService = ServiceFactory.getService(typeof(IWarehouseService)) as IWarehouseService;

        public string helpImgUrl = "";

        private string _helpUrl;

        /// <summary>
        /// Null and empty both count as unset, so the getter then falls back to a fixed page under
        /// the application's WebHelp folder.
        /// </summary>
        public string HelpUrl
        {
            get
            {
                if (string.IsNullOrEmpty(_helpUrl))
                {
                    return Request.ApplicationPath + "/WebHelp/T3Help.htm#navigate=PO/Query.htm";
                }
                return _helpUrl;
            }
            set
            {
                _helpUrl = value;
            }
        }

        #region webform_Load
        protected void Page_Load(object sender, System.EventArgs e)
        {
            // Publishes client-side arrays holding the two button IDs and the pair of grid IDs, so
            // page scripts can find these controls by their generated ClientID.
            Page.ClientScript.RegisterArrayDeclaration("ClientButtonControl", "'" + btUP.ClientID + "'");
            Page.ClientScript.RegisterArrayDeclaration("ClientButtonControl", "'" + btDown.ClientID + "'");
            Page.ClientScript.RegisterArrayDeclaration("sgLanMuSetControl", this.TongGrid1.ClientID + "," + this.TongGrid2.ClientID);

            // Read before the try block; its second item is checked at the end of the method to
            // decide whether the panel is shown.
            SearchPlanInfo searchPlanInfo = searchService.GetCurrentSearchPlan("Stock_RestartInventoryCosting", SearchStyle.All);
            TongColumn isNeedAudit_b = this.TongGrid1.ColumnFromName("isNeedAudit_b");//是否重新计算
            // The header becomes a raw HTML select-all box that calls client isSelected(); it
            // starts checked, matching SetCheckBox, which ticks every row when none is ticked.
            isNeedAudit_b.HeaderText = "<input type='checkbox' id = 'selectAll' onClick= 'isSelected()' checked = true />";
            isNeedAudit_b.AllowSorting = false;

            if (Session["Skin"] != null)
            {
                currSkin = Session["Skin"].ToString();
            }
            // The skin name comes from Session["Skin"] when present, otherwise from the field
            // default, so the help icon follows the user's theme.
            helpImgUrl = Request.ApplicationPath + "/App_Themes/" + currSkin + "/Images/Top/help.png";
            this.img_help.Src = helpImgUrl;


            try
            {
                new Ufida.T.EAP.LANVAVIA.Base.BasePage().RegCtlCss(this);//需要注册webcontrol中的Css至页面 
                this.MenuCode = "ST3001";
                this.RequestUrl = "Stock/StockTools/RestartCostingVoucher.aspx#480:450";
                // Registering both types lets client script call the [AjaxMethod] members of this
                // page and of AjaxSearchHelp.
                AjaxHelper.Register();
                AjaxPro.Utility.RegisterTypeForAjax(typeof(AjaxSearchHelp));
                AjaxPro.Utility.RegisterTypeForAjax(typeof(Stock_StockTools_RestartCostingVoucher));

                this.btnSave.Text = GetGlobalResourceObject("ST", "ClientTip_Common_Start").ToString();
                this.btnCancle.Text = GetGlobalResourceObject("UA", "btnCancel").ToString();

                Title = GetGlobalResourceObject("ST", "ClientTip_Common_RestartCost_Title").ToString();

                // Must be attached before LoadSearchPlan below, because that call raises the
                // event. The handler is also what sets Session["period"], which GetProCostTable
                // reads when ListLoadPro runs later in this method.
                Stock_RestartInventoryCosting.AfterBindSearchPlan += new EventHandler(Stock_RestartInventoryCosting_AfterBindSearchPlan);

                //只有当年度还未结转时，才能进行重算成本档案的操作
                if (LoginInfoHelper.IsCarriedForward())
                {
                    // Once the year is carried forward the Start button is disabled; btnSave_Click
                    // repeats the same check on the server.
                    this.btnSave.Enabled = false;
                }

                Stock_RestartInventoryCosting.LoadSearchPlan();

                tabInventoryInfo.Text = GetGlobalResourceObject("ST", "RestartCostingForWarOrder").ToString();
                tabInventoryInfo.Selected = true;
                tabInventoryInfoPage.Selected = true;
                tabPorductInfo.Text = GetGlobalResourceObject("ST", "RestartCostingForProOrder").ToString();

                UserInfo userInfo = Session["UserInfo"] as UserInfo;

                // Applies this user's saved column layout for the product grid. If
                // Session["UserInfo"] is null, the UserID access throws and the catch below
                // handles it.
                ColumnSetHelp.SetGridColumns(TongGrid2, userInfo.UserID, "RestartCostingForPorduct", "RestartCostingForPorduct", "", "", "ST3001");

                // Adds the editable selection column at index 0, wired to client
                // ClickCheckBoxForProdcut; its name isNeedAudit_b matches the data column that
                // btnSave_Click reads.
                Ufida.T.EAP.WebControls.Grid.CheckBoxColumn checkBoxColumn = new Ufida.T.EAP.WebControls.Grid.CheckBoxColumn();
                checkBoxColumn.ColumnName = "isNeedAudit_b";
                checkBoxColumn.ColumnType = "CheckBox";
                checkBoxColumn.OnClientClick = "ClickCheckBoxForProdcut";
                checkBoxColumn.Width = System.Web.UI.WebControls.Unit.Point(40);
                this.TongGrid2.InsertColumn(0, checkBoxColumn);

                TongColumn isNeedAudit_b_Product = this.TongGrid2.ColumnFromName("isNeedAudit_b");//是否重新计算
                // Same select-all header idea as the warehouse grid, calling client
                // isSelectedForProduct().
                isNeedAudit_b_Product.HeaderText = "<input type='checkbox' id = 'selectAllForProdcut' onClick= 'isSelectedForProduct()' checked = true  ReadOnly='false'/>";
                isNeedAudit_b_Product.AllowSorting = false;

                //订单列
                this.TongGrid2.SetColumnVisible("voucherid", false);

                // Both grids are bound only on the first request, after the search plan has set
                // Session["period"].
                if (!IsPostBack)
                {
                    //加载仓库列表——是从仓库表中(passorityinfodto)拿 已建未建的数据
                    ListLoadWar();

                    //加载产品列表——是从仓库产品表中(passorityinfodto)拿 已建未建的数据
                    ListLoadPro();
                }

                //除了是否重新计算的checkbox，其余所有的checkbox要设为不可修改状态
                foreach (SmartGridColumn gridColumn in TongGrid2.Columns)
                {
                    // Only the selection column stays editable; every other product grid column is
                    // disabled, and that includes any other checkbox columns from the saved
                    // layout.
                    if (gridColumn.ColumnName != "isNeedAudit_b")
                    {
                        this.TongGrid2.SetColumnEnabled(gridColumn.ColumnName, false);
                    }
                }

                // Needs at least two plan items; when the second item's begin value is "01" the
                // hidden panel is shown by clearing its display style.
                if (searchPlanInfo.SearchPlanItems[1].BeginValue == "01")
                {
                    panel.Style.Add(HtmlTextWriterStyle.Display, "");
                }
            }
            catch (Exception ex)
            {
                // Any failure in loading, including the closed-period BusinessException from
                // GetProCostTable, is passed to the shared handler for this page.
                ExceptionHandlerFactory.GetExceptionHandler(ex).Handle(this);
            }
        }
        #endregion

        #region PageControlHanle
        #region ListLoadWar
        /// <summary>
        /// Loads all warehouse rows from the costing service, applies the default selection and
        /// binds them to the warehouse grid.
        /// </summary>
        protected void ListLoadWar()
        {

            IInventoryCosting invcosting = ServiceFactory.getService(typeof(IInventoryCosting)) as IInventoryCosting;
            DataTable table = invcosting.GetWarehouse();
            SetCheckBox(table);

            this.TongGrid1.DataSource = table;
            this.TongGrid1.DataBind();
        }
        #endregion

        #region ListLoadPro
        /// <summary>
        /// Product rows come from GetProCostTable, so this throws when the session period is closed
        /// or not set.
        /// </summary>
        protected void ListLoadPro()
        {
            DataTable table = GetProCostTable();
            SetCheckBox(table);


            this.TongGrid2.DataSource = table;
            this.TongGrid2.DataBind();
        }
        #endregion

        #region SetCheckBox
        /// <summary>
        /// Applies a default selection. If no row's isNeedAudit_b reads "true" (case-insensitive),
        /// every row is set to "true"; otherwise the rows are left as they are. For example, flags
        /// false,false become true,true, while false,true stay unchanged. DBNull converts to "" and
        /// so counts as not ticked. A missing isNeedAudit_b column throws. Callers ignore the
        /// return value and bind the table they passed in.
        /// </summary>
        private DataTable SetCheckBox(DataTable t)
        {
            bool isNeedAudit_b = true;
            if (t == null)
            {
                return new DataTable();
            }
            foreach (DataRow dr in t.Rows)
            {
                string ret = dr["isNeedAudit_b"] == null ? "" : dr["isNeedAudit_b"].ToString().ToLower();
                if (ret.Equals("true"))
                {
                    isNeedAudit_b = false;
                }
            }
            if (isNeedAudit_b)
            {
                foreach (DataRow dr in t.Rows)
                {
                    dr["isNeedAudit_b"] = "true";
                }
            }
            return t;
        }
        #endregion

        /// <summary>
        /// Expects Session["period"] in "year.month" form, for example "YYYY.03", which gives year
        /// YYYY and month 3 after Convert.ToInt16. A value without a dot makes sprit[1] throw.
        /// </summary>
        public DataTable GetProCostTable()
        {
            string period = Session["period"].ToString();
            string[] sprit = period.Split('.');
            string year = sprit[0];
            string month = sprit[1];

            IPeriodService periodService = ServiceFactory.getService(typeof(IPeriodService)) as IPeriodService;
            PeriodDTO dto = new PeriodDTO();

            // Fills dto with the period record for that year and month; its closing flag and
            // BeginDate drive the rest of the method.
            periodService.GetPeriodInfo(Convert.ToInt16(year), Convert.ToInt16(month), ref dto);
            //年度已经结转不可以重算
            if (dto.IsBizTerminalClosing)
            {
                // Closed periods are refused with error code ST8000017, which callers pass to the
                // exception handler.
                throw new BusinessException("ST8000017");
            }

            IInventoryCosting invcosting = ServiceFactory.getService(typeof(IInventoryCosting)) as IInventoryCosting;
            string UserdefnvcPri = "";
            string UserdefnvcPub = "";
            string Userdefdecm = "";
            string Userdefdecm_1 = "";

            // Runs i = 1 to 6 and builds four lists of user-defined columns, private and public
            // text and decimal fields. That gives 24 "dto.…" entries, each followed by a comma;
            // the private decimal entries carry a leading space.
            for (int i = 1; i < 7; i++)
            {
                UserdefnvcPri = UserdefnvcPri + "dto.priuserdefnvc" + i + ",";
                UserdefnvcPub = UserdefnvcPub + "dto.pubuserdefnvc" + i + ",";
                Userdefdecm = Userdefdecm + " dto.priuserdefdecm" + i + ",";
                Userdefdecm_1 = Userdefdecm_1 + "dto.pubuserdefdecm" + i + ",";
            }

            string strOql = UserdefnvcPri + UserdefnvcPub + Userdefdecm + Userdefdecm_1;
            // Removes only the final trailing comma, leaving a valid comma-separated select list.
            strOql = strOql.Remove(strOql.LastIndexOf(","));

            // Limits product vouchers to those dated on or after the period's begin date, written
            // as yyyy-MM-dd.
            string where = " dto.voucherdate >= '" + dto.BeginDate.ToString("yyyy-MM-dd") + "' ";

            DataTable rt = invcosting.GetProdcutCost(strOql, where);
            return rt;

        }

        /// <summary>
        /// Starts a recalculation. It saves the selected warehouses and vouchers, checks the
        /// period, and then triggers the client-side RestartCosting sequence.
        /// </summary>
        protected void btnSave_Click(object sender, EventArgs e)
        {
            try
            {
                //只有当年度还未结转时，才能进行重算成本档案的操作
                if (LoginInfoHelper.IsCarriedForward())
                {
                    // Returns silently with no message; the button is normally already disabled by
                    // Page_Load in this state.
                    return;
                }

                //点击“期初仓库产品”以后点击“开始”时,执行SAAS默认的保存方案,有报错提示先保存方案再重算
                Stock_RestartInventoryCosting.SetAsCurrentPlan();
                // SetAsCurrentPlan runs first so that this read, and the later filter built in
                // InventoryRestartCosting_BeforOperation, see the values the user just entered.
                SearchPlanInfo searchPlanInfo = searchService.GetCurrentSearchPlan("Stock_RestartInventoryCosting", SearchStyle.All);
                // The first plan item is the period, "year.month"; a value without a dot throws at
                // sprit[1] and goes to the catch.
                string currentPeriod = searchPlanInfo.SearchPlanItems[0].BeginValue;
                string[] sprit = currentPeriod.Split('.');
                string year = sprit[0];
                string month = sprit[1];

                // Rows with a true isNeedAudit_b are collected from the grids' data tables.
                // Boolean.Parse accepts only true/false text and throws on anything else,
                // including an empty value.
                DataTable warTable = TongGrid1.DataSource as DataTable;
                DataTable proTable = TongGrid2.DataSource as DataTable;

                //保存仓库
                int num = 1;
                // Builds "seq,id" pairs with warehouses numbered from 1. For example, checked
                // warehouses A and B give "1,A,2,B".
                StringBuilder sb = new StringBuilder();
                foreach (DataRow temdr in warTable.Rows)
                {
                    if (Boolean.Parse(temdr["isNeedAudit_b"].ToString()))
                    {
                        string warId = temdr["warehouseID"].ToString();
                        if (sb.Length == 0)
                        {
                            sb.Append(num).Append(",").Append(warId);
                        }
                        else
                        {
                            sb.Append(",").Append(num).Append(",").Append(warId);
                        }
                        num++;

                    }
                }

                //保存产品
                int num1 = 1001;
                // Product vouchers use the same pair format but are numbered from 1001, so one
                // checked voucher V gives "1001,V".
                StringBuilder sb1 = new StringBuilder();
                foreach (DataRow dr in proTable.Rows)
                {
                    if (Boolean.Parse(dr["isNeedAudit_b"].ToString()))
                    {
                        string voucherid = dr["voucherid"].ToString();
                        if (sb1.Length == 0)
                        {
                            sb1.Append(num1).Append(",").Append(voucherid);
                        }
                        else
                        {
                            sb1.Append(",").Append(num1).Append(",").Append(voucherid);
                        }
                        num1++;

                    }
                }

                IInventoryCosting invcosting = ServiceFactory.getService(typeof(IInventoryCosting)) as IInventoryCosting;

                // A selection stored in Session by the SaveWarehouse Ajax call takes precedence
                // over the string built from the grid; ClearMutex removes both keys.
                string warString = Session["warID"] == null ? sb.ToString() : Session["warID"].ToString();
                string voucherString = Session["voucherid"] == null ? sb1.ToString() : Session["voucherid"].ToString();

                // Joins the two lists with a comma when both exist, for example "1,A,1001,V". When
                // only one exists it is sent alone, and when both are empty an empty string is
                // sent.
                if (!string.IsNullOrEmpty(voucherString) && !string.IsNullOrEmpty(warString))
                {
                    invcosting.SaveWarehouse(warString + "," + voucherString);
                }
                else if (string.IsNullOrEmpty(warString) && !string.IsNullOrEmpty(voucherString))
                {
                    invcosting.SaveWarehouse(voucherString);
                }
                else if (!string.IsNullOrEmpty(warString) && string.IsNullOrEmpty(voucherString))
                {
                    invcosting.SaveWarehouse(warString);
                }
                else
                {
                    invcosting.SaveWarehouse("");
                }

                // The closed-period check runs after SaveWarehouse, so the selection is already
                // stored when ST8000017 is thrown; the only effect is that no restart script is
                // emitted.
                IPeriodService periodService = ServiceFactory.getService(typeof(IPeriodService)) as IPeriodService;
                PeriodDTO dto = new PeriodDTO();
                periodService.GetPeriodInfo(Convert.ToInt16(year), Convert.ToInt16(month), ref dto);
                //年度已经结转不可以重算
                if (dto.IsBizTerminalClosing)
                {
                    throw new BusinessException("ST8000017");
                }

                // The deferred startup script calls client RestartCosting() once the page reloads,
                // which runs the Ajax steps below.
                ClientScript.RegisterStartupScript(this.GetType(), "info", @"<script defer=""defer"">RestartCosting();</script>");

            }
            catch (Exception ex1)
            {
                ExceptionHandlerFactory.GetExceptionHandler(ex1).Handle(this);
            }
        }

        /// <summary>
        /// Returns the first period not yet terminally processed, as year plus "." plus a two-digit
        /// period number. IID 3 gives "….03", and IID 11 stays "….11". The result is compared
        /// against period list items in AfterBindSearchPlan.
        /// </summary>
        private string GetFirstNoProcessedPeriod()
        {
            Ufida.T.EAP.CommonInterface.SystemManagement.AccountInfo service = ServiceFactory.getService(typeof(Ufida.T.EAP.CommonInterface.SystemManagement.AccountInfo)) as Ufida.T.EAP.CommonInterface.SystemManagement.AccountInfo;
            Ufida.T.EAP.DataStruct.Context.PeriodDTO dto = service.GetFirstNoTerminalProcessedPeriod();
            string year;
            string id;
            int length;
            year = ((PeriodDTO)dto).ICurrentYear.ToString();
            id = ((PeriodDTO)dto).IID.ToString();

            length = int.Parse(id);
            if (length < 10)
            {
                id = "0" + id;
            }

            string value = year + '.' + id;
            return value;
        }

        #region Stock_RestartInventoryCosting_AfterBindSearchPlan
        /// <summary>
        /// Wires client handlers onto the search plan's filters. It relies on fixed positions 0–3
        /// (period, warehouse combo, two checkboxes) and on the names isProdouctionCostSelect and
        /// idwarehouse, so changing the plan's filter order breaks the casts.
        /// </summary>
        private void Stock_RestartInventoryCosting_AfterBindSearchPlan(object sender, EventArgs e)
        {
            try
            {
                Ufida.T.EAP.Logging.ILog log = LogManager.GetLogger("重新计价");
                SimpleSearchControl sender1 = (SimpleSearchControl)sender;
                FilterRefComboBox periodSearcherControl = (FilterRefComboBox)sender1.FilterControls[0];
                Ufida.T.EAP.WebControls.RefComboBox periodPauseComboBox = periodSearcherControl.SearcherControl1 as Ufida.T.EAP.WebControls.RefComboBox;
                FilterRefComboBox warehouseComboBoxControl = (FilterRefComboBox)sender1.FilterControls[1];
                Ufida.T.EAP.WebControls.RefComboBox warehouseComboBox = warehouseComboBoxControl.SearcherControl1 as Ufida.T.EAP.WebControls.RefComboBox;
                warehouseComboBox.OnRefChanged = "onValueChangeHandler";
                FilterCheckBox notAddCheckBoxControl = (FilterCheckBox)sender1.FilterControls[2];
                CheckBox notAddCheckBox = notAddCheckBoxControl.SearcherControl1 as CheckBox;
                notAddCheckBox.Attributes.Add("onclick", "voucherCostChange();");

                FilterCheckBox transNotHaveCheckBoxControl = (FilterCheckBox)sender1.FilterControls[3];
                CheckBox transNotHaveCheckBox = transNotHaveCheckBoxControl.SearcherControl1 as CheckBox;
                transNotHaveCheckBox.Attributes.Add("onclick", "transCostChange();");

                //根据系统选项限制，显示是否按生产订单重算入库成本
                FilterCheckBox isProdouctionCostSelectCheckBoxControl = (FilterCheckBox)sender1.FilterControls["isProdouctionCostSelect"];
                CheckBox isProdouctionCostSelectCheckBox = isProdouctionCostSelectCheckBoxControl.SearcherControl1 as CheckBox;
                isProdouctionCostSelectCheckBox.Attributes.Add("onclick", "isProdouctionCostSelectChange();");

                IAccountOptionService service = ServiceFactory.getService(typeof(IAccountOptionService)) as IAccountOptionService;
                AccInformationDTO dto = service.GetAccountInfo("SM", "Manufacture");
                // The warehouse combo is disabled and the production-cost option hidden unless
                // both hold: the current marketing organ's ID equals this fixed value, and the SM
                // Manufacture account option is "1".
                if (((MarketingOrganDTO)GetCurrentMarketingOrgan()).ID.ToString().ToUpper() != "4AD74463-E871-4DC1-BEB0-6E6EAA0A6386" || (!dto.Value.Equals("1")))
                {
                    warehouseComboBoxControl.Enabled = false;
                    isProdouctionCostSelectCheckBoxControl.Visible = false;
                }

                if (sender1.FilterControls["idwarehouse"] != null)
                {
                    FilterMultiRefTextBox warehouseMultiRefControl = (FilterMultiRefTextBox)sender1.FilterControls["idwarehouse"];
                    Ufida.T.EAP.WebControls.MultiRefTextBox warehouseMultiRef = warehouseMultiRefControl.SearcherControl1 as Ufida.T.EAP.WebControls.MultiRefTextBox;
                    warehouseMultiRef.OnRefClicked = "onWarValueChange";
                    warehouseMultiRef.OnRefChanged = "onWarValueChange";

                    // Limits the warehouse reference to warehouses of the current user's marketing
                    // organ.
                    warehouseMultiRef.RefWhere = " warehousedto.idMarketingOrgan= " + "'" + ((MarketingOrganDTO)GetCurrentMarketingOrgan()).ID + "'";
                }

                // The period list is cut so it starts at the first unprocessed period, which keeps
                // already-processed periods from being chosen.
                string t = GetFirstNoProcessedPeriod();
                periodPauseComboBox.OnRefChanged = "onDateChange";

                IList<EnumItem> newlst = new List<EnumItem>();
                log.Error("rcbox.EnumItems.Count：" + periodPauseComboBox.EnumItems.Count);
                // Finds the first item whose ToString equals t, then copies it and every later
                // item. For example, items P1,P2,P3,P4 with t equal to P3 give P3,P4. When nothing
                // matches, newlst stays empty.
                for (int i = 0; i < periodPauseComboBox.EnumItems.Count; i++)
                {
                    if (periodPauseComboBox.EnumItems[i].ToString() == t)
                    {
                        for (; i < periodPauseComboBox.EnumItems.Count; i++)
                        {
                            newlst.Add(periodPauseComboBox.EnumItems[i]);

                        }
                        break;
                    }
                }
                //修改年度结转后，本期i打开重算成本下拉框中没有任何数据导致IIS Restart的问题
                if (periodPauseComboBox.Code != "" && newlst.Count == 0)
                {
                    // Fallback when nothing matched but the combo holds a code such as "YYYY.07".
                    // It builds "YYYY.01", "YYYY.02" and "YYYY.03" with positions 0–2, so the list
                    // is never left empty.
                    log.Error("newlst没有数据");
                    string code = periodPauseComboBox.Code;
                    string[] arr = code.Split('.');
                    string year = arr[0];
                    for (int i = 0; i < 3; i++)
                    {
                        string month = (i + 1).ToString("00");
                        EnumItem enm = new EnumItem();
                        enm.Code = year + "." + month;
                        enm.EnumId = "80877194-b98a-485c-8082-e9ceba40ed30";
                        enm.Id = year + "." + month;
                        enm.Name = year + "." + month;
                        enm.Position = i;
                        newlst.Add(enm);
                    }
                    log.Error("newlst.Count：" + newlst.Count);
                }

                // Replaces the combo's items; an empty code with no match leaves the list empty.
                periodPauseComboBox.EnumItems = newlst;

                // Stores the displayed period so GetProCostTable, called by ListLoadPro and
                // OnDateChange, knows which period to load.
                Session["period"] = periodPauseComboBox.Text;
            }
            catch (Exception ex)
            {
                Ufida.T.LANVAVIA.Base.ExceptionHandler.ExceptionHandlerFactory.GetExceptionHandler(ex).Handle(this);
            }

        }
        #endregion
        #endregion

        #region Ajax执行方法
        #region OnDateChange
        /// <summary>
        /// Called by the client when the period changes. It updates Session["period"] and returns
        /// fresh product rows; SetCheckBox is not applied here.
        /// </summary>
        [AjaxMethod]
        public DataTable OnDateChange(string period)
        {
            Session["period"] = period;
            return GetProCostTable();
        }
        #endregion

        #region GetWarForWarIds
        /// <summary>
        /// Expects a trailing comma, which is cut off, so "'a','b'," becomes "'a','b'". A lone "''"
        /// becomes an empty filter. Input with no comma makes Remove throw, because LastIndexOf
        /// returns -1.
        /// </summary>
        [AjaxMethod]
        public DataTable GetWarForWarIds(string warids)
        {
            IInventoryCosting invcosting = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IInventoryCosting)) as IInventoryCosting;
            warids = warids.Remove(warids.LastIndexOf(","));
            if (warids.Equals("''"))
            {
                warids = "";
            }
            return invcosting.GetWarehouse(warids);
        }
        #endregion

        #region SaveWarehouse
        /// <summary>
        /// Records a client-side selection: isProduct picks the voucherid key, otherwise warID. An
        /// empty string is stored as null so btnSave_Click falls back to the grid. A null param
        /// throws on ToString.
        /// </summary>
        [AjaxMethod]
        public void SaveWarehouse(bool isProduct, object param)
        {
            if (string.IsNullOrEmpty(param.ToString()))
            {
                param = null;
            }
            if (isProduct)
            {
                Session["voucherid"] = param;
                return;
            }
            Session["warID"] = param;
        }
        #endregion

        #region   InvenoryRestartCosting
        /// <summary>
        /// Both result keys are cleared first so CheckIsFinished cannot report an earlier run's
        /// outcome. The async service is given this page as listener, so notify is called when the
        /// run ends.
        /// </summary>
        [AjaxMethod]
        public void InvenoryRestartCosting()
        {
            Session["__InvenoryRestartCosting_Flag_Ajax__"] = null;
            Session["InvenoryRestartCosting_Error"] = null;
            IInventoryCosting invcosting = ServiceFactory.getAyncService(typeof(IInventoryCosting), this) as IInventoryCosting;
            invcosting.RestartCosting(this.whereOQL);
        }
        #endregion

        #region InventoryRestartCosting_BeforOperation
        /// <summary>
        /// Builds the filter from the current search plan, keeps it in whereOQL, and asks the
        /// service to check it first. The list returned holds [flag == 2, date]. On an exception
        /// the handler runs and the list comes back empty.
        /// </summary>
        [AjaxMethod]
        public List<object> InventoryRestartCosting_BeforOperation()
        {
            List<object> obj = new List<object>();
            try
            {
                this.whereOQL = searchService.GetCurrentSearchPlanSQLWhere("Stock_RestartInventoryCosting", SearchStyle.All);
                string date = DateTime.Now.ToString("yyyy-MM-dd");
                IInventoryCosting invcosting = ServiceFactory.getService(typeof(IInventoryCosting)) as IInventoryCosting;
                int flag = invcosting.RestartCostingCheck(this.whereOQL, out date);
                obj.Add(flag == 2);
                obj.Add(date);
            }
            catch (Exception ex)
            {
                ExceptionHandlerFactory.GetExceptionHandler(ex).Handle(this);
            }
            return obj;
        }
        #endregion

        #region CheckIsFinished
        /// <summary>
        /// 查询任务是否执行完成；以及检查登陆用户是否还存在，如果不存在，则自动关闭页面
        /// </summary>
        /// <returns></returns>
        [AjaxMethod]
        public string CheckIsFinished()
        {
            // Checked in order: a stored error message wins, then "true" for success, then a fixed
            // restart marker when the session user is gone. An empty string means the run is still
            // going.
            if (Session["InvenoryRestartCosting_Error"] != null)
            {
                String msg = Session["InvenoryRestartCosting_Error"].ToString();
                return msg;
            }
            else if (Session["__InvenoryRestartCosting_Flag_Ajax__"] != null)
            {
                return "true";
            }
            else if (Session["UserInfo"] == null)// 用户不存在的情况下，页面关闭
            {
                return "IIS Restart!";
            }

            return "";
        }
        #endregion

        #region IsCarriedForward
        /// <summary>
        /// 点击开始按钮进行重计算，应该首先判断当年度是否已经结转
        /// </summary>
        /// <returns></returns>
        [AjaxMethod]
        public bool IsCarriedForward()
        {
            // Lets client script repeat the carried-forward check before starting, with the same
            // result the server-side checks use.
            if (LoginInfoHelper.IsCarriedForward())
            {
                return true;
            }
            return false;
        }
        #endregion

        #region ClearMutex
        /// <summary>
        /// Resets the session selections and period so the next run starts from the grids. The task
        /// ID arrives URL-encoded and is decoded before the mutex is released. Any exception is
        /// swallowed.
        /// </summary>
        [AjaxMethod]
        public void ClearMutex(string taskID)
        {
            try
            {
                Ufida.T.EAP.Mutex.Interface.IMutex service = ServiceFactory.getService(typeof(Ufida.T.EAP.Mutex.Interface.IMutex)) as Ufida.T.EAP.Mutex.Interface.IMutex;
                Session["voucherid"] = null;
                Session["warID"] = null;
                Session["period"] = null;
                service.ClearMutex(this.Server.UrlDecode(taskID));
            }
            catch (System.Exception)
            {
            }
        }
        #endregion
              
        #region notify
        /// <summary>
        /// Callback from the async RestartCosting. A BusinessException is turned into the ST
        /// resource text for its ErrorCode, formatted with OperatingValue, and an empty format is
        /// used when no resource exists. Other exceptions store their Message, and any other result
        /// sets the success flag that CheckIsFinished polls.
        /// </summary>
        public void notify(bool success, object returnObj, string method)
        {
            if (returnObj is BusinessException)
            {
                string errorMsg = GetGlobalResourceObject("ST", ((BusinessException)returnObj).ErrorCode) == null ? "" :
                    GetGlobalResourceObject("ST", ((BusinessException)returnObj).ErrorCode).ToString();
                Session["InvenoryRestartCosting_Error"] = String.Format(errorMsg, ((BusinessException)returnObj).OperatingValue);
            }
            else if (returnObj is Exception)
            {
                Session["InvenoryRestartCosting_Error"] = ((Exception)returnObj).Message;
            }
            else
            {
                Session["__InvenoryRestartCosting_Flag_Ajax__"] = "true";
            }
        }
        #endregion
        #endregion

        #region 静态方法
        /// <summary>
        /// Gets the current user from IUserService and returns its marketing organ; the cast
        /// assumes the service returns the DTO UserDTO type.
        /// </summary>
        public static MarketingOrganDTO GetCurrentMarketingOrgan()
        {
            IUserService service = (IUserService)ServiceFactory.getService(typeof(IUserService));
            Ufida.T.EAP.Privilege.UserDTO dto = service.GetCurrentUser();
            return ((Ufida.T.EAP.Privilege.DTO.UserDTO)dto).MarketingOrganDTO;
        }
        #endregion
    }
}
