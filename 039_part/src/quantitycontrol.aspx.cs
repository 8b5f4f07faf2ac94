/*
 * Builds a dialog that lists stock shortfalls and stock-limit breaches for a voucher, using data
 * placed in session before the page opens. InitData reads up to five tables from a per-user
 * session dictionary, and each table that is present turns on one category: available, existing,
 * location, top or low. Page_Load then runs InitControls, InitColumnSet and BindData. These show
 * only the tabs and grids for the active categories and pick a button mode from the control modes
 * the stock service reports. Two AjaxPro methods reread the same session data to fill in available
 * quantities on the client and check the high/low stock control password.
 */
using System;
using System.Data;
using System.Collections.Generic;
using Ufida.T.EAP.Aop;
using Ufida.T.LANVAVIA;
using Ufida.T.LANVAVIA.Privilege;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.WebControls.Grid;
using Ufida.T.EAP.WebControls;
using System.Web.UI;
using System.Web.UI.WebControls;
using Ufida.T.ST.UIcommon;
using AjaxPro;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.ST.Interface;

    [AjaxNamespace("QuantityAvailable")]
    public partial class UA_CommonStock_QuantityControl : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
    {
        #region Profile
            /// <summary>
            /// Returns Context.Profile cast to DefaultProfile, so the cast fails if the configured
            /// profile type is not DefaultProfile or a subclass.
            /// </summary>
            protected System.Web.Profile.DefaultProfile Profile
            {
                get { return (System.Web.Profile.DefaultProfile)Context.Profile; }
            }

            protected System.Web.HttpApplication ApplicationInstance
            {
                get { return Context.ApplicationInstance; }
            }
        #endregion

        /// <summary>
        /// 是否管控可用量
        /// </summary>
        public bool ControlAvailable { get; set; }

        /// <summary>
        /// 是否管控现存量
        /// </summary>
        public bool ControlExisting { get; set; }

        /// <summary>
        /// 是否管控超最高库存
        /// </summary>
        public bool ControlTop { get; set; }

        /// <summary>
        /// 是否管控超最低库存
        /// </summary>
        public bool ControlLow { get; set; }

        /// <summary>
        /// 货位结存量
        /// </summary>
        public bool ControlLocation { get; set; }

        /// <summary>
        /// These tables are filled only by InitData (and availableTable also by
        /// GetIndexAndQuantity) from the session dictionary, and stay null when the dictionary or
        /// its key is missing. BindData reads a table only when its Control* flag is true, and
        /// InitData sets a flag only after it finds that table non-null.
        /// </summary>
        private Ufida.T.EAP.Data.UFTable availableTable = null; 
        private Ufida.T.EAP.Data.UFTable esistedTable = null;
        private Ufida.T.EAP.Data.UFTable topTable = null;
        private Ufida.T.EAP.Data.UFTable lowTable = null;
        private Ufida.T.EAP.Data.UFTable locationTable = null;


        /// <summary>
        /// Runs on every request, postbacks included, so the whole dialog is rebuilt each time from
        /// session.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            //处理前进后退的问题
            Response.Expires = 0;
            Response.Cache.SetNoStore();
            Response.AppendHeader("Pragma", "no-cache");
            InitPage();
        }

        /// <summary>
        /// The order matters. InitData sets the Control* flags that InitControls and BindData read,
        /// so moving it later would hide every tab. InitColumnSet runs before BindData so that the
        /// Hide* calls inside BindData act on the columns it has just configured.
        /// </summary>
        private void InitPage()
        {
            //获取数据
            InitData();
            //初始化控件
            InitControls();
            //设置列
            InitColumnSet();
            //绑定数据
            BindData();
        }

        /// <summary>
        /// 初始化控制
        /// </summary>
        private void InitControls()
        {
            // Both the operation and Code query values are read with ToString(), so the page
            // throws a NullReferenceException if either is missing.
            string operation = Request["operation"].ToString();
            this.Title = "提示";//标题
            if (Request.QueryString["Code"].ToString() == "ST1031")
            {
                OnlineTip.Text = this.GetGlobalResourceObject("SCM", "UA_Common_QuantityControl_OnlineTip").ToString();
            }
            else
            {
                OnlineTip.Text = "";
            }
            #region 初始化选项卡的默认值
            // Each disabled category hides its tab and page view. The first enabled category, in
            // the order available, existing, location, top, low, becomes selected. For example,
            // with only location and low enabled, tab3 is selected, and tab5 is not because
            // ControlLocation is true.
            if (!ControlAvailable)
            {
                this.tab1.Visible = false;
                this.PageView1.Visible = false;
            }
            else
            {
                // Only tab1's caption is set inside its branch. The other captions are assigned
                // further down, whether or not those tabs are visible.
                tab1.Text = "可用量不足";
                tab1.Selected = true;
                this.PageView1.Selected = true;
            }
            if (!ControlExisting)
            {
                this.tab2.Visible = false;
                this.PageView2.Visible = false;
            }
            else if (!ControlAvailable)
            {
                tab2.Selected = true;
                this.PageView2.Selected = true;
            }
            if (!ControlLocation)
            {
                this.tab3.Visible = false;
                this.PageView3.Visible = false;
            }
            else if (!ControlAvailable && !ControlExisting)
            {
                tab3.Selected = true;
                this.PageView3.Selected = true;
            }
            if (!ControlTop)
            {
                this.tab4.Visible = false;
                this.PageView4.Visible = false;
            }
            else if (!ControlAvailable && !ControlExisting && !ControlLocation)
            {
                tab4.Selected = true;
                this.PageView4.Selected = true;
            }
            if (!ControlLow)
            {
                this.tab5.Visible = false;
                this.PageView5.Visible = false;
            }
            else if (!ControlAvailable && !ControlExisting && !ControlLocation && !ControlTop)
            {
                tab5.Selected = true;
                this.PageView5.Selected = true;
            }
            tab2.Text = "现存量不足";
            tab3.Text = "货位结存量不足";  //货位结存量
            tab5.Text = "超最低库存";
            tab4.Text = "超最高库存";

            #endregion

            #region dialog的按钮控制
            // Buttons and the password box start hidden. Each active category then raises isOK,
            // isPwd or isContinue, and the first true flag in that order decides the layout. For
            // example, top in PASSWORD mode together with existing gives isOK, so the password box
            // never appears.
            btnOK.Visible = false;
            btnCancel.Visible = false;
            this.pwd.Text = "";
            this.TextBox1.Visible = false;
            bool isOK = false, isPwd = false, isContinue = false;

             string voucherCode = Request.QueryString["Code"];
             ICommonOfStock iCommonOfStock = (ServiceFactory.getService(typeof(ICommonOfStock)) as ICommonOfStock);

            if (ControlTop || ControlLow)  //高/低库存 控制模式
            {
                // The mode string is compared exactly. NONE or any other value leaves all three
                // flags false for the high/low categories.
                string controlMode = iCommonOfStock.HLStockControlMode();
                //面板显示判断     CONTROL:控制; NONE:不管控; PASSWORD:密码; TIP:提示
                if (controlMode == "CONTROL")//控制 模式
                {
                    isOK = true;
                }
                if (controlMode == "PASSWORD")//密码 模式
                {
                    isPwd = true;
                }
                if (controlMode == "TIP")//提示 模式
                {
                    isContinue = true;
                }
            }


            // Location and existing shortfalls always force the OK-only layout, whatever the
            // configured modes say.
            if (ControlLocation || ControlExisting)
            {
                isOK = true;
            }

            // The mode for available quantity depends on the voucher code, compared in lower case.
            // sa04 uses the delivery mode and sa03 the order mode, while any other sa code adds no
            // flag. di15 uses the stock request mode and other di codes add nothing. Every other
            // code uses the RD record mode.
            if (ControlAvailable)
            {
                if (voucherCode.ToLower().StartsWith("sa"))
                {
                    if (voucherCode.ToLower() == "sa04" )  //发货单 
                    {
                        // The service is called again for each comparison, so a CONTROL check and
                        // a TIP check are two separate calls.
                        if (iCommonOfStock.SaleDeliveryQuantityControlMode()   == "CONTROL")
                        {
                            isOK = true;
                        }
                        if (iCommonOfStock.SaleDeliveryQuantityControlMode() == "TIP")//提示
                        {
                            isContinue = true;
                        }
                    }
                    if (voucherCode.ToLower() == "sa03")  //订单控制 
                    {
                        if (iCommonOfStock.SaleOrderQuantityControlMode() == "CONTROL")
                        {
                            isOK = true;
                        }
                        if (iCommonOfStock.SaleOrderQuantityControlMode() == "TIP")
                        {
                            isContinue = true;
                        }
                    }
                }
                else if (voucherCode.ToLower().StartsWith("di"))
                {
                    if (voucherCode.ToLower() == "di15")  //要货单
                    {
                        if (iCommonOfStock.StockRequestQuantityControlMode() == "CONTROL")
                        {
                            isOK = true;
                        }
                        if (iCommonOfStock.StockRequestQuantityControlMode() == "TIP")
                        {
                            isContinue = true;
                        }
                    }
                }
                else
                {
                    if (iCommonOfStock.RDRecordQuantityControlMode() == "CONTROL")
                    {
                        isOK = true;
                    }
                    if (iCommonOfStock.RDRecordQuantityControlMode() == "TIP")
                    {
                        isContinue = true;
                    }
                }
            }


            // The OK-only layout shows no cancel button. Each OnClientClick ends with return
            // false, which stops the postback so the chosen client function does all the handling.
            if (isOK)
            {
                btnOK.Visible = true;
                btnOK.Text = GetGlobalResourceObject("UA", "btnOK").ToString();   //"确定(ALT+O)"                
                btnOK.OnClientClick = "onBtnOKclickhandler();return false;";
            }
            else if (isPwd)
            {
                // Password mode shows the prompt label and TextBox1 as well as OK and Cancel. OK
                // calls the client function enterPassword instead of closing the dialog.
                btnOK.Text = GetGlobalResourceObject("UA", "btnOK").ToString();   //"确定(ALT+O)"
                btnOK.OnClientClick = "enterPassword();return false;";

                btnCancel.Text = GetGlobalResourceObject("UA", "btnCancel").ToString();
                btnCancel.OnClientClick = "cancleClickedHandle();return false;";

                btnOK.Visible = true;
                btnCancel.Visible = true;

                this.pwd.Text = GetGlobalResourceObject("UA", "UACurrentStock09").ToString();//"请输入低/高库存管控密码：";
                this.TextBox1.Visible = true;
            }
            else if (isContinue)
            {
                // Continue mode relabels OK as continue and adds ALT shortcuts only to the
                // tooltips.
                btnOK.Text = GetGlobalResourceObject("UA", "btnContinue").ToString();
                btnOK.ToolTip = btnOK.Text + "(ALT+O)";//continue 继续
                btnOK.Visible = true;

                btnCancel.Text = GetGlobalResourceObject("UA", "btnCancel").ToString();   //"取消(ALT+C)"
                btnCancel.ToolTip = btnCancel.Text + "(ALT+C)";
                btnCancel.Visible = true;

                btnCancel.OnClientClick = "cancleClickedHandle();return false;";
                btnOK.OnClientClick = "continueClickedHandle();return false;";
            }
            #endregion
            
            #region 按钮：使用可用量数量
            // Convert.ToBoolean returns false for a missing value, so no isReceiveVoucher
            // parameter counts as not a receive voucher. A value that is not a boolean string
            // throws a FormatException.
            bool receiveVoucher = Convert.ToBoolean(Request["isReceiveVoucher"]);
            if (!receiveVoucher && ControlAvailable)
            {
                butQuantity.Text = GetGlobalResourceObject("UA", "UACurrentStock01").ToString();   //"按可用量 出库(ALT+U)"
                IsDelete.Text = GetGlobalResourceObject("SCM", "UACurrentStockZeroIsDelete").ToString();
                // The button and the delete option are shown only for the add or save operation,
                // compared without regard to case. The client handler is wired either way.
                if (operation.ToLower() == "add" || operation.ToLower() == "save")
                {
                    butQuantity.Visible = true;
                    IsDelete.Visible = true;
                    chkIsDelete.Visible = true;
                }
                else
                {
                    butQuantity.Visible = false;
                    IsDelete.Visible = false; ;
                    chkIsDelete.Visible = false;
                }
                butQuantity.OnClientClick = "useAvailableQuantityOut();return false;";
            }
            else
            {
                butQuantity.Visible = false;
                IsDelete.Visible = false;
                chkIsDelete.Visible = false;
            }

            // The zero-quantity delete option defaults to checked on every load, postbacks
            // included.
            chkIsDelete.Checked = true;
            #endregion

        }

        /// <summary>
        /// Each grid is bound only for an active category, so a null table is never read. Grids 4
        /// and 5 skip the Hide step and keep exactly the columns InitColumnSet gave them.
        /// </summary>
        private void BindData()
        {
            if (ControlAvailable)
            {
                TongGrid1.DataSource = availableTable.DataTable;
                HideAvailableControlColumns(this.TongGrid1, availableTable.DataTable);
                this.TongGrid1.DataBind();
            }
            if (ControlExisting)
            {
                TongGrid2.DataSource = esistedTable.DataTable;
                HideExisteDColumns(this.TongGrid2, esistedTable.DataTable);
                this.TongGrid2.DataBind();
            }
            if (ControlLocation)
            {

                TongGrid3.DataSource = locationTable.DataTable;
                HideLocationColumns(this.TongGrid3, locationTable.DataTable);
                this.TongGrid3.DataBind();
            }
            if (ControlTop)
            {
                TongGrid4.DataSource = topTable.DataTable;
                this.TongGrid4.DataBind();
            }
            if (ControlLow)
            {

                TongGrid5.DataSource = lowTable.DataTable;
                this.TongGrid5.DataBind();
            }
        }

        /// <summary>
        /// All five grids get the current user's column setup under their fixed keys, including
        /// grids whose tabs end up hidden.
        /// </summary>
        private void InitColumnSet()
        {
            ColumnSetHelp.SetGridColumns(this.TongGrid4, PrivilegeManager.CurrentUserName, "topcurrentstockdtocontrol", "topcurrentstockdtocontrol", "", "", "");
            ColumnSetHelp.SetGridColumns(this.TongGrid5, PrivilegeManager.CurrentUserName, "lowcurrentstockdtocontrol", "lowcurrentstockdtocontrol", "", "", "");
            ColumnSetHelp.SetGridColumns(this.TongGrid2, PrivilegeManager.CurrentUserName, "ZeroDispatchControl", "ZeroDispatchControl", "", "", "");
            ColumnSetHelp.SetGridColumns(this.TongGrid3, PrivilegeManager.CurrentUserName, "ZeroDispatchControlOfLocation", "ZeroDispatchControlOfLocation", "", "", "");
            ColumnSetHelp.SetGridColumns(this.TongGrid1, PrivilegeManager.CurrentUserName, "AvailableCurrentStockDtoControl", "AvailableCurrentStockDtoControl", "", "", "");
        }

        /// <summary>
        /// 初始化数据
        /// </summary>
        private void InitData()
        {
            // The key joins the fixed prefix with the current user ID, so each user sees only the
            // data written for them. If the key is absent, the method returns with every flag
            // false, and the page then shows no tabs, no grids and no buttons.
            Dictionary<string, Ufida.T.EAP.Data.UFTable> ufTables;//用于打开现存量和可用量不足的联查页面
            ufTables = Session["StockAvailable_Control" + PrivilegeManager.CurrentUserID] as Dictionary<string, Ufida.T.EAP.Data.UFTable>;
            if (ufTables == null)
            {
                return;
            }
            //获取数据
            ufTables.TryGetValue("availableTable", out this.availableTable);
            ufTables.TryGetValue("esistedTable", out this.esistedTable);
            ufTables.TryGetValue("topTable", out this.topTable);
            ufTables.TryGetValue("lowTable", out this.lowTable);
            ufTables.TryGetValue("locationTable", out this.locationTable);
            if (availableTable != null)
            {
                ControlAvailable = true;
            }
            if (esistedTable != null)
            {
                ControlExisting = true;
            }
            if (topTable != null)
            {
                ControlTop = true;
            }
            if (lowTable != null)
            {
                ControlLow = true;
            }
            if (locationTable != null)
            {
                ControlLocation = true;
            }
        }

        /// <summary>
        /// For freeItem0 through freeItem9, a grid column is shown when the data table has it and
        /// hidden when it does not. This is the only Hide method that also makes columns visible. A
        /// missing ExpiryDate hides both ExpiryDate and ProductionDate.
        /// </summary>
        private void HideAvailableControlColumns(Ufida.T.EAP.WebControls.Grid.TongGrid griddoc, System.Data.DataTable dt)
        {
            for (int k = 0; k < 10; k++)
            {
                string colName = "freeItem" + k.ToString();
                if (!dt.Columns.Contains(colName))
                    setColumnVisible(griddoc, colName);
                else
                    setColumnVisible(griddoc, colName, true);
            }
            if (!dt.Columns.Contains("ExpiryDate"))
            {
                setColumnVisible(griddoc, "ExpiryDate");
                setColumnVisible(griddoc, "ProductionDate");
            }
            if (!dt.Columns.Contains("Batch"))
            {
                setColumnVisible(griddoc, "Batch");
            }

            if (!dt.Columns.Contains("ExecutableQuantity2"))
            {
                setColumnVisible(griddoc, "ExecutableQuantity2");                
            }

            if (!dt.Columns.Contains("DeficientQuantity2"))
            {
                setColumnVisible(griddoc, "DeficientQuantity2");                
            }

            if (!dt.Columns.Contains("quantity2"))
            {
                setColumnVisible(griddoc, "quantity2");               
            }

            if (!dt.Columns.Contains("UnitName2"))
            {
                setColumnVisible(griddoc, "UnitName2");                
            }
 
        }
        /// <summary>
        /// Works like the location version. For each freeItemk missing from the data, it hides the
        /// grid column named in lower case as freeitemk. It never turns a column back on.
        /// </summary>
        private void HideExisteDColumns(Ufida.T.EAP.WebControls.Grid.TongGrid griddoc, System.Data.DataTable dt)
        {
            for (int k = 0; k < 10; k++)
            {
                if (!dt.Columns.Contains("freeItem" + k.ToString()))
                {
                    setColumnVisible(griddoc, "");
                    if (griddoc.Columns.FromColumnName("freeitem" + k.ToString()) != null)
                    {
                        griddoc.Columns.FromColumnName("freeitem" + k.ToString()).Visible = false;
                    }
                }
            }
            if (!dt.Columns.Contains("ExpiryDate"))
            {
                setColumnVisible(griddoc, "ExpiryDate");
                setColumnVisible(griddoc, "ProductionDate");
            }
            if (!dt.Columns.Contains("Batch"))
            {
                setColumnVisible(griddoc, "Batch");
            }
            if (!dt.Columns.Contains("VoucherQuantity2"))
            {
                setColumnVisible(griddoc, "voucherQuantity2");
            }
            if (!dt.Columns.Contains("SubQuantity"))
            {
                setColumnVisible(griddoc, "SubQuantity");
            }
            if (!dt.Columns.Contains("UnitName2"))
            {
                setColumnVisible(griddoc, "UnitName2");
            }
        }
       
        /// <summary>
        /// 隐藏货位结存量不足所有自由项列
        /// </summary>
        /// <param name="tonggrid"></param>
        /// <param name="dt"></param>
        private void HideLocationColumns(TongGrid tonggrid, DataTable dt)
        {
            //ST1033 单据维度收货时，需要修改已生效单据的累计实收数量，如果表体维度可用量不足的话，
            //可用量不足界面需要显示单据维度可自由项字段、批次、失效日期。
            for (int k = 0; k < 10; k++)
            {
                // Only hides columns and never shows them, so any column InitColumnSet left
                // visible stays visible when the data has it.
                if (!dt.Columns.Contains("freeItem" + k.ToString()))
                {
                    setColumnVisible(tonggrid, "freeitem" + k.ToString());
                }
            }
            if (!dt.Columns.Contains("ExpiryDate"))
            {
                setColumnVisible(tonggrid, "ExpiryDate");
                setColumnVisible(tonggrid, "ProductionDate");
            }
            if (!dt.Columns.Contains("Batch"))
            {
                setColumnVisible(tonggrid, "Batch");
            }

            if (!dt.Columns.Contains("VoucherQuantity2"))
            {
                setColumnVisible(tonggrid, "VoucherQuantity2");                
            }

            if (!dt.Columns.Contains("SubQuantity"))
            {
                setColumnVisible(tonggrid, "SubQuantity");
            }

            if (!dt.Columns.Contains("UnitName2"))
            {
                setColumnVisible(tonggrid, "UnitName2");

            }
        }
        /// <summary>
        /// 隐藏某一列
        /// </summary>
        /// <param name="griddoc">表格</param>
        /// <param name="columnName">列名</param>
        private void setColumnVisible(Ufida.T.EAP.WebControls.Grid.TongGrid griddoc, string columnName)
        {
            // Looks the column up by name and does nothing if the grid has no such column, so
            // calls for columns a grid lacks are harmless.
            Smart.Web.UI.WebControls.SmartGridColumn smartGridColumn = griddoc.Columns.FromColumnName(columnName);

            if (smartGridColumn != null)
            {
                smartGridColumn.Visible = false;
            }

        }

        /// <summary>
        /// 设置某一列是否可见
        /// </summary>
        /// <param name="griddoc">表格</param>
        /// <param name="columnName">列名</param>
        private void setColumnVisible(Ufida.T.EAP.WebControls.Grid.TongGrid griddoc, string columnName, bool visible)
        {
            // Same lookup as the two-argument overload, but it applies the given visibility
            // instead of always hiding the column.
            Smart.Web.UI.WebControls.SmartGridColumn smartGridColumn = griddoc.Columns.FromColumnName(columnName);

            if (smartGridColumn != null)
            {
                smartGridColumn.Visible = visible;
            }

        }

        /// <summary>
        /// 使用可用量数量时调用
        /// </summary>
        [AjaxMethod]
        public string[] GetIndexAndQuantity()
        {
            // Reads the session dictionary itself instead of relying on InitData, and overwrites
            // the availableTable field. If the dictionary or its availableTable entry is missing,
            // the call throws a NullReferenceException. Each result entry has the form
            // "index,quantity".
            List<string> indexAndQuantities = new List<string>();

            //获取数据
            Dictionary<string, Ufida.T.EAP.Data.UFTable> ufTables = Session["StockAvailable_Control" + PrivilegeManager.CurrentUserID] as Dictionary<string, Ufida.T.EAP.Data.UFTable>;//用于打开现存量和可用量不足的联查页面
            ufTables.TryGetValue("availableTable", out availableTable);
            UFTable ufTable = availableTable;
            string value = "";
            decimal quantity = 0;
            string code = "";
            decimal availableQty;
            // Rows whose code is blank or whitespace are skipped, so the result can hold fewer
            // entries than the table has rows.
            foreach (System.Data.DataRow row in ufTable.DataTable.Rows)
            {
                code = row["code"].ToString();
                if (code != null && code.Trim().Length != 0)
                {
                    availableQty = Convert.ToDecimal(row["quantity"]);
                    // Quantity is |quantity| minus DeficientQuantity, set to 0 when that is not
                    // positive and negated when the original quantity was negative. For example,
                    // -10 with 3 deficient gives -7, while 5 with 8 deficient gives 0.
                    quantity = Math.Abs(availableQty) - Convert.ToDecimal(row["DeficientQuantity"]);
                    if (quantity > 0)//按可用量出库时，数量不能为负
                    {
                        if (availableQty < 0)//设置为红冲
                        {
                            quantity = 0 - quantity;
                        }
                    }
                    else
                    {
                        quantity = 0;
                    }


                    // The code is parsed as an Int16 and lowered by one to give a zero-based row
                    // index, so code "3" with quantity 7 becomes "2,7". A non-numeric code or one
                    // above 32767 throws.
                    value = (Convert.ToInt16(code) - 1).ToString() + "," + quantity.ToString();
                    indexAndQuantities.Add(value);
                }
            }

            return indexAndQuantities.ToArray();
        }

        /// <summary>
        /// 检查控制密码是否正确
        /// </summary>
        /// <param name="password">密码</param>
        [AjaxMethod]
        public bool HLStockPasswordValid(string password)
        {
            // Checks the password against the account option stored under HLStockControlPassword
            // and returns the service's answer unchanged.
            IAccountOptionService iAccountOption = (ServiceFactory.getService(typeof(IAccountOptionService)) as IAccountOptionService);
            return iAccountOption.IsPasswordValid("HLStockControlPassword", password);
        }
    }
