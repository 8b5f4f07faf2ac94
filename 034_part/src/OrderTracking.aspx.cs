/*
 * Shows purchase order detail rows for tracking in a grid, filtered through a search panel. Each
 * load builds a base filter from query string values, active partner and inventory checks, the
 * user's row permissions and a marketing organ id. On the first load the filter is also limited to
 * the login day, then stored in ViewState["SearchSql"]. The search button puts the panel's
 * condition in front of the base filter and stores the result. Page_LoadComplete and
 * btnSetFilter_Click rebind the grid from that stored filter through BindGrid, which queries the
 * purchase order service.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.Profile;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Text;
using Ufida.T.EAP.LANVAVIA.Base;
using System.Web.UI.WebControls.WebParts;
using Smart.Web.UI.WebControls;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.PU.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.SearchControl;
using Ufida.T.EAP.WebControls;

public class Purchase_Common_OrderTracking : Page, System.Web.SessionState.IRequiresSessionState
{
    protected Ufida.T.EAP.SearchControl.SimpleSearchControl SimpleSearchControl1;
    protected System.Web.UI.WebControls.Button btnFilter;
    protected System.Web.UI.WebControls.Button btnSetFilter;
    protected Ufida.T.EAP.WebControls.Grid.TongGrid GridDoc1;
    protected System.Web.UI.WebControls.Button btnColumnSet;
    protected System.Web.UI.WebControls.Button btnOK;
    protected System.Web.UI.WebControls.Button btnCancel;
    protected Ufida.T.EAP.WebControls.DropDownComboList DropDownComboList1;
    protected Ufida.T.EAP.WebControls.DropDownGrid DropDownGrid1;
    protected Ufida.T.EAP.WebControls.DropDownGrid DropDownGrid2;
    protected System.Web.UI.HtmlControls.HtmlForm form1;
    private int totalCount;
    private int totalPage;

    /// <summary>
    /// Fetched once, when the page instance is constructed, and used by every BindGrid call.
    /// </summary>
    private IPurchaseOrder purchaseOrderService = ServiceFactory.getService(typeof(IPurchaseOrder)) as IPurchaseOrder;
    /// <summary>
    /// Filled in Page_Load from the "PurchaseOrderTrack" column settings, so Page_Load must run
    /// before BindGrid.
    /// </summary>
    private string selectFields = string.Empty;
    /// <summary>
    /// Rebuilt on every request in Page_Load and not persisted; only ViewState["SearchSql"] carries
    /// a filter across postbacks.
    /// </summary>
    private string defaultWhereOql = string.Empty;
    private string whereOql = string.Empty;
    #region Property
    protected new DefaultProfile Profile
    {
        get
        {
            return (DefaultProfile)Context.Profile;
        }
    }
    protected new HttpApplication ApplicationInstance
    {
        get
        {
            return Context.ApplicationInstance;
        }
    }
    /// <summary>
    /// Looks the service up again on each access; nothing is cached.
    /// </summary>
    private IPurchaseOption purchaseOptionService
    {
        get
        {
            return ServiceFactory.getService(typeof(IPurchaseOption)) as IPurchaseOption;
        }
    }
    private IPurchaseAuth purchaseAuthService
    {
        get
        {
            return ServiceFactory.getService(typeof(IPurchaseAuth)) as IPurchaseAuth;
        }
    }
    /// <summary>
    /// Returns a single space when the user has no sort set, so the value can always be appended to
    /// a query; a sort clause "Code desc" gives " order by Code desc".
    /// </summary>
    protected string OrderSqlWithCreateTime
    {
        get
        { 
            string sortClause = ColumnSetHelp.GetSortClauseFromColumnSet(this.UserName, "PurchaseOrderTrack");
            if (string.IsNullOrEmpty(sortClause))
            {
                return " ";
            }
            else
            {
                return " order by " + sortClause;
            }
        }
    }
    private string UserName
    {
        get
        {
            // Dereferences the session entry directly, so a missing "userInfo" raises a
            // NullReferenceException here.
            UserInfo userInfo = Session["userInfo"] as UserInfo;
            return userInfo.UserName;
        }
    }
    #endregion
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        { 
            new BasePage().RegCtlCss(this);
            // Throwing here skips all remaining setup, because the catch below ends the method.
            if (Session["UserInfo"] == null)
            {
                throw new SessionException();
            }

            SimpleSearchControl1.LoadSearchPlan("PU_PurchaseOrderTracking", Ufida.T.EAP.QueryExt.DTO.SearchStyle.Simple);  
            // These three lines keep browsers and proxies from caching the result page.
            Response.Expires = 0;
            Response.Cache.SetNoStore();
            Response.AppendHeader("Pragma", "no-cache");

            // Dynamically attached handlers are not kept across postbacks, so they are attached on
            // every load, before click events are raised.
            btnFilter.Click += new EventHandler(searchButton_Click);
            selectFields = ColumnSetHelp.
               GetSelectFieldsByColumnSet("PurchaseOrderDetailDTO", "PurchaseOrderTrack", "");
            btnSetFilter.Click += new EventHandler(btnSetFilter_Click);

            // Paging is off, so BindGrid binds every row the service returns.
            GridDoc1.AllowPaging = false;


            string defaultwhereOql = " [PurchaseOrder.Partner].disabled=0 and [Inventory].disabled=0";

            // With no IdmarketingOrgan in the query string, the fixed id is used; single quotes
            // are doubled before the value is placed in the filter.
            string marketingOrganID = Request.QueryString["IdmarketingOrgan"] != null ? Request.QueryString["IdmarketingOrgan"].ToString() : "4AD74463-E871-4DC1-BEB0-6E6EAA0A6386";

            // Parentheses keep "or" terms in the passed filter separate from the appended "and"
            // terms: "a=1 or b=2" becomes "(a=1 or b=2) and [PurchaseOrder.Partner].disabled=0
            // ...".
            defaultWhereOql = (Request.QueryString["WhereOql"] != null ? "(" + Request.QueryString["WhereOql"].ToString() + ")" : "");
            if (defaultWhereOql != string.Empty)
            {
                defaultWhereOql += " and ";
                defaultWhereOql += defaultwhereOql;
            }
            else
            {
                defaultWhereOql = defaultwhereOql;
            }

            // Both helpers return text starting with " and ", so they can be appended straight
            // after the existing condition.
            defaultWhereOql += GetInventoryRowAuth();
            defaultWhereOql += GetPartnerRowAuth();

            defaultWhereOql = defaultWhereOql + " and PurchaseOrder.IdmarketingOrgan='" + marketingOrganID.Replace("'", "''") + "' ";

            // Only the first load adds the order code and the date range; postbacks use the filter
            // already saved in ViewState.
            if (!IsPostBack)
            {
                string PurchaseOrderCode = (Request.QueryString["PurchaseOrderCode"] != null ? Request.QueryString["PurchaseOrderCode"].ToString() : "");
                if (PurchaseOrderCode != string.Empty)
                {
                    // The code is URL-decoded and its quotes are doubled before it goes into the
                    // filter.
                    string str_ActualJion2 = " and PurchaseOrder.Code ='" + Server.UrlDecode(PurchaseOrderCode).Replace("'", "''") + "'";
                    defaultWhereOql = defaultWhereOql + str_ActualJion2;
                }

                // The range covers the whole login day, from 00:00:00 to 23:59:59.
                string beginTime = purchaseOptionService.GetLoginDate().ToString("yyyy-MM-dd 00:00:00");
                string endTime = purchaseOptionService.GetLoginDate().ToString("yyyy-MM-dd 23:59:59");
                string sql = " and (PurchaseOrder.VoucherDate>='" + beginTime + "' and [PurchaseOrder].VoucherDate<='" + endTime + "')";

                defaultWhereOql = defaultWhereOql + sql;
                ViewState["SearchSql"] = defaultWhereOql;
            }
          
            string name = ((UserInfo)(Session["userInfo"])).UserName;

            // Applies the user's saved column layout to the grid.
            ColumnSetHelp.SetGridColumns(GridDoc1, name, "PurchaseOrderTrack", "PurchaseOrderTrack", "", "", "");
           

            //过滤对话框本地化
            SetLocalResourceObject();
            #region 参照设置where sql
            SetRefWhereSql();
            #endregion
        }
        catch (Exception)
        {
        }

    }
    /// <summary>
    /// Limits the supplier and inventory pickers in the search panel, in both their popup
    /// (RefWhere) and drop-down (DropDownWhere) lists. The row-permission text built for the grid
    /// is reused by renaming its alias: "[PurchaseOrder.Partner]" becomes "PartnerDTO" and
    /// "Inventory.ID" becomes "InventoryDTO.ID".
    /// </summary>
    private void SetRefWhereSql()
    {
        RefComboBox SupplierRef = SimpleSearchControl1.FilterControls["PurchaseOrder.Partner.Code"] == null ? null : SimpleSearchControl1.FilterControls["PurchaseOrder.Partner.Code"].SearcherControl1 as RefComboBox;
        RefComboBox InvRef = SimpleSearchControl1.FilterControls["PurchaseOrderDetailDTO.Inventory.Code"] == null ? null : SimpleSearchControl1.FilterControls["PurchaseOrderDetailDTO.Inventory.Code"].SearcherControl1 as RefComboBox;

        if (SupplierRef != null)
        {
            SupplierRef.RefWhere += " and (PartnerAddresDTOs.IsDefaultAddress=1 or PartnerAddresDTOs.IsDefaultAddress is null )  ";
            SupplierRef.RefWhere += GetPartnerRowAuth().Replace("[PurchaseOrder.Partner]", "PartnerDTO");

            SupplierRef.DropDownWhere += " and (PartnerAddresDTOs.IsDefaultAddress=1 or PartnerAddresDTOs.IsDefaultAddress is null )  " + GetPartnerRowAuth().Replace("[PurchaseOrder.Partner]", "PartnerDTO");
        }

        if (InvRef != null)
        {
            // Keeps main-unit price rows, or inventories whose unit type equals the fixed id.
            InvRef.RefWhere += " and ((InvUnitPriceDTOs.Unit.isMainUnit=1) or (InventoryDTO.UnitType='8C4F230C-50EA-44B5-AFE8-882AC6BA545A')) ";
            InvRef.RefWhere += GetInventoryRowAuth().Replace("Inventory.ID", "InventoryDTO.ID");

            InvRef.DropDownWhere += " and ((InvUnitPriceDTOs.Unit.isMainUnit=1) or (InventoryDTO.UnitType='8C4F230C-50EA-44B5-AFE8-882AC6BA545A')) " + GetInventoryRowAuth().Replace("Inventory.ID", "InventoryDTO.ID");
        }
    }
    /// <summary>
    /// 获取存货行权限
    /// </summary>
    /// <returns>存货行权限条件</returns>
    private string GetInventoryRowAuth()
    {
        StringBuilder jsonSb = new StringBuilder();
        // " and 1=1 " makes the result a valid suffix even when no permission applies; an empty or
        // null permission text returns only this clause.
        jsonSb.Append(" and 1=1 ");
        string authSql = "";
        string userId = purchaseOptionService.GetUserID().ToString();
        authSql = purchaseAuthService.GetRowAuth("InventoryDTO");
        if (!string.IsNullOrEmpty(authSql))
        {
            // A non-empty permission query becomes " and Inventory.ID in (query ) ", and
            // SetRefWhereSql renames that alias for the picker.
            jsonSb.Append(" and Inventory");
            jsonSb.Append(".ID in (").Append(authSql).Append(" ) ");
        }
        string resultSql = jsonSb.ToString();
        return resultSql;
    }
    /// <summary>
    /// 获取供应商行权限
    /// </summary>
    /// <returns>供应商行权限条件</returns>
    private string GetPartnerRowAuth()
    {
        StringBuilder jsonSb = new StringBuilder();
        jsonSb.Append(" and 1=1 ");
        string authSql = "";
        string userId = purchaseOptionService.GetUserID().ToString();
        authSql = purchaseAuthService.GetRowAuth("PartnerDTO");
        if (!string.IsNullOrEmpty(authSql))
        {
            // This bracketed alias must match the text SetRefWhereSql replaces with "PartnerDTO".
            jsonSb.Append(" and [PurchaseOrder.Partner]");
            jsonSb.Append(".ID in ( ").Append(authSql).Append(" ) ");
        }
        string resultSql = jsonSb.ToString();
        return resultSql;
    }

    #region 列表过滤
    /// <summary>
    /// Rebinds with the stored filter, or with " 1=1 " when nothing has been stored yet.
    /// </summary>
    private void btnSetFilter_Click(object sender, EventArgs e)
    {
        if (ViewState["SearchSql"] == null)
        {
            whereOql = " 1=1 ";
        }
        else
        {
            whereOql = ViewState["SearchSql"].ToString();
        }

        BindGrid(whereOql);

        //不知道为什么严重F5后添加默认值失效,所以经常设置.
        SetFilterDefaultValue();
    }
    #endregion

    /// <summary>
    /// 过滤控件设置默认值
    /// </summary>
    protected void SetFilterDefaultValue()
    {
        //添加过滤条件--如日期
        SetDateDefaultValue("PurchaseOrder.VoucherDate");
        // The order code is copied into the panel only on the first load; the date boxes are reset
        // on every call.
        string PurchaseOrderCode = (Request.QueryString["PurchaseOrderCode"] != null ? Request.QueryString["PurchaseOrderCode"].ToString() : "");
        if (PurchaseOrderCode != string.Empty && !IsPostBack)
            SetDefaultValue("PurchaseOrder.Code", PurchaseOrderCode);
    }
    /// <summary>
    /// 设置日期默认值
    /// </summary>
    /// <param name="field"></param>
    protected void SetDateDefaultValue(string field)
    {
        // Builds control IDs from the field name: "PurchaseOrder.VoucherDate" gives
        // "B_PurchaseOrder_VoucherDate" and "E_PurchaseOrder_VoucherDate".
        string SbeginDate = "B_" + field.Replace(".", "_");
        string EendDate = "E_" + field.Replace(".", "_");
        DateDropDown beginDate = SimpleSearchControl1.FindControl(SbeginDate) as DateDropDown;
        DateDropDown endDate = SimpleSearchControl1.FindControl(EendDate) as DateDropDown;
        if (beginDate != null)
        {
            // Both ends are set to the login date, matching the one-day range added to the
            // first-load filter.
            beginDate.Value = purchaseOptionService.GetLoginDate();
        }
        if (endDate != null)
        {
            endDate.Value = purchaseOptionService.GetLoginDate();
        }
    }
    /// <summary>
    /// 设定过滤控件默认值
    /// </summary>
    /// <param name="field">字段</param>
    /// <param name="fieldValue">字段值</param>
    protected void SetDefaultValue(string field, string fieldValue)
    {
        // A range filter has a "from" box and a "to" box; setting both to the same value asks for
        // an exact match.
        TextBox txt_field1 = SimpleSearchControl1.FilterControls[field] == null ? null : SimpleSearchControl1.FilterControls[field].SearcherControl1 as TextBox;
        TextBox txt_field2 = SimpleSearchControl1.FilterControls[field] == null ? null : SimpleSearchControl1.FilterControls[field].SearcherControl2 as TextBox;
        // Nothing is set unless both boxes exist and are TextBox controls.
        if (txt_field1 != null && txt_field2 != null)
        {
            txt_field1.Text = fieldValue;
            txt_field2.Text = fieldValue;
        }
    }

    /// <summary>
    /// LoadComplete runs after postback events, so the grid is bound from the stored filter on
    /// every request, including after a search that already bound it.
    /// </summary>
    protected void Page_LoadComplete(object sender, EventArgs e)
    {
        if (ViewState["SearchSql"] == null)
        {
            whereOql = " 1=1 ";
        }
        else
        {
            whereOql = ViewState["SearchSql"].ToString();
        }

        BindGrid(whereOql);

        //添加过滤条件--如日期
        SetFilterDefaultValue();
    }

    protected void searchButton_Click(object sender, EventArgs e)
    {
        // The panel condition comes first and the base filter follows: "Code='A'" becomes
        // "Code='A' and (base filter)".
        whereOql = SimpleSearchControl1.SearchPlanSQLWhere;
        if (defaultWhereOql != string.Empty)
        {

            whereOql = whereOql + " and ";
            whereOql += defaultWhereOql;

        }
        // Storing the combined filter lets later postbacks rebind with the same search.
        ViewState["SearchSql"] = whereOql;
        if (whereOql == string.Empty)
        {
            whereOql = " 1=1 ";
        }
        BindGrid(whereOql);
    }

    protected void BindGrid(string whereOql)
    {
        #region 解析过滤条件
        string nameCheck = "bExecuted"; //已执行未关闭
        bool bExecured = false; // 是否执行完但未关闭
        // When the search plan has no "bExecuted" control, the flag stays false.
        FilterCheckBox executedCheckBox = SimpleSearchControl1.FilterControls[nameCheck] as FilterCheckBox;// 是否执行完但未关闭
        #endregion
        CheckBox ExecutedBox = null;
        if (executedCheckBox != null)
        {
            ExecutedBox =  executedCheckBox.SearcherControl1 as CheckBox;

            bExecured = ExecutedBox.Checked;
        }

        // Sends the column list, the filter, the sort suffix and the executed flag to the service,
        // and binds the DataTable it returns.
        GridDoc1.DataSource = purchaseOrderService.FindDetailTableForPurchaseOrderTrack(selectFields, whereOql, OrderSqlWithCreateTime, bExecured).DataTable;
        GridDoc1.DataBind();

    }


    /// <summary>
    /// 本地化资源对象的语言:界面元素的国际化
    /// </summary>
    protected void SetLocalResourceObject()
    {
        // Button captions come from the global "UA" resources, keyed by the button ID or by a
        // fixed name; the tooltips add the keyboard shortcut hints.
        btnFilter.Text = GetGlobalResourceObject("UA", btnFilter.ID).ToString();
        btnCancel.Text = GetGlobalResourceObject("UA", "btnCancel").ToString();
        btnCancel.ToolTip = btnCancel.Text + "(Alt+C)";
        btnOK.Text = GetGlobalResourceObject("UA", "btnOK").ToString();
        btnSetFilter.Text = GetGlobalResourceObject("UA", btnSetFilter.ID).ToString();

        btnOK.ToolTip = btnOK.Text + "(Alt+O)";
        btnColumnSet.Text = GetGlobalResourceObject("UA", "btnColumnSet").ToString();


        btnCancel.CssClass = "btn_normal";
        btnOK.CssClass = "btn_normal";
        btnColumnSet.CssClass = "btn_normal";
        btnFilter.CssClass = "btn_normal";
        btnSetFilter.CssClass = "btn_normal";
    }
}
