/*
 * Serves an AjaxPro-enabled page for editing field settings of base record definitions
 * (VoucherInfo). For each field on a tab or table, the user can change its title, whether it may
 * be empty, whether it is visible and whether it records its value. Page_Load finds the voucher
 * name from the query string, the hidden txtNewVoucherName or the first combo item, then loads the
 * VoucherInfo. SetControls, GridsDateBind and InitTable then build one editable TongGrid per
 * visible tab or table and emit client helper script. Edited rows come back either per grid
 * through SaveVoucherMetaData, or on the Save postback, where getVoucherInfo copies every grid's
 * DataTable into a fresh VoucherInfo. In both paths, changed titles gather in lstUpdateTitle, are
 * pushed to every voucher through AllUpdateTitleAndVisable after saving, and
 * VoucherHelper.ResetVoucher is then called with the voucher name.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Ufida.T.EAP;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Voucher.WebComponent;
using Ufida.T.EAP.SystemObject;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.LANVAVIA.Base.ExceptionHandler;
using Ufida.T.EAP.WebControls;
using Ufida.T.EAP.WebControls.Grid;

using Ufida.T.EAP.WebController;
using Ufida.T.EAP.Voucher.WebController;
using Ufida.T.SM.Interface;
using Ufida.T.SM.CommonInterface;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Mutex.Interface;
using Ufida.T.EAP.Aop;
using Smart.Web.UI.WebControls;

using Ufida.T.EAP.Privilege.Interface;

/// <summary>
/// Methods marked AjaxMethod are exposed to the browser under this namespace; the proxy script is
/// registered at the start of every Page_Load.
/// </summary>
[AjaxPro.AjaxNamespace("DragDesign_BaseFilesSet")]
public class DragDesign_BaseFilesSet : BasePage
{
    protected HtmlHead Head1;
    protected System.Web.UI.WebControls.Label LabTitle;
    protected RefComboBox rcbBaseFiles;
    protected TabStrip RadTabStrip1;
    protected MultiPage RadMultiPage1;
    protected System.Web.UI.WebControls.PlaceHolder plhMove;
    protected System.Web.UI.WebControls.Button btnUserDefine;
    protected HtmlTableCell tdUserDefine;
    protected System.Web.UI.WebControls.Button btnAdvanceSet;
    protected System.Web.UI.WebControls.Button btnAuxAccountingSet;
    protected HtmlTableCell space;
    protected System.Web.UI.WebControls.Button btnSave;
    protected System.Web.UI.WebControls.Button btnCancel;
    /// <summary>
    /// The three hidden inputs carry state between browser and server: the theme, the currently
    /// loaded voucher name, and a voucher the client asks to switch to.
    /// </summary>
    protected HtmlInputHidden hidenThemeName;
    /// <summary>
    /// Set to voucherInfo.Name at the end of Page_Load and setDataByNodeValue, so the client always
    /// knows which definition the grids show.
    /// </summary>
    protected HtmlInputHidden txtCurVoucherName;
    /// <summary>
    /// When non-empty it wins over the combo value in Page_Load, btnSave_Click and
    /// btnRefresh_Click; the two click handlers clear it after use, so a switch request is acted on
    /// once.
    /// </summary>
    protected HtmlInputHidden txtNewVoucherName;
    protected System.Web.UI.WebControls.Button btnRefresh;
    protected TongGrid TongGrid1;
    protected DropDownComboList DropDownComboList1;
    protected HtmlForm frmMain;

    /// <summary>
    /// Static services are resolved once when the type is initialised and shared by every request
    /// and AjaxPro call on this page.
    /// </summary>
    public static IVoucherService vouService = (IVoucherService)ServiceFactory.getService(typeof(IVoucherService));
    public static IVoucherDesignService vouDesService = (IVoucherDesignService)ServiceFactory.getService(typeof(IVoucherDesignService));
    public static IUserService userService = (IUserService)ServiceFactory.getService(typeof(IUserService));
    /// <summary>
    /// Ordered list of the grids; SetControls adds one tab and one PageView per entry in this same
    /// order, so index i here matches tab i and PageView i, which btnSave_Click relies on when it
    /// indexes by SelectedIndex.
    /// </summary>
    public IList<TongGrid> Grids = new List<TongGrid>();
    /// <summary>
    /// Empty means no voucher has been chosen yet; RadBaseFilesBind then selects the first combo
    /// item instead of a matching one.
    /// </summary>
    protected string strVoucherName = "";
    protected string strDTOName = "";

    /// <summary>
    /// Holds a resource key until ReadResources replaces it with the localized text shown in the
    /// save alert.
    /// </summary>
    private string SaveSuccess = "SaveSuccess";

    /// <summary>
    /// The definition currently being edited; it is reassigned by Page_Load, btnSave_Click,
    /// setDataByNodeValue and every Ajax load or save method, and getLabelControlInfo reads its
    /// Name and DtoName, so it must be loaded before that method runs.
    /// </summary>
    private VoucherInfo voucherInfo;

    /// <summary>
    /// Grid for the tab flagged FootTab; it is held aside so that GridsDateBind can append it after
    /// the normal tabs and the plain tables.
    /// </summary>
    public TongGrid footTongGrid;

    /// <summary>
    /// Only a head marketing organ user sees the InventoryPrice table of the Inventory voucher.
    /// </summary>
    protected bool isHeadUser;

    protected string strLoadJavaScript = "";
    
    //用于更新列名称和标签控件标题
    public IList<UpdateTitleInfo> lstUpdateTitle = new List<UpdateTitleInfo>(); 

    /// <summary>
    /// Must run before any save handler builds the success alert, otherwise the alert shows the raw
    /// key.
    /// </summary>
    private void ReadResources()
    {
        this.SaveSuccess = GetGlobalResourceObject("Voucher", "SaveSuccess").ToString();
    }

    /// <summary>
    /// Order matters: session check, then combo binding, then resolving the voucher name, then
    /// loading it, and only on a first GET building the grids and script; on a postback the click
    /// handlers rebuild through setDataByNodeValue.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        AjaxPro.Utility.RegisterTypeForAjaxNonDefaultScript(typeof(DragDesign_BaseFilesSet));

        UserInfo userInfo;
        // A missing UserInfo is turned into a SessionException so the shared handler deals with
        // it, and the page stops without binding anything.
        try
        {
            userInfo = (UserInfo)Session["UserInfo"];
            if (userInfo == null)
            {
                throw new SessionException();
            }
            isHeadUser = userService.IsHeadMarketingOrgan(userInfo.UserID);
        }
        catch (Exception ex)
        {
            ExceptionHandlerFactory.GetExceptionHandler(ex).Handle(this);
            return;
        }
        

        this.ReadResources();
        // The client may send the literal text "null" or "undefined" when its variable is unset;
        // these are treated like an absent value, so ?VoucherName=undefined leaves strVoucherName
        // empty.
        if (Request.QueryString["VoucherName"] != null && Request.QueryString["VoucherName"].ToLower() != "null" 
            && Request.QueryString["VoucherName"].ToLower() != "undefined" && Request.QueryString["VoucherName"] != "" )
        {
            try
            {
                strVoucherName = Request.QueryString["VoucherName"].Trim();
            }
            catch
            {
                strVoucherName = "";
            }
        }

        // Runs before the fallback below so that rcbBaseFiles.Value already holds either the
        // requested voucher or the first listed one.
        this.RadBaseFilesBind();        

        //JS中，枚举项名称的固定后缀
        this.rcbBaseFiles.EnumName = "rcbBaseFiles";

        // Fallback order when no usable query value exists: a pending txtNewVoucherName first,
        // otherwise the combo's current value.
        if(strVoucherName == "")
        {
            if (string.IsNullOrEmpty(this.txtNewVoucherName.Value))
            {
                strVoucherName = this.rcbBaseFiles.Value;
            }
            else
            {
                strVoucherName = this.txtNewVoucherName.Value;
            }
        }
            
        try
        {
            // A failed load is passed to the shared exception handler and the page stops, so the
            // code below never sees a null voucherInfo from a thrown call.
            this.voucherInfo = VoucherHelper.getVoucherInfo(strVoucherName,null);
        }
        catch (Exception ex)
        {
            ExceptionHandlerFactory.GetExceptionHandler(ex).Handle(this);
            return;
        } 

        // The advanced-settings button exists only for the Inventory voucher.
        if (this.voucherInfo.Name == "Inventory")
        {
            this.btnAdvanceSet.Visible = true;
        }
        else
        {
            this.btnAdvanceSet.Visible = false;
        }
        // For Account the aux-accounting button replaces the user-define button, and the widths
        // shift so the row keeps the same total: 0 + 585 = 120 + 465 = 585.
        if (this.voucherInfo.Name == "Account")
        {
            this.btnAuxAccountingSet.Visible = true;
            this.btnUserDefine.Visible = false;
            this.tdUserDefine.Width = "0";
            this.space.Width = "585";
        }
        else
        {
            this.btnAuxAccountingSet.Visible = false;
            this.btnUserDefine.Visible = true;
            this.tdUserDefine.Width = "120";
            this.space.Width = "465";
        }
        
        // Grids, tabs and the prepare script are built only on the first GET; the script block is
        // keyed "prepare", so it is registered at most once per response.
        if (!Page.IsPostBack)
        {
            this.SetControls(this.voucherInfo);
            
            string str = "<script language='javascript'> ";
            str += this.getScript();
            str += "</script>";
            if (!this.Page.ClientScript.IsClientScriptBlockRegistered("prepare"))
            {
                this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "prepare", str);
            }
            //对第一个tab加载数据的时候触发
            this.Grids[0].AfterLoadGrid = "LoadData";    
        }

        // The theme variable is re-emitted on every request, postbacks included, so client code
        // can always read ThemeName.
        this.RegisterScript();

        this.txtCurVoucherName.Value = this.voucherInfo.Name; 
    }

    /// <summary>
    /// Returns the IDs the client uses for its grids: visible tabs that are not the foot tab, then
    /// visible tables of the four listed kinds, in definition order. This order differs from
    /// GridsDateBind, which places the foot tab and popup or child tables after the plain tables.
    /// </summary>
    [AjaxPro.AjaxMethod]
    public string[] GetGridIds(string voucherName)
    {
        VoucherInfo vinfo = vouService.getVoucherInfo(voucherName);
        List<string> gridIDs = new List<string>();
        foreach (TabInfo tab in vinfo.Tabs)
        {
            if (tab.Visible && !tab.FootTab)
            {
                gridIDs.Add(tab.Name);
            }
        }
        foreach (TableInfo table in vinfo.Tables)
        {
            if (table.Visible)
            {
                if(table.TableType == "Table" ||  table.TableType == "PopupTable" || table.TableType =="ChildTable" || table.TableType == "PopupChildTable")
                    gridIDs.Add(table.Name);
            }
        }
        return gridIDs.ToArray();
    }

    /// <summary>
    /// Builds two client functions, prepareGridData and AllDataCheck, which call prepareData and
    /// DataCheck(true) on every grid's "&lt;ID&gt;_div" element. For a grid with ID Tab1 this emits
    /// var Tab1 =document.getElementById('Tab1_div');Tab1.prepareData(); so it must be called after
    /// Grids is filled.
    /// </summary>
    private string getScript()
    {
        string script = "";
        script += " function prepareGridData(){ ";
        foreach (TongGrid gridCtrl in Grids)
        {
            // Appending string.Empty turns a null ID into "", so grids without an ID are skipped
            // in both functions.
            if (gridCtrl.ID + string.Empty != string.Empty)
            {
                script += "var " + gridCtrl.ID + " =document.getElementById('" + gridCtrl.ID + "_div');";
                script += gridCtrl.ID + ".prepareData(); ";
            }
        }
        script += "}";

        script += " function AllDataCheck(){ ";
        foreach (TongGrid gridCtrl in Grids)
        {
            if (gridCtrl.ID + string.Empty != string.Empty)
            {
                script += "var " + gridCtrl.ID + " =document.getElementById('" + gridCtrl.ID + "_div');";
                script += gridCtrl.ID + ".DataCheck(true); ";
            }
        }
        script += "}";
        return script;
    }


    /// <summary>
    /// Defines the grid columns shown for each field; their names must match newDataTable and the
    /// rows posted back, because getLabelControlInfo and getVoucherInfo read values by these names.
    /// </summary>
    private void InitTable(TongGrid grid, bool isRecordValueChk)
    {
        TextBoxColumn id = new TextBoxColumn("ID", "id");
        id.Visible = false;
        id.DataType = typeof(Guid).FullName;

        TextBoxColumn parent = new TextBoxColumn("Parent", "Parent");
        parent.Visible = false;

        // CtlIndex is hidden but kept in the row so the field order travels back into CtlIndex or
        // ColIndex on save.
        TextBoxColumn ctlIndex = new TextBoxColumn("CtlIndex",
            ResourceHelper.GetResourceValue("Voucher", "Voucher8001"));
        ctlIndex.Visible = false;
        ctlIndex.Width = 60;

        TextBoxColumn name = new TextBoxColumn("Name",
            ResourceHelper.GetResourceValue("Voucher", "Voucher8002"));
        name.ReadOnly = true;
        name.Visible = false;

        // OriginalTitle is read-only for reference, while Title beside it is the editable,
        // non-empty caption of at most 50 characters.
        TextBoxColumn originalTitle = new TextBoxColumn("OriginalTitle",
            ResourceHelper.GetResourceValue("Voucher", "Voucher8002"));
        originalTitle.DataType = typeof(string).ToString();
        originalTitle.MaxLength = 50;
        originalTitle.ReadOnly = true;
        originalTitle.Width = 140;

        TextBoxColumn title = new TextBoxColumn("Title",
            ResourceHelper.GetResourceValue("Voucher", "Voucher8022"));
        title.DataType = typeof(string).ToString();
        title.MaxLength = 50;
        title.AllowNull = false;
        title.ReadOnly = false;
        title.Width = 140;

        // The visible check columns pair with hidden "o" columns (oAllowNull, oVisible,
        // AllowRecordValue) that carry whether each setting may be changed for that field.
        CheckBoxColumn allowNull = new CheckBoxColumn();
        allowNull.Title = ResourceHelper.GetResourceValue("Voucher", "Voucher8003");
        allowNull.Name = "AllowNull";
        allowNull.Width = 238;

        CheckBoxColumn oAllowNull = new CheckBoxColumn();
        oAllowNull.Title = ResourceHelper.GetResourceValue("Voucher", "Voucher8004");
        oAllowNull.Name = "oAllowNull";
        oAllowNull.Width = 60;
        oAllowNull.Visible = false;

        CheckBoxColumn recordValue = new CheckBoxColumn();
        recordValue.Title = ResourceHelper.GetResourceValue("Voucher", "Voucher8187");
        recordValue.Name = "RecordValue";
        recordValue.Width = 160;

        CheckBoxColumn allowRecordValue = new CheckBoxColumn();
        allowRecordValue.Title = ResourceHelper.GetResourceValue("Voucher", "Voucher8187");
        allowRecordValue.Name = "AllowRecordValue";
        allowRecordValue.Width = 160;
        allowRecordValue.Visible = false;

        CheckBoxColumn visible = new CheckBoxColumn();
        visible.Title = ResourceHelper.GetResourceValue("Voucher", "Voucher8005");
        visible.Name = "Visible";
        visible.Width = 238;

        CheckBoxColumn oVisible = new CheckBoxColumn();
        oVisible.Title = ResourceHelper.GetResourceValue("Voucher", "Voucher8006");
        oVisible.Name = "oVisible";
        oVisible.Width = 60;
        oVisible.Visible = false;

        grid.Columns.Add(id);
        grid.Columns.Add(parent);
        grid.Columns.Add(ctlIndex);
        grid.Columns.Add(name);
        grid.Columns.Add(originalTitle);
        grid.Columns.Add(title);
        grid.Columns.Add(allowNull);
        grid.Columns.Add(oAllowNull);
        // With the record-value column, three visible checkbox columns of 159 take 477 pixels;
        // without it, two of 238 take 476, so the grid layout stays about the same. AccountDTO
        // tabs and all table grids use the narrow three-column case.
        if (isRecordValueChk)
        {
            allowNull.Width = (159);
            recordValue.Width = (159);
            visible.Width = (159);
        }
        else
        {
            recordValue.Visible = false;
            allowRecordValue.Visible = false;
        }
        grid.Columns.Add(recordValue);
        grid.Columns.Add(allowRecordValue);
        grid.Columns.Add(visible);
        grid.Columns.Add(oVisible);

        // Top, Left and TabIndex are hidden layout values carried through the grid so
        // getLabelControlInfo can write them back unchanged.
        TextBoxColumn top = new TextBoxColumn("Top", "Top");
        top.Visible = false;
        top.ReadOnly = true;

        TextBoxColumn left = new TextBoxColumn("Left", "Left");
        left.Visible = false;
        left.ReadOnly = true;

        TextBoxColumn tabIndex = new TextBoxColumn("TabIndex", "TabIndex");
        tabIndex.Visible = false;
        tabIndex.ReadOnly = true;

        TextBoxColumn editState = new TextBoxColumn("EditState", "EditState");
        editState.Visible = false;
        editState.ReadOnly = true;
        editState.DataType = "string";

        grid.Columns.Add(top);
        grid.Columns.Add(left);
        grid.Columns.Add(tabIndex);
        grid.Columns.Add(editState);

        // Cells are editable, but rows can't be added or removed: each row stands for an existing
        // field of the definition.
        grid.ReadOnly = false;
        grid.AllowAdd = false;
        grid.AllowDelete = false;
        grid.Height = 310;
        grid.Width = 800;
        grid.ColumnSizeable = true;

        grid.SkinID = "Ufida";

        // These names refer to client functions that react to cell edits and row clicks.
        grid.OnValueChange = "myOnValueChange";
        grid.OnRowClicked = "myOnRowClicked";
    }

    /// <summary>
    /// Column order here is a contract: GetVoucherTabMetaData and GetVoucherTableMetaData fill rows
    /// with positional object arrays in exactly this order (ID, Parent, CtlIndex, Name,
    /// OriginalTitle, Title, Visible, oVisible, AllowNull, oAllowNull, EditReadOnly, oEditReadOnly,
    /// RecordValue, AllowRecordValue, Width, Enable, AllowUserDef, Top, Left, TabIndex, Status), so
    /// reordering these Add calls shifts every value.
    /// </summary>
    public DataTable newDataTable()
    {
        DataTable dt = new DataTable();
        DataColumn dc1 = new DataColumn("ID", typeof(Guid));
        DataColumn dc2 = new DataColumn("Parent", typeof(string));
        DataColumn dc3 = new DataColumn("CtlIndex", typeof(int));
        DataColumn dc4 = new DataColumn("Name", typeof(string));
        DataColumn dc5 = new DataColumn("OriginalTitle", typeof(string));
        DataColumn dc6 = new DataColumn("Title", typeof(string));
        DataColumn dc7 = new DataColumn("Visible", typeof(bool));
        DataColumn dc8 = new DataColumn("oVisible", typeof(bool));
        DataColumn dc9 = new DataColumn("AllowNull", typeof(bool));
        DataColumn dc10 = new DataColumn("oAllowNull", typeof(bool));
        DataColumn dc15 = new DataColumn("EditReadOnly", typeof(bool));
        DataColumn dc16 = new DataColumn("oEditReadOnly", typeof(bool));
        DataColumn dc11 = new DataColumn("RecordValue", typeof(bool));
        DataColumn dc14 = new DataColumn("AllowRecordValue", typeof(bool));
        DataColumn dc12 = new DataColumn("Width", typeof(int));
        DataColumn dc13 = new DataColumn("Enable", typeof(bool));
        DataColumn dc17 = new DataColumn("AllowUserDef", typeof(bool));
        DataColumn dc18 = new DataColumn("Top", typeof(int));
        DataColumn dc19 = new DataColumn("Left", typeof(int));
        DataColumn dc20 = new DataColumn("TabIndex", typeof(int));
        DataColumn dc21 = new DataColumn("Status", typeof(int));

        dt.Columns.Add(dc1);
        dt.Columns.Add(dc2);
        dt.Columns.Add(dc3);
        dt.Columns.Add(dc4);
        dt.Columns.Add(dc5);
        dt.Columns.Add(dc6);
        dt.Columns.Add(dc7);
        dt.Columns.Add(dc8);
        dt.Columns.Add(dc9);
        dt.Columns.Add(dc10);
        dt.Columns.Add(dc15);
        dt.Columns.Add(dc16);
        dt.Columns.Add(dc11);
        dt.Columns.Add(dc14);
        dt.Columns.Add(dc12);
        dt.Columns.Add(dc13);
        dt.Columns.Add(dc17);
        dt.Columns.Add(dc18);
        dt.Columns.Add(dc19);
        dt.Columns.Add(dc20);
        dt.Columns.Add(dc21);
        return dt;
    }

    /// <summary>
    /// Rebuilds Grids from the definition: eligible visible tabs first, then tables sorted into
    /// buckets. The final order is normal tabs, plain tables, foot tab, popup tables, then child
    /// tables.
    /// </summary>
    private void GridsDateBind(VoucherInfo vinfo)
    {
        IList<TongGrid> popupTableGrids = new List<TongGrid>();
        IList<TongGrid> popupChildTableGrids = new List<TongGrid>();
        
        // Cleared first so a rebind for another voucher doesn't keep the previous voucher's grids.
        Grids.Clear();

        //设置列表信息
        bool autoClose = true;//是否有变长Tab页控制
        foreach (TabInfo tInfo in vinfo.Tabs)
        {
                if (tInfo.Visible)
                {
                    if (tInfo.AutoReDeploy == false)
                    {
                        autoClose = false;
                    }
                    // Tabs whose title equals one resource string or contains another are left out
                    // of the editable grids entirely.
                    if (tInfo.Visible && !(tInfo.Title == ResourceHelper.GetResourceValue(
                        "Voucher", "Voucher8007") || tInfo.Title.Contains(ResourceHelper.GetResourceValue(
                        "Voucher", "Voucher8008"))))
                    {
                        TongGrid grid = new TongGrid();
                        //判断是子表还是主表
                        if (string.Compare(vinfo.DtoName, "AccountDTO", true) == 0)
                        {
                            this.InitTable(grid, false);
                        }
                        else
                        {
                            this.InitTable(grid, true);
                        }
                        grid.ID = tInfo.Name;
                        grid.ParentFieldName = tInfo.Title;
                        grid.Attributes.Add("Type", "TabInfo");

                        // Takes the DTO name from the page's voucherInfo rather than vinfo; in
                        // Page_Load and setDataByNodeValue both refer to the same loaded object.
                        grid.Attributes.Add("DtoName", voucherInfo.DtoName);

                        if (tInfo.FootTab)
                        {
                            this.footTongGrid = grid;
                        }
                        else
                        {
                            Grids.Add(grid);
                        }
                    }
                }
        }

        plhMove.Visible = autoClose == true ? true : false;

        foreach (TableInfo tInfo in vinfo.Tables)
        {
            if (tInfo.Visible)
            {
                // Skips only the InventoryPrice table of the Inventory voucher, and only for users
                // who are not head users.
                if(isHeadUser || !(vinfo.Name=="Inventory"&&tInfo.Name=="InventoryPrice"))
                {
                    TongGrid grid = new TongGrid();
                    grid.ID = tInfo.Name;
                    grid.ParentFieldName = tInfo.Title;
                    grid.Attributes.Add("Type", "TableInfo");
                    grid.Attributes.Add("DtoName", tInfo.DtoName);
                    grid.Attributes.Add("TableID", tInfo.ID.ToString());

                    this.InitTable(grid, false);
                    // Tables of any other TableType are built but added to no list, so they get no
                    // tab.
                    if (tInfo.TableType == "Table")
                    {
                        Grids.Add(grid);
                    }
                    else if (tInfo.TableType == "PopupTable")
                    {
                        popupTableGrids.Add(grid);
                    }
                    else if (tInfo.TableType == "ChildTable" || tInfo.TableType == "PopupChildTable")
                    {
                        popupChildTableGrids.Add(grid);
                    }
                }
            }
        }

        // For tabs A, B, a foot tab F and tables T1 (Table), P1 (PopupTable) and C1 (ChildTable),
        // Grids ends as A, B, T1, F, P1, C1.
        if (footTongGrid != null)
        {
            Grids.Add(footTongGrid);
        }
        foreach (TongGrid g in popupTableGrids)
        {
            Grids.Add(g);
        }
        foreach (TongGrid g in popupChildTableGrids)
        {
            Grids.Add(g);
        }
    }

    /// <summary>
    /// A null definition leaves the current tabs untouched. Otherwise the tab strip and pages are
    /// cleared and rebuilt so that PageView i holds Grids[i] as its first control, the layout
    /// getVoucherInfo relies on.
    /// </summary>
    private void SetControls(VoucherInfo vinfo)
    {

        if (vinfo == null)
        {
            return;
        }

        //清空Tab项
        this.RadTabStrip1.Tabs.Clear();
        this.RadMultiPage1.PageViews.Clear();
        //分别把TabInfo，包括主表和子表，放到Grid列表中，并设置Grid属性
        this.GridsDateBind(vinfo);

        foreach (TongGrid gv in Grids)
        {
            // The tab caption is the grid's ParentFieldName, which holds the tab or table title,
            // and its value is the grid ID.
            Tab tab = new Tab(gv.ParentFieldName, gv.ID);
            this.RadTabStrip1.Tabs.Add(tab);

            PageView pv = new PageView();
            this.RadMultiPage1.PageViews.Add(pv);
            pv.Controls.Add(gv);
        }


    }

    private void SetGridDataSource(string GridID ,DataTable dt)
    {
        //遍历查找对应的GRid,将数据加入其DataSource

        foreach (PageView pv in this.RadMultiPage1.PageViews)
        {

            Control cct = pv.Controls[0];

            if (cct is TongGrid)
            {
                TongGrid gv = (TongGrid)cct;
                if (GridID == gv.ID)
                {
                    //数据已绑定，直接返回
                    if (gv.DataSource != null)
                    {
                        return;
                    }

                    if (gv.RowCount > 0)
                    {
                        return;
                    }

                    gv.DataSource = dt;

                    for (int i = 0; i < dt.Rows.Count; i++)
                    {
                        dt.Rows[i]["CtlIndex"] = (i + 1).ToString();

                        gv.setEnableCell(i, "AllowNull", Convert.ToBoolean(dt.Rows[i]["oAllowNull"]));

                        gv.setEnableCell(i, "Visible", Convert.ToBoolean(dt.Rows[i]["oVisible"]));

                        //2007-03-29 FreeItem页签的标题与允许空值列不允许可编辑
                        if (dt.Rows[i]["Name"].ToString().ToLower().IndexOf("freeitem") != -1)
                        {
                            gv.setEnableCell(i, "Title", false);
                            gv.setEnableCell(i, "AllowNull", false);
                        }
                    }
                    break;
                }
            }
        }
    }

    /// <summary>
    /// 获取基础档案
    /// </summary>
    private void RadBaseFilesBind()
    {
        IList<VoucherInfo> voucherList = new List<VoucherInfo>();
        try
        {
            voucherList = vouService.getAllVoucher(6,"");
        }
        catch (Exception e)
        {
            ExceptionHandlerFactory.GetExceptionHandler(e).Handle(this);
            return;
        }

        this.rcbBaseFiles.EnumItems = new List<Ufida.T.EAP.Domains.EnumItem>();

        if (voucherList != null && voucherList.Count > 0)
        {
            for (int i = 0; i < voucherList.Count; i++)
            {
                EnumItem item = new EnumItem();
                item.Name = voucherList[i].Title.Trim();
                item.Id = voucherList[i].Name.Trim();
                this.rcbBaseFiles.EnumItems.Add(item);
                //2007-08-13 不能用voucherList[0]方式，因为不一定是有序的
                if (string.IsNullOrEmpty(strVoucherName))
                {
                    // The count equals 1 only while the first item is being added, so the first
                    // item in list order is selected, whatever its position in the definition
                    // ordering.
                    if (this.rcbBaseFiles.EnumItems.Count == 1)
                    {
                        this.rcbBaseFiles.Value = item.Id;
                        this.rcbBaseFiles.Text = item.Name;
                    }
                }
                else if (strVoucherName == item.Id)
                {
                    this.rcbBaseFiles.Value = item.Id;
                    this.rcbBaseFiles.Text = item.Name;
                }

            }
        }
    }

    /// <summary>
    /// Returns the first index at or above newIndex that is not in the hidden set. With a hidden
    /// set of {3, 4}, asking for 3 tries 3, then 4, and returns 5. Recursion always ends because
    /// the set is finite.
    /// </summary>
    private int getCurControlIndex(IList<int> hidCtlIndexs, int newIndex)
    {
        //当前ctlIndex值不能与隐藏CtlIndex值相同
        if (hidCtlIndexs.Contains(newIndex))
        {
            return getCurControlIndex(hidCtlIndexs, newIndex + 1);
        }
        else
        {
            return newIndex;
        }
    }

    /// <summary>
    /// 获取标签控件信息
    /// </summary>
    /// <param name="vinfo"></param>
    /// <param name="dr"></param>
    /// <returns></returns>
    public LabelControlInfo getLabelControlInfo(VoucherInfo vinfo, DataRow dr)
    {
        LabelControlInfo lableInfo = null;
        IList<int> hidCtlIndexs = new List<int>();//列上隐藏控件的CtlIndex集合

        //将隐藏CtlIndex加入列隐藏控件信息集合
        foreach (LabelControlInfo li in vinfo.LabelControls)
        {
            if (!li.ShowSysField)
            {
                hidCtlIndexs.Add(li.CtlIndex);
            }
            if (!li.AllowUserDef)
            {
                hidCtlIndexs.Add(li.CtlIndex);
            }
        }

        //找到相应的列
        foreach (LabelControlInfo li in vinfo.LabelControls)
        {
            try
            {
                // Any exception while comparing one control skips that control instead of aborting
                // the search.
                if (dr["ID"].ToString().Equals(li.ID.ToString(), StringComparison.CurrentCultureIgnoreCase))
                {
                    lableInfo = li;
                    break;
                }
            }
            catch { } 
        }

        if (lableInfo == null)
        {
            return null;
        }
        lableInfo.TabPageName = dr["Parent"].ToString();
        int controlIndex = Convert.ToInt32(dr["CtlIndex"]);

        lableInfo.CtlIndex = controlIndex;
        hidCtlIndexs.Add(lableInfo.CtlIndex);
        lableInfo.Name = dr["Name"].ToString();
        lableInfo.Visible = Convert.ToBoolean(dr["Visible"]);
        
        // The old title must be compared before it is overwritten below; a change queues an
        // UpdateTitleInfo that uses this.voucherInfo for the voucher and DTO names.
        if (lableInfo.Title != dr["Title"].ToString())
        {
            UpdateTitleInfo uInfo = new UpdateTitleInfo();
            // An empty ID maps to Guid.Empty; otherwise the ID text must parse as a Guid, or the
            // constructor throws.
            if (lableInfo.ID == null || lableInfo.ID.ToString() == string.Empty)
            {
                uInfo.ID = System.Guid.Empty;
            }
            else
            {
                uInfo.ID = new Guid(lableInfo.ID.ToString());
            }
            uInfo.VoucherName = this.voucherInfo.Name;
            uInfo.DtoName = this.voucherInfo.DtoName;
            uInfo.Title = dr["Title"].ToString();
            uInfo.DTOProp = lableInfo.DtoProp;
            lstUpdateTitle.Add(uInfo);
        }
        lableInfo.Title = dr["Title"].ToString();
        // The grid's AllowNull column holds the inverse of AllowNone, matching how
        // GetVoucherTabMetaData filled it with !l.AllowNone.
        lableInfo.AllowNone = !Convert.ToBoolean(dr["AllowNull"]);
        lableInfo.RecordValue = Convert.ToBoolean(dr["RecordValue"]);
        lableInfo.Top = Convert.ToInt32(dr["Top"]);
        lableInfo.Left = Convert.ToInt32(dr["Left"]);
        lableInfo.TabIndex = Convert.ToInt32(dr["TabIndex"]);
        return lableInfo;
    }

    /// <summary>
    /// 得到VoucherInfo,并改变数据列值属性
    /// </summary>
    /// <param name="vinfo"></param>
    /// <returns></returns>
    public VoucherInfo getVoucherInfo(VoucherInfo vinfo)
    {
        foreach (PageView pv in this.RadMultiPage1.PageViews)
        {
            Control cct = pv.Controls[0];
            if (cct is TongGrid)
            {
                TongGrid gv = (TongGrid)cct;
                // The DataSource of each grid is read as a DataTable; the loop expects every
                // PageView's first control to be a grid with a bound table.
                DataTable dt = (DataTable)gv.DataSource;

                if (gv.Attributes["Type"] == "TabInfo")//TabInfo
                {

                    foreach (DataRow dr in dt.Rows)
                    {
                        if (dr["ID"] != DBNull.Value)
                        {
                            this.getLabelControlInfo(vinfo, dr);
                        }
                    }

                }
                else//TableInfo
                {
                    //找到TableInfo
                    TableInfo tableInfo = null;
                    foreach (TableInfo ti in vinfo.Tables)
                    {
                        if (ti.Name == gv.ID)
                        {
                            tableInfo = ti;

                            break;
                        }
                    }

                    //遍历数据行，设置相应的列信息
                    if (tableInfo != null)
                    {
                        foreach (DataRow dr in dt.Rows)
                        {
                            if (dr["ID"] != DBNull.Value)
                            {

                                //获取子表的列信息
                                TableColumnInfo cli = null;
                                //列这间隐藏列的CtlIndex集合
                                IList<int> hidCtlIndexs = new List<int>();
                                // Indexes of columns that are hidden from users or not
                                // user-definable are reserved, so an edited column can't take one
                                // of them.
                                foreach (TableColumnInfo tc in tableInfo.Columns)
                                {
                                    if (!tc.ShowSysField)
                                    {
                                        hidCtlIndexs.Add(tc.ColIndex);
                                    }
                                    if (!tc.AllowUserDef)
                                    {
                                        hidCtlIndexs.Add(tc.ColIndex);
                                    }
                                }
                                foreach (TableColumnInfo tc in tableInfo.Columns)
                                {
                                    if (dr["ID"].ToString().Equals(tc.ID.ToString(), StringComparison.CurrentCultureIgnoreCase))
                                    {
                                        cli = tc;
                                        break;
                                    }
                                }

                                if (cli != null)
                                {
                                    int controlIndex = Convert.ToInt32(dr["CtlIndex"]);

                                    // The requested position is moved past reserved indexes; a row
                                    // asking for 2 when 2 is reserved gets 3.
                                    cli.ColIndex = getCurControlIndex(hidCtlIndexs, controlIndex);
                                    hidCtlIndexs.Add(cli.ColIndex);
                                    cli.Name = dr["Name"].ToString();
                                    cli.Visible = Convert.ToBoolean(dr["Visible"]);
                                    if (cli.Title != dr["Title"].ToString())
                                    {
                                        UpdateTitleInfo uInfo = new UpdateTitleInfo();
                                        // The ID text must parse as a Guid; an empty or malformed
                                        // ID throws a FormatException here.
                                        uInfo.ID = new Guid("" + cli.ID);
                                        uInfo.VoucherName = this.voucherInfo.Name;
                                        uInfo.DtoName = this.voucherInfo.DtoName;
                                        uInfo.Title = dr["Title"].ToString();
                                        uInfo.DTOProp = cli.DtoProp;//设置DTO相应属性
                                        lstUpdateTitle.Add(uInfo);
                                    }
                                    cli.Title = dr["Title"].ToString();
                                    // An unset AllowNull cell makes the column required (AllowNull
                                    // false); otherwise the checkbox value is inverted, as in
                                    // getLabelControlInfo.
                                    if (dr["AllowNull"] == DBNull.Value)
                                    {
                                        cli.AllowNull = false;
                                    }
                                    else
                                    {
                                        cli.AllowNull = !Convert.ToBoolean(dr["AllowNull"]);
                                    }
                                }
                            }
                        }
                    }

                }
            }
        }
        return vinfo;
    }

    /// <summary>
    /// Save order: reload the selected definition from the service, apply the grid edits, run
    /// AutoLayer, save, propagate changed titles, reset the voucher, write the operation log,
    /// rebind the page, show the success alert and re-arm lazy loading on the selected tab. An
    /// empty combo value saves nothing.
    /// </summary>
    protected void btnSave_Click(object sender, EventArgs e)
    {
        if (string.IsNullOrEmpty(this.rcbBaseFiles.Value))
        {
            return;
        }

        try
        {
            voucherInfo = vouService.getVoucherInfo(this.rcbBaseFiles.Value.Trim());
        }
        catch (Exception exp)
        {
            ExceptionHandlerFactory.GetExceptionHandler(exp).Handle(this);
            return;
        }
        
        // Edits are applied to a freshly loaded definition, so fields absent from the grids keep
        // their stored values.
        voucherInfo = getVoucherInfo(voucherInfo);
        //2007-05-14 当页签为空时，自动设置控件布局id和布局父页签
        VoucherDesignHelper.AutoLayer(voucherInfo);
        vouService.SaveVoucherInfo(voucherInfo);

        // Title propagation runs after SaveVoucherInfo so the saved definition already carries the
        // new titles.
        if (lstUpdateTitle != null && lstUpdateTitle.Count > 0)
        {
            foreach (UpdateTitleInfo uInfo in lstUpdateTitle)
            {                  
                //更新所有VoucherInfo中的同一个title的标签控件，并且控制可见                        
                vouDesService.AllUpdateTitleAndVisable(uInfo.DTOProp, uInfo.DtoName, uInfo.VoucherName, uInfo.Title);
            }
        }

        // Called after every save so the next getVoucherInfo for this name goes back through
        // VoucherHelper rather than reusing the prior result.
        VoucherHelper.ResetVoucher(voucherInfo.Name);

        IOperationLogService lvService = (IOperationLogService)ServiceFactory.getService(typeof(IOperationLogService));
        string logText = ResourceHelper.GetResourceValue("Voucher", "Voucher8009") + voucherInfo.Title;
        lvService.AddLog(Ufida.T.EAP.CommonDTO.BringType.Normal, "SYS", "SYS0803",logText , Ufida.T.EAP.CommonDTO.Status.Success, "", "");

        this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), null, getScript(), true);
        
        // A pending switch request is served after saving and then cleared; otherwise the saved
        // definition is reloaded.
        if (this.txtNewVoucherName.Value != "")
        {
            this.setDataByNodeValue(this.txtNewVoucherName.Value.Trim());
            this.txtNewVoucherName.Value = "";
        }
        else
        {
            this.setDataByNodeValue(voucherInfo.Name);
        }

        // Clears the client's unsaved-changes flag and shows the localized success text through
        // TalertOnServer.
        this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "saveSuccess", "bChanged=false;TalertOnServer('" +
            SaveSuccess + "',5);", true);

        //重新设置当前tab加载数据的时机
        if (this.RadMultiPage1.SelectedIndex >= 0 && this.RadMultiPage1.SelectedIndex < this.Grids.Count)
        {
            this.Grids[this.RadMultiPage1.SelectedIndex].AfterLoadGrid = "LoadData";
        }
    }

    /// <summary>
    /// Reloads either the pending switch target or the combo's definition, then returns to the
    /// first tab and re-arms lazy loading on the first grid.
    /// </summary>
    protected void btnRefresh_Click(object sender, EventArgs e)
    {
        if (this.txtNewVoucherName.Value != "")
        {
            this.setDataByNodeValue(this.txtNewVoucherName.Value.Trim());
            this.txtNewVoucherName.Value = "";
        }
        else
        {
            this.setDataByNodeValue(this.rcbBaseFiles.Value.Trim());
        }
        //重新设置第一个tab加载数据的时机
        this.Grids[0].AfterLoadGrid = "LoadData";

        this.RadTabStrip1.SelectedIndex = 0;
        this.RadMultiPage1.SelectedIndex = 0;
    }

    /// <summary>
    /// Loads the named definition through VoucherHelper, rebuilds tabs and grids, updates the two
    /// voucher-specific buttons and re-emits the grid helper script. On a load failure the handler
    /// runs and the previous grids stay.
    /// </summary>
    public void setDataByNodeValue(string nodevalue)
    {
        try
        {
            voucherInfo = VoucherHelper.getVoucherInfo(nodevalue,null);
        }
        catch (Exception e)
        {
            ExceptionHandlerFactory.GetExceptionHandler(e).Handle(this);
            return;
        }
        this.SetControls(voucherInfo);

        // The Inventory test uses the requested name, while the Account test below uses the loaded
        // definition's Name.
        if (nodevalue == "Inventory")
        {
            this.btnAdvanceSet.Visible = true;
        }
        else
        {
            this.btnAdvanceSet.Visible = false;
        }
        if (this.voucherInfo.Name == "Account")
        {
            this.btnAuxAccountingSet.Visible = true;
        }
        else
        {
            this.btnAuxAccountingSet.Visible = false;
        }

        // The key "refreshGridScript" keeps this block from being registered twice in one
        // response.
        this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "refreshGridScript", getScript(), true);

        this.txtCurVoucherName.Value = this.voucherInfo.Name;
    }

    /// <summary>
    /// Exposes the page theme to client script as the global ThemeName.
    /// </summary>
    private void RegisterScript()
    {
        string script = "<script language='javascript'> ";
        script += "var ThemeName='" + this.ThemeName + "';";
        script += "</script>";
        this.Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "ThemeName", script);
    }

    #region 为了支持锁，返回当前界面是否被锁。

    /// <summary>
    /// Tests whether this function is locked by someone else: it registers the lock and releases it
    /// at once on both paths, so the call never keeps the lock. It returns the lock message when
    /// registration fails and an empty string when it succeeds.
    /// </summary>
    [AjaxPro.AjaxMethod]
    public string GetMutexError()
    {
        IMutex mService = ServiceFactory.getService(typeof(IMutex)) as IMutex;

        try
        {
            mService.RegisterFunction("CommonPage/CardDesigner/BaseFilesSet.aspx", "SYS0803");
        }
        catch (MutexException ex)
        {
            mService.LogoutFunction("CommonPage/CardDesigner/BaseFilesSet.aspx", "SYS0803");
            return ex.MutexMessage;
        }

        mService.LogoutFunction("CommonPage/CardDesigner/BaseFilesSet.aspx", "SYS0803");
        return "";
    }
    #endregion

    /// <summary>
    /// Lazy-load entry for one grid: tabType "TabInfo" or "TableInfo" picks the loader, and any
    /// other value returns null.
    /// </summary>
    [AjaxPro.AjaxMethod()]
    public DataTable GetVoucherMetaData(string voucherName, string tabName, string tabType)
    {
        this.strVoucherName = voucherName;
        if (tabType == "TabInfo")
        {
            return this.GetVoucherTabMetaData(voucherName, tabName);
        }
        else if (tabType == "TableInfo")
        {
            return this.GetVoucherTableMetaData(voucherName, tabName);
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Builds rows for the label controls on the named tab that are shown and user-definable. Each
    /// permission flag read through getAllowDefineProp falls back to false if the read throws.
    /// Values go in newDataTable's column order, and Status is always 0.
    /// </summary>
    private DataTable GetVoucherTabMetaData(string voucherName, string tabName)
    {
        this.voucherInfo = VoucherHelper.getVoucherInfo(voucherName, null);
        DataTable dt = this.newDataTable();

        if (dt.Columns["RecordValue"] == null)
        {
            DataColumn c = new DataColumn("RecordValue", typeof(bool));
            dt.Columns.Add(c);
        }
        if (dt.Columns["AllowRecordValue"] == null)
        {
            DataColumn c = new DataColumn("AllowRecordValue", typeof(bool));
            dt.Columns.Add(c);
        }

        dt.Clear();
        foreach (TabInfo tab in this.voucherInfo.Tabs)
        {
            if (tab.Name != tabName)
            {
                continue;
            }

            foreach (LabelControlInfo l in this.voucherInfo.LabelControls)
            {
                if (l.TabPageName == tab.Name
                    && l.ShowSysField && l.AllowUserDef)
                {
                    bool visible = false;
                    try
                    {
                        visible = l.getAllowDefineProp("Visible");
                    }
                    catch
                    {
                        visible = false;
                    }
                    bool allowNull = false;
                    try
                    {
                        allowNull = l.getAllowDefineProp("AllowNone");
                    }
                    catch
                    {
                        allowNull = false;
                    }
                    bool editReadOnly = false;
                    try
                    {
                        editReadOnly = l.getAllowDefineProp("EditReadOnly");
                    }
                    catch
                    {
                        editReadOnly = false;
                    }
                    bool AllowRecordValue = false;
                    try
                    {
                        // AllowRecordValue is read only when SysPropValue mentions it, so
                        // definitions without that entry report false instead of relying on the
                        // exception path.
                        if (l.SysPropValue.Contains("AllowRecordValue"))
                        {
                            AllowRecordValue = l.getAllowDefineProp("AllowRecordValue");
                        }
                        else
                        {
                            AllowRecordValue = false;
                        }
                    }
                    catch
                    {
                        AllowRecordValue = false;
                    }

                    // AllowNull and EditReadOnly are stored inverted (!AllowNone, !EditReadOnly),
                    // and SaveVoucherTabMetaData inverts AllowNull back through
                    // getLabelControlInfo.
                    dt.Rows.Add(new object[]{
						l.ID,
						l.TabPageName,
						l.CtlIndex,
						l.Name,
						l.OriginalTitle,
						l.Title,
						l.Visible,
						visible,
						!l.AllowNone,
						allowNull ,
						!l.EditReadOnly,
						editReadOnly ,

						l.RecordValue,
                        AllowRecordValue,
						l.Width,
						l.Enable,
						l.AllowUserDef,
						l.Top,
						l.Left,
						l.TabIndex,
						0});
                }
            }
        }
        return dt;
    }

    /// <summary>
    /// Builds rows for the named table's columns that are shown and user-definable, using the same
    /// positional layout as the tab loader. Parent holds the column Name, and Top, Left, TabIndex
    /// and Status are all 0.
    /// </summary>
    private DataTable GetVoucherTableMetaData(string voucherName, string tableName)
    {
        this.voucherInfo = VoucherHelper.getVoucherInfo(voucherName, null);
        DataTable dt = this.newDataTable();

        foreach (TableInfo table in this.voucherInfo.Tables)
        {
            if (table.Name != tableName)
            {
                continue;
            }

            foreach (TableColumnInfo column in table.Columns)
            {
                if (column.ShowSysField && column.AllowUserDef)
                {
                    bool visible = false;
                    try
                    {
                        visible = column.getAllowDefineProp("Visible");
                    }
                    catch
                    {
                        visible = false;
                    }
                    bool allowNull = false;
                    try
                    {
                        allowNull = column.getAllowDefineProp("AllowNull");
                    }
                    catch
                    {
                        allowNull = false;
                    }
                    bool readOnly = false;
                    try
                    {
                        readOnly = column.getAllowDefineProp("ReadOnly");
                    }
                    catch
                    {
                        readOnly = false;
                    }

                    // In this layout the EditReadOnly pair is always false, the RecordValue slot
                    // holds !ReadOnly with the ReadOnly permission beside it, and Enable holds
                    // ReadOnly itself.
                    dt.Rows.Add(new object[]{
						column.ID,
						column.Name,
						column.ColIndex,
						column.Name,
						column.OriginalTitle,
						column.Title,
						column.Visible,
						visible,
						!column.AllowNull,
						allowNull,
						false,
						false,
						!column.ReadOnly,
						readOnly,
						column.Width,
						column.ReadOnly,
						column.AllowUserDef,
						0,
						0,
						0,
						0});
                }
            }
        }
        return dt;
    }

    /// <summary>
    /// Converts the client grid object into a DataTable, passing Status and EditState as the
    /// column-name list to the shared converter.
    /// </summary>
    private DataTable ConvertJSONObjectToDataTable(AjaxPro.JavaScriptObject dtAjax)
    {
        List<string> columnNames = new List<string>();
        columnNames.Add("Status");
        columnNames.Add("EditState");

        return Ufida.T.EAP.LANVAVIA.ConvertJSON.ConvertJSONObjectToDataTable(dtAjax, columnNames);
    }

    /// <summary>
    /// Save entry for a single grid: the posted object is converted, then dispatched on tabType.
    /// Any other type returns true without saving.
    /// </summary>
    [AjaxPro.AjaxMethod()]
    public bool SaveVoucherMetaData(string voucherName, string tabName, string tabType, AjaxPro.JavaScriptObject dtAjax)
    {
        DataTable dt = ConvertJSONObjectToDataTable(dtAjax);
        if (tabType == "TabInfo")
        {
            return this.SaveVoucherTabMetaData(voucherName, tabName, dt);
        }
        else if (tabType == "TableInfo")
        {
            return this.SaveVoucherTableMetaData(voucherName, tabName, dt);
        }
        return true;
    }

    /// <summary>
    /// Loads the definition fresh, applies each posted row with an ID through getLabelControlInfo,
    /// and sends the matched tab with the gathered controls to UpdateVoucherInfo. It then
    /// propagates changed titles and resets the voucher, always returning true.
    /// </summary>
    private bool SaveVoucherTabMetaData(string voucherName, string tabName, DataTable dt)
    {
        TabInfo tabInfo = null;
        List<LabelControlInfo> labelControlInfos = new List<LabelControlInfo>();

        this.voucherInfo = VoucherHelper.getVoucherInfo(voucherName, null);

        foreach (TabInfo tab in this.voucherInfo.Tabs)
        {
            if (tab.Name == tabName)
            {
                tabInfo = tab;

                foreach (DataRow dr in dt.Rows)
                {
                    if (dr["ID"] != DBNull.Value)
                    {
                        LabelControlInfo lableInfo = this.getLabelControlInfo(this.voucherInfo, dr);
                        labelControlInfos.Add(lableInfo);
                    }
                }
            }
        }


        vouDesService.UpdateVoucherInfo(tabInfo, labelControlInfos);
        if (lstUpdateTitle != null && lstUpdateTitle.Count > 0)
        {
            foreach (UpdateTitleInfo uInfo in lstUpdateTitle)
            {
                //更新所有VoucherInfo中的同一个title的标签控件，并且控制可见                        
                vouDesService.AllUpdateTitleAndVisable(uInfo.DTOProp, uInfo.DtoName, uInfo.VoucherName, uInfo.Title);
            }
        }
        VoucherHelper.ResetVoucher(voucherInfo.Name);
        return true;
    }

    /// <summary>
    /// Loads the definition fresh, updates the matching table's columns from rows with an ID, and
    /// saves the matched table with the changed columns through UpdateVoucherInfo. It then
    /// propagates changed titles and resets the voucher.
    /// </summary>
    private bool SaveVoucherTableMetaData(string voucherName, string tableName, DataTable dt)
    {
        this.voucherInfo = VoucherHelper.getVoucherInfo(voucherName, null);

        TableInfo tableInfo = null;
        List<TableColumnInfo> tableColumnInfos = new List<TableColumnInfo>();
        foreach (TableInfo table in this.voucherInfo.Tables)
        {
            if (table.Name == tableName)
            {
                tableInfo = table;
                foreach (DataRow dr in dt.Rows)
                {
                    if (dr["ID"] != DBNull.Value)
                    {
                        //获取子表的列信息
                        TableColumnInfo tableColumn = null;
                        //列这间隐藏列的CtlIndex集合
                        IList<int> hidCtlIndexs = new List<int>();
                        foreach (TableColumnInfo tc in table.Columns)
                        {
                            if (!tc.ShowSysField)
                            {
                                hidCtlIndexs.Add(tc.ColIndex);
                            }
                            if (!tc.AllowUserDef)
                            {
                                hidCtlIndexs.Add(tc.ColIndex);
                            }
                        }
                        foreach (TableColumnInfo column in table.Columns)
                        {
                            if (dr["ID"].ToString().Equals(column.ID.ToString(), StringComparison.CurrentCultureIgnoreCase))
                            {
                                tableColumn = column;
                                break;
                            }
                        }
                        if (tableColumn != null)
                        {
                            int controlIndex = Convert.ToInt32(dr["CtlIndex"]);

                            // Here ColIndex takes the posted CtlIndex directly, without
                            // getCurControlIndex.
                            tableColumn.ColIndex = controlIndex;
                            hidCtlIndexs.Add(tableColumn.ColIndex);
                            tableColumn.Name = dr["Name"].ToString();
                            tableColumn.Visible = Convert.ToBoolean(dr["Visible"]);
                            if (tableColumn.Title != dr["Title"].ToString())
                            {
                                UpdateTitleInfo uInfo = new UpdateTitleInfo();
                                uInfo.ID = new Guid("" + tableColumn.ID);
                                uInfo.VoucherName = this.voucherInfo.Name;
                                uInfo.DtoName = this.voucherInfo.DtoName;
                                uInfo.Title = dr["Title"].ToString();
                                uInfo.DTOProp = tableColumn.DtoProp;//设置DTO相应属性
                                lstUpdateTitle.Add(uInfo);
                            }
                            tableColumn.Title = dr["Title"].ToString();
                            // An unset AllowNull cell makes the column required; otherwise the
                            // checkbox value is inverted, the same rule getVoucherInfo uses.
                            if (dr["AllowNull"] == DBNull.Value)
                            {
                                tableColumn.AllowNull = false;
                            }
                            else
                            {
                                tableColumn.AllowNull = !Convert.ToBoolean(dr["AllowNull"]);
                            }
                            tableColumnInfos.Add(tableColumn);
                        }
                    }
                }
            }
        }
        // A table without a VoucherID gets the loaded definition's ID before it is saved.
        if (tableInfo.VoucherID == null)
        {
            tableInfo.VoucherID = voucherInfo.ID;
        }
        vouDesService.UpdateVoucherInfo(tableInfo, tableColumnInfos);
        if (lstUpdateTitle != null && lstUpdateTitle.Count > 0)
        {
            foreach (UpdateTitleInfo uInfo in lstUpdateTitle)
            {
                vouDesService.AllUpdateTitleAndVisable(uInfo.DTOProp, uInfo.DtoName, uInfo.VoucherName, uInfo.Title);
            }
        }
        VoucherHelper.ResetVoucher(voucherInfo.Name);
        return true;
    }
}
