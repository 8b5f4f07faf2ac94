/*
 * Serves a dialog for choosing promotion gifts. The first load builds four grids and fills the
 * product grid from a per-user session dictionary. Ajax methods then read and edit the schemes and
 * gifts of one product, chosen by its inventory and unit IDs. All state lives in two session
 * dictionaries named "PromotionInvsDic_" and "PromotionSchemeDic_" plus the user ID. Product
 * entries are keyed by inventory ID and unit ID joined; scheme entries add the promotion voucher
 * ID. SetInvSelPresent stores each gift edit after filling its second-unit quantity, prices and
 * partner code, and moves the scheme tick; GetSelPresentInvInfoList collects the final picks.
 */
using System;
using System.Data;
using Ufida.T.SA.DTO;
using Ufida.T.LANVAVIA.UA.Algorithm;

   /// <summary>
   /// Page class exposed to client script under the Ajax namespace ConfirmPromotionPresent.
   /// Implementing IRequiresSessionState gives its handlers read and write access to session. Every
   /// Ajax method below needs that access, because all promotion data is read from and written back
   /// to the session dictionaries.
   /// </summary>
   [AjaxPro.AjaxNamespace("ConfirmPromotionPresent")]
     public class UA_CommonPage_ConfirmPromotionPresent : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
     {
         /// <summary>
         /// Server controls declared for the markup. grid lists promoted products, gridSchemeInfo
         /// their schemes, gridPresentInfo the gifts a scheme offers and gridSelectPresentInfo the
         /// gifts picked. The labels and buttons get their text from local resources in
         /// SetLocalResourceObject.
         /// </summary>
         protected System.Web.UI.WebControls.Label lblStep1;
         protected System.Web.UI.WebControls.Label lblStep2;
         protected System.Web.UI.WebControls.Label lblStep3;
         protected System.Web.UI.WebControls.Label lblInvTitle;
         protected Ufida.T.EAP.WebControls.Grid.TongGrid grid;
         protected System.Web.UI.WebControls.Button btnOK;
         protected System.Web.UI.WebControls.Button btnCancel;
         protected Ufida.T.EAP.WebControls.Tab tabSchemeInfo;
         protected Ufida.T.EAP.WebControls.Tab tabPresentInfo;
         protected Ufida.T.EAP.WebControls.TabStrip tabStripPresentScheme;
         protected Ufida.T.EAP.WebControls.Grid.TongGrid gridSchemeInfo;
         protected Ufida.T.EAP.WebControls.PageView pvSchemeInfo;
         protected System.Web.UI.WebControls.Label lblInvCode;
         protected System.Web.UI.WebControls.Label lblPresentDetailTitle;
         protected System.Web.UI.WebControls.Label lblMeet;
         protected System.Web.UI.WebControls.TextBox txtMeetQuantity;
         protected System.Web.UI.WebControls.Label lblGiftQuantity;
         protected System.Web.UI.WebControls.TextBox txtPresentQuantity;
         protected System.Web.UI.WebControls.Label lblDouble;
         protected System.Web.UI.WebControls.CheckBox chkDouble;
         protected Ufida.T.EAP.WebControls.Grid.TongGrid gridPresentInfo;
         protected System.Web.UI.WebControls.Label lblSelPresentDetailTitle;
         protected Ufida.T.EAP.WebControls.Grid.TongGrid gridSelectPresentInfo;
         protected Ufida.T.EAP.WebControls.PageView pvPresentInfo;
         protected Ufida.T.EAP.WebControls.MultiPage multiPresentScheme;
         protected Ufida.T.EAP.WebControls.Calculator Calculator;
         protected System.Web.UI.HtmlControls.HtmlForm form1;

         /// <summary>
         /// Casts the context profile to DefaultProfile; a profile of another type makes the cast
         /// throw InvalidCastException.
         /// </summary>
         protected System.Web.Profile.DefaultProfile Profile
         {
             get { return ((System.Web.Profile.DefaultProfile)(this.Context.Profile)); }
         }

         protected System.Web.HttpApplication ApplicationInstance
         {
             get { return this.Context.ApplicationInstance; }
         }

         /// <summary>
         /// 业务显示编码
         /// </summary>
         public string BusinessCode = "";
         /// <summary>
         /// User ID text taken from the session UserInfo; it forms the suffix of every session key.
         /// Each method that uses it reads it again first, so no method depends on a value left
         /// here by an earlier call.
         /// </summary>
         private string userId = "";
         /// <summary>
         /// Cache headers and Ajax registration run on every request, postbacks included; the setup
         /// inside the branch runs on first load only. On postback BusinessCode stays at its empty
         /// initial value, since ASP.NET serves each request with a new page instance and the field
         /// is set only in this branch.
         /// </summary>
         protected void Page_Load(object sender, EventArgs e)
         {
             this.SetShowModalDialogArr();
             // Registers this class with AjaxPro so the methods marked AjaxMethod get client-side
             // proxies; without it script cannot call them.
             AjaxPro.Utility.RegisterTypeForAjax(typeof(UA_CommonPage_ConfirmPromotionPresent));
             if (!this.IsPostBack)
             {
                 // 样式
                 new Ufida.T.SM.LANVAVIA.Base.BasePage().RegCtlCss(this);
                 this.BusinessCode = Request.QueryString["MenuCode"] ?? "";
                 userId = Ufida.T.BAP.Base.Util.SessionStateManager.GetSession<Ufida.T.EAP.DataStruct.Context.UserInfo>("UserInfo").UserID.ToString();
                 this.InitTab();
                 this.InitGridInfo();
                 this.SetLocalResourceObject();
             } 
         }
         /// <summary>
         /// 禁止页面缓存
         /// </summary>
         private void SetShowModalDialogArr()
         {
             // Dates the response a day in the past through both the older Response properties and
             // the cache policy, and adds no-cache and no-store. Together these make the browser
             // fetch the dialog anew each time instead of reusing a stored copy. Buffering holds
             // the output until the response completes, so these header settings are sent before
             // any body.
             Response.Buffer = true; 
             Response.ExpiresAbsolute = System.DateTime.Now.AddDays(-1);
             Response.Cache.SetExpires(System.DateTime.Now.AddDays(-1));
             Response.Expires = 0;
             Response.CacheControl = "no-cache";
             Response.Cache.SetNoStore();
         }
         /// <summary>
         /// 初始化TAB
         /// </summary>
         private void InitTab()
         {
             // Tab captions come from local resources. Tab and page view selection are separate
             // settings, so both are set to show the scheme page on first display.
             this.tabPresentInfo.Text = this.GetLocalResourceObject("TabPresentText").ToString();
             this.tabSchemeInfo.Text = this.GetLocalResourceObject("TabSchemeText").ToString();
             this.tabSchemeInfo.Selected = true;
             this.tabSchemeInfo.PageView.Selected = true;
         }
         /// <summary>
         /// 初始化Grid
         /// </summary>
         private void InitGridInfo()
         {
             // Each helper adds columns to one grid. Only the product grid is also bound to data
             // here; the other three get no data source on the server.
             this.InitPresentInvInfoGrid();
             this.InitSchemeInfoGrid();
             this.InitPresentInfoGrid();
             this.InitSelectPresentInfoGrid();
         }
         /// <summary>
         /// 初始化促销商品Grid
         /// </summary>
         private void InitPresentInvInfoGrid()
         {
             // Names the client-side handler for entering a product row. The hidden IdInventory
             // and IdUnit columns keep the two IDs whose concatenation is that product's key in
             // the session dictionary.
             this.grid.OnEnterRow = "presentInvInfoOnRowClicked";
             // 产品
             Ufida.T.EAP.WebControls.Grid.TongColumn columnInvNameCode = new Ufida.T.EAP.WebControls.Grid.TongColumn("InvNameCodeUnit", this.GetLocalResourceObject("GridPresentInvCol1").ToString());
             columnInvNameCode.Width = new System.Web.UI.WebControls.Unit(150);
             this.grid.AddColumn(columnInvNameCode);
             // 产品ID
             Ufida.T.EAP.WebControls.Grid.TongColumn columnInvId = new Ufida.T.EAP.WebControls.Grid.TongColumn("IdInventory", this.GetLocalResourceObject("GridPresentInvCol2").ToString());
             columnInvId.Visible = false;
             this.grid.AddColumn(columnInvId);
             // 单位ID
             Ufida.T.EAP.WebControls.Grid.TongColumn columnUnitId = new Ufida.T.EAP.WebControls.Grid.TongColumn("IdUnit", this.GetLocalResourceObject("GridPresentInvCol3").ToString());
             columnUnitId.Visible = false;
             this.grid.AddColumn(columnUnitId);
             // 已选择
             Ufida.T.EAP.WebControls.Grid.CheckBoxColumn columnSelect = new Ufida.T.EAP.WebControls.Grid.CheckBoxColumn("IsSelect", " ");
             columnSelect.Width = new System.Web.UI.WebControls.Unit(30);
             columnSelect.ReadOnly = true;
             this.grid.AddColumn(columnSelect);
             Ufida.T.EAP.WebControls.Grid.TongColumn columnPromotionVoucherCode = new Ufida.T.EAP.WebControls.Grid.TongColumn("PromotionVoucherCode", this.GetLocalResourceObject("GridPresentInvCol4").ToString());
             columnPromotionVoucherCode.Visible = false;
             this.grid.AddColumn(columnPromotionVoucherCode);
             Ufida.T.EAP.WebControls.Grid.TongColumn columnPromotionVoucherId = new Ufida.T.EAP.WebControls.Grid.TongColumn("PromotionVoucherID", this.GetLocalResourceObject("GridPresentInvCol5").ToString());
             columnPromotionVoucherId.Visible = false;
             this.grid.AddColumn(columnPromotionVoucherId);

             // Table behind the product grid; its column names must equal the grid columns' field
             // names for binding to fill them.
             System.Data.DataTable promotionInvsTable = new System.Data.DataTable();
             DataColumn dcInvNameCode = new DataColumn("InvNameCodeUnit", typeof(string));
             promotionInvsTable.Columns.Add(dcInvNameCode);
             DataColumn dcInvId = new DataColumn("IdInventory", typeof(string));
             promotionInvsTable.Columns.Add(dcInvId);
             DataColumn dcUnitId = new DataColumn("IdUnit", typeof(string));
             promotionInvsTable.Columns.Add(dcUnitId);
             // IsSelect is defined but no row below sets it, so on first load every row holds
             // DBNull in the read-only tick column.
             DataColumn dcIsSelect = new DataColumn("IsSelect", typeof(bool));
             promotionInvsTable.Columns.Add(dcIsSelect);

             userId = Ufida.T.BAP.Base.Util.SessionStateManager.GetSession<Ufida.T.EAP.DataStruct.Context.UserInfo>("UserInfo").UserID.ToString();
             // The product dictionary must already be in session under this user's key. The
             // as-cast yields null for a missing or differently typed entry, and the foreach below
             // then throws NullReferenceException.
             System.Collections.Generic.Dictionary<string, SalePromotionInvsDTO> promotionInvsDic = System.Web.HttpContext.Current.Session["PromotionInvsDic_" + userId] as System.Collections.Generic.Dictionary<string, SalePromotionInvsDTO>;
             // One grid row per dictionary entry, in the dictionary's enumeration order.
             foreach (System.Collections.Generic.KeyValuePair<string,SalePromotionInvsDTO> promotionInvsDicItem in promotionInvsDic)
             {
                 SalePromotionInvsDTO salesPromotionInvsDto = promotionInvsDicItem.Value;
                 // Display text is code, name and unit name joined by slashes, e.g. code A01, name
                 // Pen and unit Box give "A01/Pen/Box". For this, every entry must have Inventory
                 // and Unit set.
                 DataRow dr = promotionInvsTable.NewRow();
                 // 产品编码/产品名称/商品单位
                 dr["InvNameCodeUnit"] = salesPromotionInvsDto.Inventory.Code + "/" + salesPromotionInvsDto.Inventory.Name + "/" + salesPromotionInvsDto.Unit.Name;
                 dr["IdInventory"] = salesPromotionInvsDto.Idinventory;
                 dr["IdUnit"] = salesPromotionInvsDto.Idunit;
                 promotionInvsTable.Rows.Add(dr);
             }
             this.grid.DataSource = promotionInvsTable;
             this.grid.DataBind();
         }
         /// <summary>
         /// 初始化促销方案Grid
         /// </summary>
         private void InitSchemeInfoGrid()
         {
             // 被选择
             Ufida.T.EAP.WebControls.Grid.CheckBoxColumn columnBSelect = new Ufida.T.EAP.WebControls.Grid.CheckBoxColumn("BSelect", this.GetLocalResourceObject("GridSchemeCol1").ToString());
             // Read-only tick column, so ticks change only through server state. It shows BSelect,
             // which GetPromotionSchemesInfo copies from IsSelectScheme and SetInvSelPresent moves
             // between schemes. This grid gets columns but no data source here; its columns
             // correspond to the table GetPromotionSchemesInfo returns.
             columnBSelect.Width = new System.Web.UI.WebControls.Unit(80);
             columnBSelect.ReadOnly = true;
             this.gridSchemeInfo.AddColumn(columnBSelect);
             // 促销类型ID
             Ufida.T.EAP.WebControls.Grid.TongColumn columnPromotionTypeId = new Ufida.T.EAP.WebControls.Grid.TongColumn("PromotionTypeId", this.GetLocalResourceObject("GridSchemeCol2").ToString());
             columnPromotionTypeId.Visible = false;
             this.gridSchemeInfo.AddColumn(columnPromotionTypeId);
             // 促销类型名称
             Ufida.T.EAP.WebControls.Grid.TongColumn columnPromotionTypeName = new Ufida.T.EAP.WebControls.Grid.TongColumn("PromotionTypeName", this.GetLocalResourceObject("GridSchemeCol3").ToString());
             columnPromotionTypeName.Width = new System.Web.UI.WebControls.Unit(120);
             this.gridSchemeInfo.AddColumn(columnPromotionTypeName);
             // 促销方案编码
             Ufida.T.EAP.WebControls.Grid.TongColumn columnPromotionVoucherCode = new Ufida.T.EAP.WebControls.Grid.TongColumn("PromotionVoucherCode", this.GetLocalResourceObject("GridSchemeCol4").ToString());
             columnPromotionVoucherCode.Width = new System.Web.UI.WebControls.Unit(120);
             this.gridSchemeInfo.AddColumn(columnPromotionVoucherCode);
             // 单据ID
             Ufida.T.EAP.WebControls.Grid.TongColumn columnPromotionVoucherId = new Ufida.T.EAP.WebControls.Grid.TongColumn("PromotionVoucherID", this.GetLocalResourceObject("GridSchemeCol6").ToString());
             // The voucher ID column stays in the grid but hidden. Together with the product's two
             // IDs it makes up the scheme dictionary key.
             this.gridSchemeInfo.AddColumn(columnPromotionVoucherId);
             columnPromotionVoucherId.Visible = false;

             // 优惠政策描述
             Ufida.T.EAP.WebControls.Grid.TongColumn columnPromotionSchemeDesc = new Ufida.T.EAP.WebControls.Grid.TongColumn("PromotionSchemeDesc", this.GetLocalResourceObject("GridSchemeCol5").ToString());
             columnPromotionSchemeDesc.Width = new System.Web.UI.WebControls.Unit(450);
             this.gridSchemeInfo.AddColumn(columnPromotionSchemeDesc);
             this.gridSchemeInfo.OnRowClicked = "schemeInfoOnEnterRow";
         }
         /// <summary>
         /// Builds the columns of the offered-gifts grid, whose field names equal those of the
         /// second table from GetSchemePresentAndSelectPresent. Double-clicking a row goes to the
         /// named client handler. The read-only retail price column takes its decimal places from
         /// DigitsPrecision's unit price setting.
         /// </summary>
         private void InitPresentInfoGrid()
         {
             DigitsPrecision digits = new DigitsPrecision();

             //促销赠品基本信息-促销赠品信息Grid
             //促销赠品
             Ufida.T.EAP.WebControls.Grid.TongColumn columnPresentInvCode = new Ufida.T.EAP.WebControls.Grid.TongColumn("PresentCode", this.GetLocalResourceObject("GridSchemePresentCol1").ToString());
             this.gridPresentInfo.AddColumn(columnPresentInvCode);

             Ufida.T.EAP.WebControls.Grid.TongColumn columnPresentInvName = new Ufida.T.EAP.WebControls.Grid.TongColumn("PresentName", this.GetLocalResourceObject("GridSchemePresentCol2").ToString());
             this.gridPresentInfo.AddColumn(columnPresentInvName);

             Ufida.T.EAP.WebControls.Grid.TongColumn columnIdPresentInv = new Ufida.T.EAP.WebControls.Grid.TongColumn("IdPresent", this.GetLocalResourceObject("GridSchemePresentCol3").ToString());
             columnIdPresentInv.Visible = false;
             this.gridPresentInfo.AddColumn(columnIdPresentInv);

             Ufida.T.EAP.WebControls.Grid.TongColumn columnPresentInvUnit = new Ufida.T.EAP.WebControls.Grid.TongColumn("PresentUnitName", this.GetLocalResourceObject("GridSchemePresentCol4").ToString());
             this.gridPresentInfo.AddColumn(columnPresentInvUnit);

             Ufida.T.EAP.WebControls.Grid.TongColumn columnIdPresentInvUnit = new Ufida.T.EAP.WebControls.Grid.TongColumn("IdPresentUnit", this.GetLocalResourceObject("GridSchemePresentCol5").ToString());
             columnIdPresentInvUnit.Visible = false;
             this.gridPresentInfo.AddColumn(columnIdPresentInvUnit);

             Ufida.T.EAP.WebControls.Grid.TongColumn columnPresentInvCode2 = new Ufida.T.EAP.WebControls.Grid.TongColumn("PresentUnitCode", "GridSchemePresentCol7");
             columnPresentInvCode2.Visible = false;
             this.gridPresentInfo.AddColumn(columnPresentInvCode2);

             Ufida.T.EAP.WebControls.Grid.NumTextColumn columnRetailPrice = new Ufida.T.EAP.WebControls.Grid.NumTextColumn("PresentRetailPrice", this.GetLocalResourceObject("GridSchemePresentCol6").ToString());
             columnRetailPrice.Precision = digits.GetUnitPriceDecimalDigits();
             columnRetailPrice.FieldType = "decimal";
             columnRetailPrice.ReadOnly = true;
             this.gridPresentInfo.AddColumn(columnRetailPrice);

             this.gridPresentInfo.OnRowDblClicked = "presentInfoOnRowDblCliked";
         }
         /// <summary>
         /// Builds the picked-gifts grid, the only editable one. Rows can be deleted through the
         /// popup toolbar. Among the visible columns only SelPresentQuantity lacks ReadOnly, so
         /// quantity is the one value a user types. Field names equal those of the third table from
         /// GetSchemePresentAndSelectPresent.
         /// </summary>
         private void InitSelectPresentInfoGrid()
         {
             DigitsPrecision digits = new DigitsPrecision();
             //选中促销赠品基本信息-选中促销赠品信息Grid
             this.gridSelectPresentInfo.ReadOnly = false;
             this.gridSelectPresentInfo.Enabled = true;
             this.gridSelectPresentInfo.RowHeaderVisible = true;
             this.gridSelectPresentInfo.AllowDelete = true;
             this.gridSelectPresentInfo.ShowPopToolBar = true;

             // 自定义grid表格的选中行插入、删除事件 
             this.gridSelectPresentInfo.Attributes.Add("OnCellValueChanged", "selPresentInfoOnValueChange");
             // Row deletions go to this client handler; cell changes go to the one added as a raw
             // attribute just above.
             this.gridSelectPresentInfo.OnRowDeleting = "selPresentInfoOnRowDeleted";

             //促销赠品
             Ufida.T.EAP.WebControls.Grid.TongColumn dcSelPresentInvCode = new Ufida.T.EAP.WebControls.Grid.TongColumn("SelPresentCode", this.GetLocalResourceObject("GridSchemeSelPresentCol1").ToString());
             dcSelPresentInvCode.ReadOnly = true;
             this.gridSelectPresentInfo.AddColumn(dcSelPresentInvCode);

             Ufida.T.EAP.WebControls.Grid.TongColumn dcSelPresentInvName = new Ufida.T.EAP.WebControls.Grid.TongColumn("SelPresentName", this.GetLocalResourceObject("GridSchemeSelPresentCol2").ToString());
             dcSelPresentInvName.ReadOnly = true;
             this.gridSelectPresentInfo.AddColumn(dcSelPresentInvName);

             Ufida.T.EAP.WebControls.Grid.TongColumn dcIdSelPresent = new Ufida.T.EAP.WebControls.Grid.TongColumn("IdSelPresent", this.GetLocalResourceObject("GridSchemeSelPresentCol3").ToString());
             dcIdSelPresent.Visible = false;
             this.gridSelectPresentInfo.AddColumn(dcIdSelPresent);

             Ufida.T.EAP.WebControls.Grid.TongColumn dcSelPresentInvUnit = new Ufida.T.EAP.WebControls.Grid.TongColumn("SelPresentUnitName", this.GetLocalResourceObject("GridSchemeSelPresentCol4").ToString());
             dcSelPresentInvUnit.ReadOnly=true;
             this.gridSelectPresentInfo.AddColumn(dcSelPresentInvUnit);

             Ufida.T.EAP.WebControls.Grid.TongColumn dcIdSelPresentInvUnit = new Ufida.T.EAP.WebControls.Grid.TongColumn("IdSelPresentUnit", this.GetLocalResourceObject("GridSchemeSelPresentCol5").ToString());
             dcIdSelPresentInvUnit.Visible = false;
             this.gridSelectPresentInfo.AddColumn(dcIdSelPresentInvUnit);

             Ufida.T.EAP.WebControls.Grid.TongColumn dcSelPresentInvUnitCode = new Ufida.T.EAP.WebControls.Grid.TongColumn("SelPresentUnitCode", this.GetLocalResourceObject("GridSchemeSelPresentCol5").ToString());
             dcSelPresentInvUnitCode.Visible = false;
             this.gridSelectPresentInfo.AddColumn(dcSelPresentInvUnitCode);

             Ufida.T.EAP.WebControls.Grid.NumTextColumn dcSelPresentInvQuantity = new Ufida.T.EAP.WebControls.Grid.NumTextColumn("SelPresentQuantity", this.GetLocalResourceObject("GridSchemeSelPresentCol6").ToString());
             // Quantity uses the configured quantity decimals and price the unit price decimals.
             // The amount column below is fixed at two places, while stored amounts are rounded by
             // DigitsPrecision.FormatAmount.
             dcSelPresentInvQuantity.Precision = digits.GetQuantityDecimalDigits();
             dcSelPresentInvQuantity.FieldType = "decimal";
             this.gridSelectPresentInfo.AddColumn(dcSelPresentInvQuantity);

             Ufida.T.EAP.WebControls.Grid.NumTextColumn dcRetailPrice = new Ufida.T.EAP.WebControls.Grid.NumTextColumn("SelRetailPrice", this.GetLocalResourceObject("GridSchemeSelPresentCol7").ToString());
             dcRetailPrice.Precision = digits.GetUnitPriceDecimalDigits();
             dcRetailPrice.FieldType = "decimal";
             dcRetailPrice.ReadOnly = true;
             this.gridSelectPresentInfo.AddColumn(dcRetailPrice);

             Ufida.T.EAP.WebControls.Grid.NumTextColumn dcRetailAmount = new Ufida.T.EAP.WebControls.Grid.NumTextColumn("SelRetailAmount", this.GetLocalResourceObject("GridSchemeSelPresentCol8").ToString());
             dcRetailAmount.Precision = 2;
             dcRetailAmount.FieldType = "decimal";
             dcRetailAmount.ReadOnly = true;
             this.gridSelectPresentInfo.AddColumn(dcRetailAmount);
         }
         /// <summary>
         /// Fills captions from local resources by key. The Cancel button gets its resource text
         /// only as a tooltip, not as button text.
         /// </summary>
         private void SetLocalResourceObject()
         {
             this.btnOK.Text = this.GetLocalResourceObject("BtnOKText").ToString();
             this.btnCancel.ToolTip = this.GetLocalResourceObject("BtnCancelText").ToString();
             this.lblDouble.Text = this.GetLocalResourceObject("LblDoubleText").ToString();
             this.lblGiftQuantity.Text = this.GetLocalResourceObject("LblGiftQuantityText").ToString();
             this.lblInvCode.Text = this.GetLocalResourceObject("LblInvCodeText").ToString();
             this.lblInvTitle.Text = this.GetLocalResourceObject("LblInvTitleText").ToString();
             this.lblMeet.Text = this.GetLocalResourceObject("LblSaleQuantityText").ToString();
             this.lblPresentDetailTitle.Text = this.GetLocalResourceObject("LblPresentDetailTitleText").ToString();
             this.lblSelPresentDetailTitle.Text = this.GetLocalResourceObject("LblSelPresentDetailTitle").ToString();
             this.lblStep1.Text = this.GetLocalResourceObject("LblStep1Text").ToString();
             this.lblStep2.Text = this.GetLocalResourceObject("LblStep2Text").ToString();
             this.lblStep3.Text = this.GetLocalResourceObject("LblStep3Text").ToString();
         }
         #region initData
         /// <summary>
         /// Returns one row per promotion scheme of the product whose key is idInventory plus
         /// idUnit, e.g. "aa1" and "bb1" look up "aa1bb1". It returns null, not an empty table, in
         /// four cases: either ID is empty, the session dictionary or key is missing, or the
         /// product has no schemes. BSelect mirrors the scheme's IsSelectScheme flag.
         /// </summary>
         [AjaxPro.AjaxMethod]
         public System.Data.DataTable GetPromotionSchemesInfo(string idInventory, string idUnit)
         {
             DataTable schemeTable = null;
             if (string.IsNullOrEmpty(idInventory) || string.IsNullOrEmpty(idUnit))
             {
                 return schemeTable;
             }
             string inventoryKey = idInventory.ToString() + idUnit.ToString();
             userId = Ufida.T.BAP.Base.Util.SessionStateManager.GetSession<Ufida.T.EAP.DataStruct.Context.UserInfo>("UserInfo").UserID.ToString();
             System.Collections.Generic.Dictionary<string, SalePromotionInvsDTO> promotionInvsDic = System.Web.HttpContext.Current.Session["PromotionInvsDic_" + userId] as System.Collections.Generic.Dictionary<string, SalePromotionInvsDTO>;
             // A missing dictionary or product key falls through to return null here rather than
             // throwing.
             if (promotionInvsDic != null && promotionInvsDic.ContainsKey(inventoryKey))
             {
                 SalePromotionInvsDTO tempInv = promotionInvsDic[inventoryKey];
                if (tempInv.PromotionSchemes != null && tempInv.PromotionSchemes.Count > 0)
                {                    
                    
                    schemeTable = new System.Data.DataTable();
                    DataColumn dcPromotionTypeName = new DataColumn("PromotionTypeName", typeof(string));
                    schemeTable.Columns.Add(dcPromotionTypeName);
                    DataColumn dcPromotionTypeId = new DataColumn("PromotionTypeID", typeof(string));
                    schemeTable.Columns.Add(dcPromotionTypeId);
                    DataColumn dcPromotionVouCode = new DataColumn("PromotionVoucherCode", typeof(string));
                    schemeTable.Columns.Add(dcPromotionVouCode);
                    DataColumn dcPromotionVouId = new DataColumn("PromotionVoucherID", typeof(string));
                    schemeTable.Columns.Add(dcPromotionVouId);
                    DataColumn dcPromotionSchemeDesc = new DataColumn("PromotionSchemeDesc", typeof(string));
                    schemeTable.Columns.Add(dcPromotionSchemeDesc);
                    DataColumn dcIsSelectScheme = new DataColumn("BSelect", typeof(bool));
                    schemeTable.Columns.Add(dcIsSelectScheme);
                    // Rows keep the order of the product's PromotionSchemes list.
                    foreach (Ufida.T.SA.DTO.PromotionSchemesDTO item in tempInv.PromotionSchemes)
                    {
                        DataRow dr = schemeTable.NewRow();
                        dr["PromotionTypeName"] = item.PromotionTypeName;
                        dr["PromotionVoucherCode"] = item.PromotionVoucherCode;
                        dr["PromotionVoucherID"] = item.PromotionVoucherID;
                        dr["PromotionTypeID"] = item.PromotionTypeID;
                        dr["PromotionSchemeDesc"] = item.PromotionSchemeDesc;
                        dr["BSelect"] = item.IsSelectScheme;
                        schemeTable.Rows.Add(dr);
                    }
                }
             }
             return schemeTable;
         }
         /// <summary>
         /// Returns three tables for one product and scheme. Index 0 is a single summary row of
         /// QuantityMeet, GiftItem, IsMultipleGift and AppQuantity. Index 1 holds the gifts the
         /// scheme offers, and index 2 the gifts already picked. Any empty argument gives null. An
         /// absent scheme key gives an array of three null entries, so callers must test the
         /// elements, not just the array.
         /// </summary>
         [AjaxPro.AjaxMethod]
         public System.Data.DataTable[] GetSchemePresentAndSelectPresent(string idInventory, string idUnit, string promotionVoucherID)
         {
             #region 若传入参数为空则返回
             if (string.IsNullOrEmpty(idInventory) || string.IsNullOrEmpty(idUnit) || string.IsNullOrEmpty(promotionVoucherID))
             {
                 return null;
             }
             #endregion
             // 以产品+单位作为ID
             string invSchemeKey = idInventory.ToString() + idUnit.ToString() + promotionVoucherID;
             // The scheme key is the inventory, unit and voucher IDs joined with no separator,
             // e.g. "aa1", "bb1" and "V9" give "aa1bb1V9". The product key is the same without the
             // voucher part.
             string invKey = idInventory.ToString() + idUnit.ToString();

             userId = Ufida.T.BAP.Base.Util.SessionStateManager.GetSession<Ufida.T.EAP.DataStruct.Context.UserInfo>("UserInfo").UserID.ToString();
             System.Collections.Generic.Dictionary<string, SalePromotionInvsDTO> promotionInvsDic = System.Web.HttpContext.Current.Session["PromotionInvsDic_" + userId] as System.Collections.Generic.Dictionary<string, SalePromotionInvsDTO>;
             // The scheme dictionary must be in session; otherwise the as-cast gives null and the
             // ContainsKey call below throws NullReferenceException.
             System.Collections.Generic.Dictionary<string, PromotionSchemesDTO> promotionSchemeDic = System.Web.HttpContext.Current.Session["PromotionSchemeDic_" + userId] as System.Collections.Generic.Dictionary<string, PromotionSchemesDTO>;
             // Array elements start as null, so when the scheme is missing element 0 stays null
             // too.
             System.Data.DataTable[] presentInfo = new DataTable[3];
             DigitsPrecision digits = new DigitsPrecision();

             // Because the key includes the product's IDs, a scheme that belongs to another
             // product does not match here.
             if (promotionSchemeDic.ContainsKey(invSchemeKey))
             {
                 #region 促销方案基本信息
                 PromotionSchemesDTO promotionScheme = promotionSchemeDic[invSchemeKey];
                 // 促销方案基本信息

                 //促销赠品基本信息-促销赠品汇总数据Grid
                 System.Data.DataTable tablepromotionSchemeInfo = new System.Data.DataTable();
                 DataColumn dcQuantityMeet = new DataColumn("QuantityMeet", typeof(decimal));
                 tablepromotionSchemeInfo.Columns.Add(dcQuantityMeet);
                 DataColumn dcGitfItem = new DataColumn("GiftItem", typeof(decimal));
                 tablepromotionSchemeInfo.Columns.Add(dcGitfItem);
                 DataColumn dcIsMultipleGift = new DataColumn("IsMultipleGift", typeof(bool));
                 tablepromotionSchemeInfo.Columns.Add(dcIsMultipleGift);
                 DataColumn dcAppQuantity = new DataColumn("AppQuantity", typeof(decimal));
                 tablepromotionSchemeInfo.Columns.Add(dcAppQuantity);

                 DataRow drPromotionInv = tablepromotionSchemeInfo.NewRow();
                 // Null nullable values are skipped, which leaves DBNull in those cells rather
                 // than zero.
                 if (promotionScheme.QuantityMeet != null)
                     drPromotionInv["QuantityMeet"] = promotionScheme.QuantityMeet;
                 if (promotionScheme.GiftItem != null)
                     drPromotionInv["GiftItem"] = promotionScheme.GiftItem;
                 drPromotionInv["IsMultipleGift"] = promotionScheme.IsMultipleGift;
                 if (promotionScheme.AppQuantity != null)
                     drPromotionInv["AppQuantity"] = promotionScheme.AppQuantity;
                 tablepromotionSchemeInfo.Rows.Add(drPromotionInv);
                 presentInfo[0] = tablepromotionSchemeInfo;

                 //促销赠品基本信息-促销赠品信息Grid
                 System.Data.DataTable tablePromotionInvPresent = new System.Data.DataTable();
                 //促销赠品
                 DataColumn dcPresentInvCode = new DataColumn("PresentCode", typeof(string));
                 tablePromotionInvPresent.Columns.Add(dcPresentInvCode);
                 DataColumn dcPresentInvName = new DataColumn("PresentName", typeof(string));
                 tablePromotionInvPresent.Columns.Add(dcPresentInvName);
                 DataColumn dcIdPresentInv = new DataColumn("IdPresent", typeof(string));
                 tablePromotionInvPresent.Columns.Add(dcIdPresentInv);
                 DataColumn dcPresentInvUnit = new DataColumn("PresentUnitName", typeof(string));
                 tablePromotionInvPresent.Columns.Add(dcPresentInvUnit);
                 DataColumn dcIdPresentInvUnit = new DataColumn("IdPresentUnit", typeof(string));
                 tablePromotionInvPresent.Columns.Add(dcIdPresentInvUnit);
                 DataColumn dcPresentInvUnitCode = new DataColumn("PresentUnitCode", typeof(string)); ;
                 tablePromotionInvPresent.Columns.Add(dcPresentInvUnitCode);
                 DataColumn dcRetailPrice = new DataColumn("PresentRetailPrice", typeof(decimal));
                 tablePromotionInvPresent.Columns.Add(dcRetailPrice);
                 // Each offered gift needs Inventory and Unit set. Its retail price is looked up
                 // per gift, so each row costs one inventory service call.
                 foreach (PromotionPresentsDTO item in promotionScheme.SchemePresents)
                 {
                     DataRow drPromotionInvPresent = tablePromotionInvPresent.NewRow();
                     drPromotionInvPresent["PresentCode"] = item.Inventory.Code;
                     drPromotionInvPresent["PresentName"] = item.Inventory.Name;
                     drPromotionInvPresent["IdPresent"] = item.Inventory.ID;
                     drPromotionInvPresent["PresentUnitName"] = item.Unit.Name;
                     drPromotionInvPresent["IdPresentUnit"] = item.Unit.ID;
                     drPromotionInvPresent["PresentUnitCode"] = item.Unit.Code;
                     // The price comes from the inventory's stored prices for this unit, not from
                     // any price carried on the gift object.
                     decimal? retailPrice = GetRetailPrice(item.Inventory.ID, item.Unit.ID);
                     if (retailPrice != null)
                         drPromotionInvPresent["PresentRetailPrice"] = retailPrice;
                     tablePromotionInvPresent.Rows.Add(drPromotionInvPresent);
                 }
                 presentInfo[1] = tablePromotionInvPresent;


                 //选中促销赠品基本信息-选中促销赠品信息Grid              
                 System.Data.DataTable tableSelPromotionInvPresent = new System.Data.DataTable();
                 //促销赠品
                 DataColumn dcSelPresentInvCode = new DataColumn("SelPresentCode", typeof(string));
                 tableSelPromotionInvPresent.Columns.Add(dcSelPresentInvCode);
                 DataColumn dcSelPresentInvName = new DataColumn("SelPresentName", typeof(string));
                 tableSelPromotionInvPresent.Columns.Add(dcSelPresentInvName);
                 DataColumn dcIdSelPresent = new DataColumn("IdSelPresent", typeof(string));
                 tableSelPromotionInvPresent.Columns.Add(dcIdSelPresent);
                 DataColumn dcSelPresentInvUnit = new DataColumn("SelPresentUnitName", typeof(string));
                 tableSelPromotionInvPresent.Columns.Add(dcSelPresentInvUnit);
                 DataColumn dcIdSelPresentInvUnit = new DataColumn("IdSelPresentUnit", typeof(string));
                 tableSelPromotionInvPresent.Columns.Add(dcIdSelPresentInvUnit);
                 DataColumn dcSelPresentInvUnitCode = new DataColumn("SelPresentUnitCode", typeof(string)); ;
                 tableSelPromotionInvPresent.Columns.Add(dcSelPresentInvUnitCode);
                 DataColumn dcdcSelPresentInvQuantity = new DataColumn("SelPresentQuantity", typeof(decimal)); ;
                 tableSelPromotionInvPresent.Columns.Add(dcdcSelPresentInvQuantity);
                 DataColumn dcSelRetailPrice = new DataColumn("SelRetailPrice", typeof(decimal));
                 tableSelPromotionInvPresent.Columns.Add(dcSelRetailPrice);
                 DataColumn dcSelRetailAmount = new DataColumn("SelRetailAmount", typeof(decimal));
                 tableSelPromotionInvPresent.Columns.Add(dcSelRetailAmount);
                 // Picked gifts get code, name, unit, quantity, price and amount. Their retail
                 // price is also looked up afresh, not taken from the gift's RetailPrice.
                 foreach (PromotionPresentsDTO item in promotionScheme.SelectPresents)
                 {
                     DataRow drSelPromotionInvPresent = tableSelPromotionInvPresent.NewRow();
                     drSelPromotionInvPresent["SelPresentCode"] = item.Inventory.Code;
                     drSelPromotionInvPresent["SelPresentName"] = item.Inventory.Name;
                     drSelPromotionInvPresent["IdSelPresent"] = item.Inventory.ID;
                     drSelPromotionInvPresent["SelPresentUnitName"] = item.Unit.Name;
                     drSelPromotionInvPresent["IdSelPresentUnit"] = item.Unit.ID;
                     drSelPromotionInvPresent["SelPresentUnitCode"] = item.Unit.Code;
                     if (item.Quantity != null)
                         drSelPromotionInvPresent["SelPresentQuantity"] = item.Quantity;
                     decimal? retailPrice = GetRetailPrice(item.Inventory.ID, item.Unit.ID);
                     if (retailPrice != null)
                     {
                         drSelPromotionInvPresent["SelRetailPrice"] = retailPrice;
                         // The amount is set only when both price and quantity are known, e.g.
                         // price 5.5 and quantity 3 give FormatAmount(16.5). Otherwise that cell
                         // stays DBNull.
                         if (item.Quantity != null)
                             drSelPromotionInvPresent["SelRetailAmount"] = digits.FormatAmount(retailPrice * item.Quantity);
                     }
                     tableSelPromotionInvPresent.Rows.Add(drSelPromotionInvPresent);
                 }
                 presentInfo[2] = tableSelPromotionInvPresent;
                 #endregion
             }
             else
             {
                 presentInfo[1] = null;
                 presentInfo[2] = null;
             }
             return presentInfo;
         }
         /// <summary>
         /// 根据促销赠品信息的产品和商品单位取得已选择赠品
         /// </summary>
         private PromotionPresentsDTO GetSelectedPresent(PromotionSchemesDTO promotionScheme,PromotionPresentsDTO selectedPresent)
         {
             // Finds the scheme's offered gift matching the passed gift by inventory and unit IDs,
             // compared as exact case-sensitive strings rather than through GuidCompare. It
             // returns the first match, or null when the scheme is null or nothing matches. The
             // result is the scheme's own list entry, so changes the caller makes land in
             // SchemePresents.
             if (promotionScheme != null)
             {
                 foreach (PromotionPresentsDTO item in promotionScheme.SchemePresents)
                 {
                     if (item.Idinventory.ToString() == selectedPresent.Idinventory.ToString() && item.Idunit.ToString() == selectedPresent.Idunit.ToString())
                         return item;
                 }
             }
             return null;
         }
         /// <summary>
         /// 根据产品和商品单位取得零售价
         /// </summary>
         private decimal? GetRetailPrice(object idInventory, object idUnit)
         {
             // Loads the inventory through the inventory service and scans its price entries for
             // one whose unit matches idUnit under GuidCompare. Without a break, the last matching
             // entry's RetailPriceNew wins. Returns null when the inventory, its price list or a
             // match is missing, or when idUnit is null; callers then leave price cells empty.
             decimal? retailPrice = null;
             Ufida.T.AA.Interface.IInventoryService inventoryService = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(Ufida.T.AA.Interface.IInventoryService)) as Ufida.T.AA.Interface.IInventoryService;
             Ufida.T.AA.DTO.InventoryDTO inventoryDto = inventoryService.FindById(idInventory);
             if (inventoryDto != null && inventoryDto.InventoryPriceDTOs != null)
             {
                 foreach (Ufida.T.AA.DTO.PriceStrategy.InventoryPriceDTO inventoryPrice in inventoryDto.InventoryPriceDTOs)
                 {
                     if (inventoryPrice.Idunit != null && idUnit != null && GuidCompare(inventoryPrice.Idunit, idUnit))
                         retailPrice = inventoryPrice.RetailPriceNew;
                 }
             }
             return retailPrice;
         }
         /// <summary>
         /// 保存选中赠品信息
         /// </summary>
         [AjaxPro.AjaxMethod]
         public void SetInvSelPresent(string idInventory, string idUnit, string promotionVoucherID, PromotionPresentsDTO selPromotionPresentDto)
         {
             // Applies one edit of a picked gift to the scheme in session. Status decides the
             // change: New appends the gift to SelectPresents, Deleted removes the entry with the
             // same inventory and unit, and any other status replaces that entry. Before that the
             // gift gets its quantity, retail price and amount, second unit and partner code. When
             // the client sets isSetInvRowSel, the product's tick and chosen scheme are updated
             // too. Empty arguments or an unknown scheme key change nothing.
             if (string.IsNullOrEmpty(idInventory) || string.IsNullOrEmpty(idUnit) || string.IsNullOrEmpty(promotionVoucherID))
             {
                 return;
             }
             // Defaults when the client sends no flags: the product tick is left alone. If only
             // isSetInvRowSel arrives, the state counts as ticked.
             bool isSetInvRowSel = false;
             bool invRowSelState = true;
             string invTableKey = idInventory.ToString() + idUnit.ToString();
             string invSchemeKey = invTableKey + promotionVoucherID;
             userId = Ufida.T.BAP.Base.Util.SessionStateManager.GetSession<Ufida.T.EAP.DataStruct.Context.UserInfo>("UserInfo").UserID.ToString();
             System.Collections.Generic.Dictionary<string, PromotionSchemesDTO> promotionSchemeDic = System.Web.HttpContext.Current.Session["PromotionSchemeDic_" + userId] as System.Collections.Generic.Dictionary<string, PromotionSchemesDTO>;
             System.Collections.Generic.Dictionary<string, SalePromotionInvsDTO> promotionInvsDic = System.Web.HttpContext.Current.Session["PromotionInvsDic_" + userId] as System.Collections.Generic.Dictionary<string, SalePromotionInvsDTO>;
             // Partner ID used to look up the partner's own code and name for the gift; the
             // as-cast gives null when no string is stored under this key.
             string partnerID = System.Web.HttpContext.Current.Session["PromotionPartner_" + userId] as string;
             Ufida.T.AA.Interface.PriceStrategy.IInventoryMutiCodeStrategyService inventoryMutiCodeService = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(Ufida.T.AA.Interface.PriceStrategy.IInventoryMutiCodeStrategyService)) as Ufida.T.AA.Interface.PriceStrategy.IInventoryMutiCodeStrategyService;

             if (promotionSchemeDic.ContainsKey(invSchemeKey))
             {
                 PromotionSchemesDTO promotionScheme = promotionSchemeDic[invSchemeKey];
                 DigitsPrecision digitsPrecision = new DigitsPrecision();

                 //赠送数量
                 PromotionPresentsDTO selectedPresent = GetSelectedPresent(promotionScheme, selPromotionPresentDto);
                 // When the scheme offers this gift, the scheme's own object is updated and then
                 // replaces the client's copy. SelectPresents therefore ends up holding the
                 // offered gift object itself. A gift the scheme does not offer passes on as sent.
                 if (selectedPresent != null)
                 {
                     selectedPresent.Quantity = selPromotionPresentDto.Quantity;
                     #region 计算零售价
                     //参考 UomNew.aspx 的 ddlProcUnit_SelectedIndexChanged
                     //存货零售价格 
                     decimal? retailPrice = GetRetailPrice(selPromotionPresentDto.Inventory.ID, selPromotionPresentDto.Unit.ID);

                     // Retail amount is quantity times price rounded by FormatAmount, e.g. 4 at
                     // 2.5 gives 10. A null on either side makes the product null before rounding.
                     selectedPresent.RetailPrice = retailPrice;//零售单价

                     //零售金额
                     selectedPresent.RetailAmount = digitsPrecision.FormatAmount(selectedPresent.Quantity * selectedPresent.RetailPrice);
                     #endregion
                     // Status and the two client flags, which travel as dynamic fields, are copied
                     // so they survive the swap to the scheme's object below.
                     selectedPresent.Status = selPromotionPresentDto.Status;
                     //修改选中列勾选状态
                     selectedPresent.SetFieldValue("isSetInvRowSel", selPromotionPresentDto.GetFieldValue("isSetInvRowSel"));
                     selectedPresent.SetFieldValue("invRowSelState", selPromotionPresentDto.GetFieldValue("invRowSelState"));
                     selPromotionPresentDto = selectedPresent;
                 }
                 // Fills the second unit, second quantity, exchange rate, price and amount from
                 // the inventory's unit data. This needs Inventory, Idinventory and Idunit set on
                 // the gift.
                 SetSelPresentUnit2AndQuantity(selPromotionPresentDto);
                 // Looks up the partner's own code for this inventory and unit. When one exists,
                 // its name and code are stored on the gift.
                 object parterInventoryId = inventoryMutiCodeService.GetInventoryMutiCodeExist(partnerID, selPromotionPresentDto.Idinventory.ToString(), selPromotionPresentDto.Idunit.ToString());
                 if (parterInventoryId != null)
                 {
                     Ufida.T.AA.DTO.PriceStrategy.InventoryMutiCodeDTO parterInv = inventoryMutiCodeService.FindById(parterInventoryId);
                     selPromotionPresentDto.PartnerInventoryName = parterInv.Name;
                     selPromotionPresentDto.PartnerInventoryCode = parterInv.Code;
                 }
                 if (selPromotionPresentDto != null)
                 {
                     // A flag that is present must hold a bool, because it is cast directly.
                     if (selPromotionPresentDto.GetFieldValue("isSetInvRowSel") != null)
                         isSetInvRowSel = (bool)(selPromotionPresentDto.GetFieldValue("isSetInvRowSel"));
                     if (selPromotionPresentDto.GetFieldValue("invRowSelState") != null)
                         invRowSelState = (bool)(selPromotionPresentDto.GetFieldValue("invRowSelState"));
                     // Scheme ticks move only when the client asked and the product exists.
                     // Clearing the tick unticks every scheme of the product and empties
                     // PromotionVoucherID. Setting it unticks any other ticked scheme and ticks
                     // this one, so after such a call at most one scheme in the product's list is
                     // ticked.
                     if (isSetInvRowSel && promotionInvsDic.ContainsKey(invTableKey))
                     {
                         SalePromotionInvsDTO promotionInvsDto = promotionInvsDic[invTableKey];
                         promotionInvsDto.IsSelectPresent = invRowSelState;
                         #region 更改选择状态

                         foreach (PromotionSchemesDTO tempScheme in promotionInvsDto.PromotionSchemes)
                         {
                             // Example: schemes A (ticked), B and C (unticked), and a call for B
                             // with invRowSelState true. A passes the second test and is unticked,
                             // B falls to the else branch and is ticked, and C matches neither
                             // branch and stays as it is.
                             if (!invRowSelState || (!GuidCompare(tempScheme.PromotionVoucherID, promotionVoucherID) && tempScheme.IsSelectScheme))
                             {
                                 #region 设置为非勾选状态
                                 // Both the product's scheme entry and the scheme dictionary entry
                                 // are updated. The joined key must exist in the dictionary, or
                                 // the indexer throws KeyNotFoundException.
                                 string tempInvSchemeKey = invTableKey + tempScheme.PromotionVoucherID;
                                 tempScheme.IsSelectScheme = false;
                                 promotionSchemeDic[tempInvSchemeKey].IsSelectScheme = false;
                                 #endregion
                             }
                             else if (GuidCompare(tempScheme.PromotionVoucherID, promotionVoucherID))
                             {
                                 #region 设置为勾选状态
                                 tempScheme.IsSelectScheme = true;
                                 // After this the dictionary entry for this key is the same object
                                 // as the product's list entry.
                                 promotionSchemeDic[invSchemeKey] = tempScheme;
                                 #endregion
                             }
                         }
                         // GetSelPresentInvInfoList later uses PromotionVoucherID to find the
                         // chosen scheme. Unticking stores an empty string rather than null, which
                         // keeps the ToString call there from failing.
                         if (invRowSelState)
                             promotionInvsDto.PromotionVoucherID = promotionVoucherID;
                         else
                             promotionInvsDto.PromotionVoucherID = "";
                         #endregion
                     }
                 }
                 // New appends without looking for an existing entry of the same inventory and
                 // unit. Other statuses locate the entry by those two IDs under GuidCompare.
                 if (selPromotionPresentDto.Status == Ufida.T.EAP.Domains.DTOStatus.New)
                     promotionScheme.SelectPresents.Add(selPromotionPresentDto);
                 else
                 {
                     #region 编辑选择促销赠品信息
                     // The index stays -1 when no entry matches, and RemoveAt or the indexer then
                     // throws ArgumentOutOfRangeException. An edited or deleted gift must
                     // therefore already be in SelectPresents.
                     int selectPresentIndex = -1;
                     for (int i = 0; i < promotionScheme.SelectPresents.Count; i++)
                     {
                         if (GuidCompare(selPromotionPresentDto.Idinventory, promotionScheme.SelectPresents[i].Idinventory) && GuidCompare(selPromotionPresentDto.Idunit, promotionScheme.SelectPresents[i].Idunit))
                         {
                             selectPresentIndex = i;
                             break;
                         }
                     }
                     if (selPromotionPresentDto.Status == Ufida.T.EAP.Domains.DTOStatus.Deleted)
                         promotionScheme.SelectPresents.RemoveAt(selectPresentIndex);
                     else
                         promotionScheme.SelectPresents[selectPresentIndex] = selPromotionPresentDto;
                     #endregion
                 }
             }
         }
         /// <summary>
         /// 获取选中商品已选赠品信息（用于前台缓存还原）
         /// </summary>
         [AjaxPro.AjaxMethod]
         public System.Collections.Generic.IList<ResultPromotionPresentDTO> GetSelPresentInvInfoList()
         {
             // Collects one result per product whose IsSelectPresent is true, using the product's
             // PromotionVoucherID to find its chosen scheme. Products whose key has no scheme
             // entry are left out. For example, a ticked product with IDs aa1 and bb1 and voucher
             // V9 reads scheme "aa1bb1V9". Each result copies that scheme's settings and its
             // SelectPresents list. The list is empty, never null, when nothing is ticked.
             System.Collections.Generic.IList<ResultPromotionPresentDTO> result = new System.Collections.Generic.List<ResultPromotionPresentDTO>();

             userId = Ufida.T.BAP.Base.Util.SessionStateManager.GetSession<Ufida.T.EAP.DataStruct.Context.UserInfo>("UserInfo").UserID.ToString();
             System.Collections.Generic.Dictionary<string, SalePromotionInvsDTO> promotionInvsDic = System.Web.HttpContext.Current.Session["PromotionInvsDic_" + userId] as System.Collections.Generic.Dictionary<string, SalePromotionInvsDTO>;
             System.Collections.Generic.Dictionary<string, PromotionSchemesDTO> promotionSchemeDic = System.Web.HttpContext.Current.Session["PromotionSchemeDic_" + userId] as System.Collections.Generic.Dictionary<string, PromotionSchemesDTO>;

             foreach (System.Collections.Generic.KeyValuePair<string, SalePromotionInvsDTO> promotionInvsDicItem in promotionInvsDic)
             {
                 SalePromotionInvsDTO salesPromotionInvsDto = promotionInvsDicItem.Value;
                 if (salesPromotionInvsDto.IsSelectPresent)
                 {
                     // PromotionVoucherID must be non-null here, since ToString is called on it.
                     string invSchemeKey = salesPromotionInvsDto.Idinventory.ToString() + salesPromotionInvsDto.Idunit.ToString() + salesPromotionInvsDto.PromotionVoucherID.ToString();
                     if (promotionSchemeDic.ContainsKey(invSchemeKey))
                     {
                         PromotionSchemesDTO promotionInvSchemeInfo = promotionSchemeDic[invSchemeKey] as PromotionSchemesDTO;
                         ResultPromotionPresentDTO new_result_pro_present = new ResultPromotionPresentDTO();
                         new_result_pro_present.Idinventory = salesPromotionInvsDto.Idinventory;
                         new_result_pro_present.Idunit = salesPromotionInvsDto.Idunit;
                         new_result_pro_present.PromotionVoucherID = promotionInvSchemeInfo.PromotionVoucherID;
                         new_result_pro_present.PromotionVoucherCode = promotionInvSchemeInfo.PromotionVoucherCode;
                         new_result_pro_present.QuantityMeet = promotionInvSchemeInfo.QuantityMeet;
                         new_result_pro_present.GiftItem = promotionInvSchemeInfo.GiftItem;
                         new_result_pro_present.IsMultipleGift = promotionInvSchemeInfo.IsMultipleGift;
                         new_result_pro_present.PromotionTypeID = promotionInvSchemeInfo.PromotionTypeID;
                         new_result_pro_present.PromotionTypeName = promotionInvSchemeInfo.PromotionTypeName;
                         new_result_pro_present.AppQuantity = promotionInvSchemeInfo.AppQuantity;
                         new_result_pro_present.AppRows = promotionInvSchemeInfo.AppRows;
                         new_result_pro_present.PromotionVoucherTs = promotionInvSchemeInfo.PromotionVoucherTs;
                         new_result_pro_present.selPresents = promotionInvSchemeInfo.SelectPresents;
                         new_result_pro_present.IsMemberIntegral = promotionInvSchemeInfo.IsMemberIntegral;
                         result.Add(new_result_pro_present);
                     }
                 }
             }
             return result;
         }
         #endregion
         #region 获取数据
         /// <summary>
         /// 通过输入的编码/条码获取信息
         /// </summary>
         [AjaxPro.AjaxMethod]
         public PromotionPresentsDTO GetPresentInfoByCodeAndBarcode(string codeOrBarcode, string schemeIdInventory, string schemeIdUnit, string promotionVoucherID)
         {
             // Maps what the user typed to one of the scheme's offered gifts. The text is first
             // looked up as a barcode, which yields both inventory and unit. Only if no barcode
             // matches is it looked up as an inventory code, which yields the inventory alone.
             // Returns null for empty IDs, an unknown scheme key or no matching offered gift.
             if (string.IsNullOrEmpty(schemeIdInventory) || string.IsNullOrEmpty(schemeIdUnit) || string.IsNullOrEmpty(promotionVoucherID))
             {
                 return null;
             }
             string invSchemeKey = schemeIdInventory + schemeIdUnit + promotionVoucherID;

             userId = Ufida.T.BAP.Base.Util.SessionStateManager.GetSession<Ufida.T.EAP.DataStruct.Context.UserInfo>("UserInfo").UserID.ToString();
             System.Collections.Generic.Dictionary<string, PromotionSchemesDTO> promotionSchemeDic = System.Web.HttpContext.Current.Session["PromotionSchemeDic_" + userId] as System.Collections.Generic.Dictionary<string, PromotionSchemesDTO>;
             if (!promotionSchemeDic.ContainsKey(invSchemeKey))
             {
                 return null;
             }
             PromotionSchemesDTO tempScheme = promotionSchemeDic[invSchemeKey];
             PromotionPresentsDTO tempPreset = null;             
             object idInventory = null;
             object idUnit = null;
             // Single quotes are doubled because the text goes inside a quoted filter literal; a
             // null input is searched as an empty string.
             string escapedCode = (codeOrBarcode ?? "").Replace("'", "''");
             //存货条码
             Ufida.T.AA.Interface.IInventoryBarCodeService invBarCodeService = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(Ufida.T.AA.Interface.IInventoryBarCodeService)) as Ufida.T.AA.Interface.IInventoryBarCodeService;
             Ufida.T.EAP.Data.UFTable tableInvBarCode = invBarCodeService.FindTable("idInventoryDTO,idUnit", "barCode='" + escapedCode + "'");
             if (tableInvBarCode != null && tableInvBarCode.Count > 0)
             {
                 // When several rows match, only the first row is used.
                 Ufida.T.AA.DTO.InvBarCodeDTO dtoInvBarCode = tableInvBarCode.getDTO_Ext(new Ufida.T.AA.DTO.InvBarCodeDTO(), 0) as Ufida.T.AA.DTO.InvBarCodeDTO;
                 idInventory = dtoInvBarCode.IdinventoryDTO;
                 idUnit = dtoInvBarCode.Idunit;
             }
             else
             {
                 //首先，去库存编码表查询有没有与这个编码相同的编码，如果找到，取出产品ID找具体的产品实体
                 Ufida.T.AA.Interface.IInventoryService inventoryService = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(Ufida.T.AA.Interface.IInventoryService)) as Ufida.T.AA.Interface.IInventoryService;
                 Ufida.T.EAP.Data.UFTable tableInv = inventoryService.FindTable("id,code,name", "code='" + escapedCode + "'");
                 if (tableInv != null && tableInv.Count > 0)
                 {
                     Ufida.T.AA.DTO.InventoryDTO dtoInv = tableInv.getDTO_Ext(new Ufida.T.AA.DTO.InventoryDTO(), 0) as Ufida.T.AA.DTO.InventoryDTO;
                     idInventory = dtoInv.ID;
                 }
             }
             // idUnit is set only by a barcode hit, which then needs an offered gift with both the
             // same inventory and unit. A code hit takes the first offered gift of that inventory,
             // whatever its unit.
             if (idInventory != null && idUnit != null)
             {
                 //通过产品+单位在促销当前方案找已选赠品
                 foreach (Ufida.T.SA.DTO.PromotionPresentsDTO tempPre in tempScheme.SchemePresents)
                 {
                     if (idInventory.ToString() == tempPre.Idinventory.ToString() && idUnit.ToString() == tempPre.Idunit.ToString())
                     {
                         tempPreset = tempPre;
                         break;
                     }
                 }
             }
             else if (idInventory != null)
             {
                 //通过产品在促销当前方案找已选赠品
                 foreach (Ufida.T.SA.DTO.PromotionPresentsDTO tempPre in tempScheme.SchemePresents)
                 {
                     if (idInventory.ToString() == tempPre.Idinventory.ToString())
                     {
                         tempPreset = tempPre;
                         break;
                     }
                 }
             }
             return tempPreset;
         }
         /// <summary>
         /// Derives price, second price and amount from BasePrice. Main unit picked: Price =
         /// BasePrice, Amount = Quantity × Price, Price2 = Amount / Quantity2; e.g. base 3,
         /// quantity 24 and Quantity2 2 give amount 72 and Price2 36. Other unit picked: Price2 =
         /// BasePrice, Amount = Quantity2 × Price2, Price = Amount / Quantity; e.g. base 3,
         /// Quantity2 24 and quantity 2 give 72 and 36. Single-unit items get only Price and
         /// Amount.
         /// </summary>
         private void SetCostAmount(PromotionPresentsDTO selPresentDto,DigitsPrecision digitsPrecision)
         {
             //参考UomNew.aspx后台
             if (!selPresentDto.Inventory.IsSingleUnit)
             {
                 //单位1是主计量单位
                 if (selPresentDto.Unit.IsMainUnit)
                 {
                     selPresentDto.Price = selPresentDto.BasePrice;
                     selPresentDto.Amount =  digitsPrecision.FormatAmount(selPresentDto.Quantity * selPresentDto.Price);
                     // The guard skips the division only for a zero Quantity2. A null Quantity2
                     // passes, and lifted arithmetic then gives FormatPrice a null quotient.
                     if (selPresentDto.Quantity2 != 0 || selPresentDto.Quantity2 == null)
                     {
                         selPresentDto.Price2 = digitsPrecision.FormatPrice(selPresentDto.Amount / selPresentDto.Quantity2);                         
                     }
                 }
                 else
                 {
                     selPresentDto.Price2 = selPresentDto.BasePrice;
                     selPresentDto.Amount = digitsPrecision.FormatAmount(selPresentDto.Quantity2 * selPresentDto.Price2);
                     // The same zero-only guard applies to Quantity in this branch.
                     if (selPresentDto.Quantity != 0 || selPresentDto.Quantity == null)
                     {
                         selPresentDto.Price = digitsPrecision.FormatPrice(selPresentDto.Amount / selPresentDto.Quantity);                         
                     }
                 }
             }
             else
             {
                 selPresentDto.Price = selPresentDto.BasePrice;
                 selPresentDto.Amount = digitsPrecision.FormatAmount(selPresentDto.Quantity *  selPresentDto.Price);
             }
         }
         /// <summary>
         /// 联动单位2
         /// </summary>
         private void SetSelPresentUnit2AndQuantity(PromotionPresentsDTO selPresentDto)
         {
             // Fills the gift's second unit, exchange rate and second quantity from its
             // inventory's units, builds the compound quantity text, then prices the gift through
             // SetCostAmount. For multi-unit items whose chosen unit is the main unit, the second
             // unit is another unit of the group and Quantity2 = Quantity / rate, e.g. 24 at rate
             // 12 gives 2. Otherwise the second unit is the inventory's own unit and Quantity2 =
             // Quantity × rate, e.g. 2 at rate 12 gives 24.
             if (selPresentDto == null)
                 return;
             Ufida.T.AA.Interface.IInventoryService inventoryService = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(Ufida.T.AA.Interface.IInventoryService)) as Ufida.T.AA.Interface.IInventoryService;
             Ufida.T.AA.Interface.IUnitService unitService = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(Ufida.T.AA.Interface.IUnitService)) as Ufida.T.AA.Interface.IUnitService;
             // Both lookups take element 0 of the result, so the IDs must match a stored inventory
             // and unit. Single quotes in the IDs are doubled for the quoted filter.
             Ufida.T.AA.DTO.InventoryDTO inventoryDto = inventoryService.FindListWithLevel("ID,Code,Name,isSingleUnit,idunit,idunitgroup,unit.ID,unit.Code,unit.Name,unit.changeRate,unit.IsMainUnit,unit.ChangeType1.Id,InvUnitPriceDTOs.RateOfExchange,InvUnitPriceDTOs.idunit", "ID='" + selPresentDto.Idinventory.ToString().Replace("'", "''") + "'", 2)[0] as Ufida.T.AA.DTO.InventoryDTO;            
             Ufida.T.AA.DTO.UnitDTO unitDto = unitService.FindListWithLevel("ID,Code,Name,changeRate,IsMainUnit,ChangeType1.Id", "ID='" + selPresentDto.Idunit.ToString().Replace("'", "''") + "'", 2)[0] as Ufida.T.AA.DTO.UnitDTO;
             Ufida.T.AA.DTO.UnitDTO unit2Dto = null;
             DigitsPrecision digitsPrecision = new DigitsPrecision();
             if (!inventoryDto.IsSingleUnit)
             {
                 //单位1是主计量单位
                 if (unitDto.IsMainUnit)
                 {
                     // Takes the first unit of the inventory's unit group, other than the chosen
                     // one, that the service returns.
                     unit2Dto = unitService.FindListWithLevel("ID,Code,Name,changeRate,IsMainUnit,ChangeType1.Id", "idunitgroup='" + inventoryDto.IdunitGroup.ToString() + "' and ID<>'" + unitDto.ID.ToString() + "'", 2)[0] as Ufida.T.AA.DTO.UnitDTO;

                     selPresentDto.Unit2 = unit2Dto;
                     selPresentDto.Idunit2 = unit2Dto.ID;
                     // The rate is read from the inventory's unit price entries for the second
                     // unit. If none matches, UnitExchangeRate keeps the value it already had.
                     foreach (Ufida.T.AA.DTO.InvUnitPriceDTO invUnitPrice in inventoryDto.InvUnitPriceDTOs)
                     {
                         if (GuidCompare(invUnitPrice.Idunit, unit2Dto.ID))
                         {
                             selPresentDto.UnitExchangeRate = invUnitPrice.RateOfExchange;
                             break;
                         }
                     }
                     selPresentDto.Quantity2 = digitsPrecision.FormatQuantity(selPresentDto.Quantity / selPresentDto.UnitExchangeRate);
                     
                 }
                 else
                 {
                     // Here the chosen unit is not the main one: the inventory's own Unit becomes
                     // the second unit, and the rate looked up below belongs to the chosen unit.
                     unit2Dto = inventoryDto.Unit;

                     selPresentDto.Unit2 = unit2Dto;
                     selPresentDto.Idunit2 = unit2Dto.ID;

                     foreach (Ufida.T.AA.DTO.InvUnitPriceDTO invUnitPrice in inventoryDto.InvUnitPriceDTOs)
                     {
                         if (GuidCompare(invUnitPrice.Idunit, unitDto.ID))
                         {
                             selPresentDto.UnitExchangeRate = invUnitPrice.RateOfExchange;
                             break;
                         }
                     }
                     selPresentDto.Quantity2 = digitsPrecision.FormatQuantity(selPresentDto.Quantity * selPresentDto.UnitExchangeRate);                     
                 }
                 //复合数量
                 selPresentDto.CompositionQuantity = GetCompositionQuantity(unitDto, unit2Dto, selPresentDto.Quantity, selPresentDto.Quantity2);
             }
             else
             {
                 // Single-unit items carry no second unit, so SetCostAmount's single-unit branch
                 // uses only Quantity.
                 selPresentDto.Unit2 = null;
                 selPresentDto.Idunit2 = null;
                 selPresentDto.Quantity2 = null;
                 selPresentDto.UnitExchangeRate = null;
             }
             // Pricing runs after Quantity2 is set, because SetCostAmount multiplies or divides by
             // it.
             SetCostAmount(selPresentDto, digitsPrecision);
             Ufida.T.LANVAVIA.UA.SalePromotionHelper.SetInventoryDynamicValues(selPresentDto.Inventory);
         }
         /// <summary>
         /// Compares two IDs as strings ignoring case, and treats null and blank as equal to each
         /// other. Traces: null and "" give true, and so do "" and null; null and "A" give false;
         /// "" and "A" reach the string compare and give false; "ab" and "AB" give true. Only
         /// ToString is used, so a Guid matches its hyphenated string form in either case.
         /// </summary>
         private bool GuidCompare(object first, object second)
         {
             if (first == null || string.IsNullOrWhiteSpace(first.ToString()))
             {
                 if (second == null || string.IsNullOrWhiteSpace(second.ToString()))
                 {
                     return true;
                 }
             }
             if ((first != null && second == null) || (first == null && second != null))
             {
                 return false;
             }
             if (string.Compare(first.ToString(), second.ToString(), true)==0)
             {
                 return true;
             }
             return false;
         }
         /// <summary>
         /// 复合数量
         /// </summary>
         private string GetCompositionQuantity(Ufida.T.AA.DTO.UnitDTO unitDto,Ufida.T.AA.DTO.UnitDTO unit2Dto, decimal? quantity, decimal? quantity2)
         {
             // Builds the compound quantity text from quantities and unit names with no space
             // between them. A fixed-rate first unit gives just the first quantity, e.g. 12 with
             // unit A gives "12A". A floating one adds the second quantity with the main unit
             // first: "1B/12A" when B is the main unit, otherwise "12A/1B". Any other change type
             // gives an empty string, and a null quantity prints as nothing.
             string compositionQuantity="";
             if (GuidCompare(unitDto.ChangeType1.Id,Ufida.T.SA.DTO.UnitChangeType.Fixable.Id))
             {
                 compositionQuantity = quantity.ToString() + unitDto.Name;
             }
             else if (GuidCompare(unitDto.ChangeType1.Id,Ufida.T.SA.DTO.UnitChangeType.Float.Id))
             {
                 compositionQuantity = quantity.ToString() + unitDto.Name;
                 if (quantity2 != null)
                 {
                     if (unit2Dto.IsMainUnit)
                         compositionQuantity = quantity2.ToString() + unit2Dto.Name + "/" + compositionQuantity;
                     else
                         compositionQuantity = compositionQuantity + "/" + quantity2.ToString() + unit2Dto.Name;
                 }
             }
             return compositionQuantity;
         }
         #endregion
         //供测试使用
         private void InitTestData()
         {
             // Replaces both session dictionaries with generated data: ten products, "aa0"/"bb0"
             // to "aa9"/"bb9". The first has one scheme, the rest five each, and every scheme
             // offers five gifts, giving 10 product and 46 scheme entries. Scheme keys end in the
             // voucher code "PC" plus the scheme index, e.g. product 2, scheme 3 gives "aa2bb2PC3"
             // with QuantityMeet 8, GiftItem 4 and AppQuantity 24.
             userId = Ufida.T.BAP.Base.Util.SessionStateManager.GetSession<Ufida.T.EAP.DataStruct.Context.UserInfo>("UserInfo").UserID.ToString();
             System.Collections.Generic.Dictionary<string, SalePromotionInvsDTO> promotionInvsDic = new System.Collections.Generic.Dictionary<string, SalePromotionInvsDTO>();
             System.Collections.Generic.Dictionary<string, PromotionSchemesDTO> promotionSchemeDic = new System.Collections.Generic.Dictionary<string, PromotionSchemesDTO>();
             SalePromotionInvsDTO salesPromotionInvsDto;
             PromotionSchemesDTO promotionSchemesDto;
             PromotionPresentsDTO salesPromotionPresentsDto;

             for (int i = 0; i < 10; i++)
             {
                 // 促销商品信息
                 salesPromotionInvsDto = new SalePromotionInvsDTO();
                 salesPromotionInvsDto.Idinventory = "aa" + i;
                 salesPromotionInvsDto.Idunit = "bb" + i;
                 string salePromotionInvsKey = salesPromotionInvsDto.Idinventory.ToString() + salesPromotionInvsDto.Idunit.ToString();
                 int promotionSchemesCount = 1;
                 if (i == 0)
                     promotionSchemesCount = 1;
                 else
                     promotionSchemesCount = 5;
                 for (int j = 0; j < promotionSchemesCount; j++)
                 {
                     // 促销方案信息
                     promotionSchemesDto = new PromotionSchemesDTO();
                     promotionSchemesDto.PromotionTypeID = "PT" + j.ToString();
                     promotionSchemesDto.PromotionVoucherCode = "PC" + j.ToString();
                     promotionSchemesDto.QuantityMeet = 5 + j;
                     promotionSchemesDto.GiftItem = j + 1;
                     // i % 2 > 0 holds for odd i, so products 1, 3, 5, 7 and 9 get IsMultipleGift
                     // true.
                     if (i % 2 > 0)
                         promotionSchemesDto.IsMultipleGift = true;
                     else
                         promotionSchemesDto.IsMultipleGift = false;
                     promotionSchemesDto.AppQuantity = (5 + j) * (i + 1);

                     // 促销商品赠品信息
                     for (int k = 0; k < 5; k++)
                     {
                         salesPromotionPresentsDto = new PromotionPresentsDTO();
                         salesPromotionPresentsDto.Quantity = i;
                         Ufida.T.AA.DTO.InventoryDTO invDto = new Ufida.T.AA.DTO.InventoryDTO();
                         invDto.ID = "Inv" + i.ToString() + j.ToString() + k.ToString();
                         invDto.Name = "InvName" + i.ToString() + j.ToString() + k.ToString();
                         invDto.Code = "InvCode" + i.ToString() + j.ToString() + k.ToString();
                         salesPromotionPresentsDto.Inventory = invDto;
                         Ufida.T.AA.DTO.UnitDTO unitDto = new Ufida.T.AA.DTO.UnitDTO();
                         unitDto.ID = "Unit" + i.ToString() + j.ToString() + k.ToString();
                         unitDto.Name = "UnitName" + i.ToString() + j.ToString() + k.ToString();
                         unitDto.Code = "UnitCode" + i.ToString() + j.ToString() + k.ToString();
                         salesPromotionPresentsDto.Unit = unitDto;
                         // Every gift of product i has quantity i and retail price 5 + i, so
                         // product 2's gifts show amount 2 × 7 = 14.
                         salesPromotionPresentsDto.RetailPrice = 5 + i;
                         salesPromotionPresentsDto.RetailAmount = salesPromotionPresentsDto.Quantity * salesPromotionPresentsDto.RetailPrice;
                         promotionSchemesDto.SchemePresents.Add(salesPromotionPresentsDto);
                     }
                     string promotionSchemeKey = salePromotionInvsKey + promotionSchemesDto.PromotionVoucherCode.ToString();
                     // The ContainsKey guard keeps the first scheme if a key repeats; with
                     // distinct product indexes and scheme codes, no key repeats here.
                     if (!promotionSchemeDic.ContainsKey(promotionSchemeKey))
                         promotionSchemeDic.Add(promotionSchemeKey, promotionSchemesDto);
                     salesPromotionInvsDto.PromotionSchemes.Add(promotionSchemesDto);
                 }
                 promotionInvsDic.Add(salePromotionInvsKey, salesPromotionInvsDto);
             }
             // Overwrites whatever the session held for this user, including edits made through
             // SetInvSelPresent.
             System.Web.HttpContext.Current.Session["PromotionInvsDic_" + userId] = promotionInvsDic;
             System.Web.HttpContext.Current.Session["PromotionSchemeDic_" + userId] = promotionSchemeDic;
         }
    }
