/*
 * Backs a settings page that lets an administrator configure the user-defined (custom) fields of
 * one voucher or record type. Page_Load reads the query string and session, sets tip text and
 * hidden fields, then builds one TongGrid per header or detail DTO that exposes custom fields.
 * Each grid gets the same column set, and it is registered in a client script block. The browser
 * fetches row data through the AjaxPro method GetUserDefineItemData, which reads stored items and
 * turns them into a DataTable. Edits come back either as a full postback (btnSave_Click, covering
 * every grid) or through SaveUserDefineIteData (one grid). Both paths convert rows back to
 * UserDefineItemInfo and save them, also to a paired voucher for certain names.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Profile;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Collections.Generic;
using System.Collections;

using Smart.Web.UI.WebControls.DataModel;
using Ufida.T.EAP.LANVAVIA;
using Ufida.T.EAP.WebControls;
using Ufida.T.EAP.WebControls.Grid;
using Ufida.T.EAP.WebControls.Tree;
using Ufida.T.EAP.WebControls.LANVAVIAReport;
using Ufida.T.EAP.CommonDTO;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.SystemObject;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.LANVAVIA.Base.ExceptionHandler;
using Ufida.T.EAP.WebController;
using Ufida.T.EAP.ErrorInfo;

using Ufida.T.EAP.Interface;
using Ufida.T.EAP.VoucherDesign.Interface;
using Ufida.T.AA.Interface.UserDefineArticle;
using Ufida.T.EAP.UFWeb.UI;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.SM.FunctionEnableSetting.Interface;
using Ufida.T.SM.CommonInterface;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Interface.ImportExcel;
using AjaxPro;

/// <summary>
/// 自定义项设置主页面
/// </summary>
[AjaxPro.AjaxNamespace("CommonPage_CardDesigner_UserDefineItems")]
public partial class CommonPage_CardDesigner_UserDefineItems : Ufida.T.EAP.BasePage, System.Web.SessionState.IRequiresSessionState
{
    #region 定义属性
    //所有UDT网格的集合
    public IList<TongGrid> Grids = new List<TongGrid>();

    /// <summary>
    /// Holds the VoucherName query value once GetQueryString runs. The literal is only the initial
    /// value before that; AjaxPro calls never read it and reload voucherInfo by name instead.
    /// </summary>
    public string strVoucherName = "SaleOrder";//实际单据名称
    /// <summary>
    /// Taken from the DTOName query string; nothing else in this class reads it.
    /// </summary>
    public string strDTOName = "";//实际DTO名称

    /// <summary>
    /// Help path used by the page markup. SetTips switches it to the record-setting help when
    /// VoucherStyle is 6.
    /// </summary>
    public string strUserDefHelp = "SYS/DataSetting/DataFreeSetting.htm";//单据自定义项帮助文件
    /// <summary>
    /// Starts as the TabName query value naming the tab to open first. InitTongGrid rewrites it to
    /// a grid ID and then to a zero-based tab position. RegisterScript forces any non-integer
    /// result to "0" before sending it to the client.
    /// </summary>
    public string TabName = "";

    /// <summary>
    /// Set by SetTips during Page_Load, and reloaded by name in each AjaxPro method, because those
    /// calls run on a fresh page instance where this field is still null.
    /// </summary>
    public VoucherInfo voucherInfo;
    /// <summary>
    /// Session user. GetQueryString throws SessionException when it is missing, so later version
    /// checks can dereference it without a null test.
    /// </summary>
    private UserInfo user;

    /// <summary>
    /// Filled by GetUserDefineItemData from the public items. Keys have the form Type + "_" +
    /// FieldName, for example "1_PubUserDefNvc1".
    /// </summary>
    private Hashtable htUserDefineItems = new Hashtable();
    /// <summary>
    /// The service fields are static, so each service is resolved once when the type is initialised
    /// and then shared by every request and thread.
    /// </summary>
    public static IUserDefineArticleIOService myUDAService = ServiceFactory.getService(typeof(Ufida.T.AA.Interface.UserDefineArticle.IUserDefineArticleIOService)) as Ufida.T.AA.Interface.UserDefineArticle.IUserDefineArticleIOService;
    public static IEnumService myEnumService = ServiceFactory.getService(typeof(Ufida.T.EAP.Interface.IEnumService)) as Ufida.T.EAP.Interface.IEnumService;
    public static IVoucherService vouService = ServiceFactory.getService(typeof(Ufida.T.EAP.Interface.IVoucherService)) as Ufida.T.EAP.Interface.IVoucherService;
    public static IUserDefineService userDefineService = ServiceFactory.getService(typeof(Ufida.T.EAP.VoucherDesign.Interface.IUserDefineService)) as Ufida.T.EAP.VoucherDesign.Interface.IUserDefineService;	
    public static IDTODictService dtoDictService = ServiceFactory.getService(typeof(Ufida.T.EAP.Interface.IDTODictService)) as Ufida.T.EAP.Interface.IDTODictService;
    public static Ufida.T.SM.FunctionEnableSetting.Interface.IFunctionEnable functionEnableService = ServiceFactory.getService(typeof(Ufida.T.SM.FunctionEnableSetting.Interface.IFunctionEnable)) as Ufida.T.SM.FunctionEnableSetting.Interface.IFunctionEnable;
    #endregion

    #region base override
    /// <summary>
    /// Hides the base Profile member with a cast to DefaultProfile taken from the current
    /// HttpContext.
    /// </summary>
    protected DefaultProfile Profile { get { return (DefaultProfile)Context.Profile; } }
    protected HttpApplication ApplicationInstance { get { return Context.ApplicationInstance; } }
    #endregion

    //此单据是否已经被会计平台使用了，如果使用了，则不能把自定义项置为会计平台可用
    public bool IsVoucher = false;
    //自定义项前3项（发布人为系统管理员）单据表头表体字段是否可编辑
    public bool CanEditPub = false;
    /// <summary>
    /// Page 初始化
    /// </summary>
    /// <param name="sender">sender</param>
    /// <param name="e">EventArgs</param>
    protected void Page_Load(object sender, EventArgs e)
    {
        // The call order matters. GetQueryString sets strVoucherName and user. SetTips then loads
        // voucherInfo, SetPageInfo fills the isUADUsed and isForMultiTabs hidden fields that
        // InitTongGrid and InitGridColumns read, and RegisterScript needs the finished Grids list
        // and TabName.
        try
        {
            // Registers the page type so the [AjaxMethod] members can be called from script.
            // Response.Expires = -1 keeps the browser from reusing a cached copy.
            AjaxPro.Utility.RegisterTypeForAjax(this.GetType());
            Response.Expires = -1;

            this.GetQueryString();

            this.SetTips();
           
            this.SetPageInfo();

            InitTongGrid();

            this.RegisterScript();


        }
        catch (Exception ex)
        {
            // Any failure in the sequence above, including the SessionException from
            // GetQueryString, goes to the shared exception handler for rendering instead of
            // escaping the page.
            ExceptionHandlerFactory.GetExceptionHandler(ex).Handle(this.Page);
        }
    }

    //初始化客户端FORM中的内容 
    private void SetPageInfo()
    {
        // When isUDAEnable throws, the catch writes "true". The "Custom" value-source option is
        // then still offered by InitGridColumns.
        try
        {
            //是否使用了UAD功能
            isUADUsed.Value = isUDAEnable().ToString();
        }
        catch
        {
            isUADUsed.Value = "true";
        }
        // Copied into a hidden field before InitTongGrid runs, because the header grid takes its
        // isForMultiTabs attribute from this value.
        isForMultiTabs.Value = voucherInfo.IsAllowUDIForMultiTabs.ToString();

        this.txtPostBack.Style[HtmlTextWriterStyle.Display] = "none";
        // Tells client script whether this request is a postback: "1" for a postback, "0"
        // otherwise. The textbox stays hidden.
        this.txtPostBack.Text = this.IsPostBack ? "1" : "0";
    }
    /// <summary>
    /// 获得从URL传递的内容
    /// </summary>
    private void GetQueryString()
    {
        //单据名称传过来VoucherName
        strVoucherName = HttpGetter.GetString("VoucherName");
        strDTOName = HttpGetter.GetString("DTOName");

        // CanEditPub becomes true only for the trimmed values "1" or "true". The "true" match is
        // case-sensitive, so "True" leaves it false.
        if (Request.QueryString["CanEditPub"] != null && Request.QueryString["CanEditPub"] != "")
        {
            if (Request.QueryString["CanEditPub"].Trim() == "1" || Request.QueryString["CanEditPub"].Trim() == "true")
            {
                CanEditPub = true;
            }//end if
        }//end if

        TabName = HttpGetter.GetString("TabName");


        // The session user must exist. Without it the page stops here with a SessionException, and
        // every later version and function check would fail.
        user = (UserInfo)Session["UserInfo"];

        if (user != null)
        {
            VersionTypeEnum versionType = user.VersionType;
        }
        else
        {
            throw new SessionException(ResourceHelper.GetResourceValue("Common", "Common1001"));
        }

        // 如果是工业版,情况与其他的完全不同
        if (user.VersionType == VersionTypeEnum.Industry || user.VersionType == VersionTypeEnum.Newlogic)
        {
            LabTip.Text = ResourceHelper.GetResourceValue("Voucher", "Voucher8107");
        }
        else
        {
            LabTip.Text = ResourceHelper.GetResourceValue("Voucher", "Voucher8108");
        }
    }

    //客户端文字描述
    private void SetTips()
    {
        //*****显示客户端界面上的提示信息*****
        voucherInfo = VoucherHelper.getVoucherInfo(strVoucherName);


        // With no voucher info, IsVoucher stays false and the tip set in GetQueryString is kept.
        if (voucherInfo == null)
        { return; }


        // For every style other than 6, three overrides apply in sequence and the last one wins.
        // When CanEditPub is false, the final text is always Voucher8110, even for "Retail".
        if (voucherInfo.VoucherStyle != 6)
        {
            LabTip.Text = ResourceHelper.GetResourceValue("Voucher", "Voucher8109");
            IsVoucher = true;

            if (string.Equals(strVoucherName, "Retail", StringComparison.OrdinalIgnoreCase))
            {
                LabTip.Text = ResourceHelper.GetResourceValue("Voucher", "Voucher8192");
            }

            if (!CanEditPub)
            {
                LabTip.Text = ResourceHelper.GetResourceValue("Voucher", "Voucher8110");
            }
        }
        else
        {
            if (!CanEditPub)
            {
                LabTip.Text = ResourceHelper.GetResourceValue("Voucher", "Voucher8111");
            }
            strUserDefHelp = "SYS/BasicFileSetting/FileFreeSetting.htm";
        }
    }

    #region 初始化表格
    /// <summary>
    /// Ajax hook that always returns an empty string, whatever the type argument.
    /// </summary>
    [AjaxPro.AjaxMethod]
    public string GetMutexError(int type)
    {
        return "";
    }

    /// <summary>
    /// ASP.NET raises this click after Page_Load, so Grids has already been rebuilt for this
    /// request before SaveUserDefineItems walks it. VoucherHelper.Refresh follows the save, and
    /// hidValue is reset to "0" for client script.
    /// </summary>
    protected void btnSave_Click(object sender, EventArgs e)
    {
        this.SaveUserDefineItems();
        VoucherHelper.Refresh();
        hidValue.Value = "0";

        IOperationLogService myOperationLogService = (IOperationLogService)ServiceFactory.getService(typeof(IOperationLogService));
        // The log entry uses function code SYS0704 for non-6 styles and SYS0803 for style 6. Both
        // share the same message text built from the voucher title.
        if (voucherInfo.VoucherStyle != 6)
        {
            myOperationLogService.AddLog(BringType.Right, "SYS", "SYS0704", voucherInfo.Title + ResourceHelper.GetResourceValue("Voucher", "Voucher8048"), Status.Success, "",
                ResourceHelper.GetResourceValue("Voucher", "Voucher8048") + voucherInfo.Title);
        }
        else
        {
            myOperationLogService.AddLog(BringType.Right, "SYS", "SYS0803", voucherInfo.Title + ResourceHelper.GetResourceValue("Voucher", "Voucher8048"), Status.Success, "",
                ResourceHelper.GetResourceValue("Voucher", "Voucher8048") + voucherInfo.Title);
        }


    }

    /// <summary>
    /// 初始化页签下属UDT控件
    /// </summary>
    private void InitTongGrid()
    {
        // Tabs, page views and Grids are cleared first so that a rebuild on postback never
        // duplicates the tabs or grids created by an earlier pass.
        RadTabStrip1.Tabs.Clear();
        RadMultiPage1.PageViews.Clear();

        //清除已有UDT网格
        Grids.Clear();

        // 单据头部页签显示
        // 不再依赖表格是否有值，直接显性地对各单据的主表进行判断
        DTOInfo dtoInfo = dtoDictService.getDtoByName(voucherInfo.DtoName);
        // A header grid exists only when the main DTO declares either priuserdefdecm1 or
        // pubuserdefdecm1. Presence of those properties is the test for whether the DTO supports
        // custom fields at all.
        if (dtoInfo != null)
        {
            if (dtoInfo.FindPropertyByName("priuserdefdecm1") != null || dtoInfo.FindPropertyByName("pubuserdefdecm1") != null)
            {
                TongGrid grid = new TongGrid();
                grid.ID = voucherInfo.DtoName;
                if (voucherInfo.VoucherStyle == 6)
                {
                    grid.ParentFieldName = ResourceHelper.GetResourceValue("Voucher", "Voucher8112");
                }
                else
                {
                    // For RadTabStrip
                    for (int i = 0; voucherInfo.Tabs != null && i < voucherInfo.Tabs.Count; i++)
                    {
                        // Takes the title of the first tab whose title contains neither resource
                        // text and that is not a foot tab. If that tab's Name matches the
                        // requested TabName, TabName is redirected to this grid's ID.
                        if (!voucherInfo.Tabs[i].Title.Contains(ResourceHelper.GetResourceValue("Voucher", "Voucher8007"))
                            && !voucherInfo.Tabs[i].Title.Contains(ResourceHelper.GetResourceValue("Voucher", "Voucher8008")) && !voucherInfo.Tabs[i].FootTab)
                        {
                            if (String.Equals(voucherInfo.Tabs[i].Name, TabName, StringComparison.OrdinalIgnoreCase))
                                TabName = grid.ID;
                            grid.ParentFieldName = voucherInfo.Tabs[i].Title;

                            //表头显示在第二个页签中
                            if (voucherInfo.VoucherStyle == 6)
                            {
                                grid.ParentFieldName = ResourceHelper.GetResourceValue("Voucher", "Voucher8112");
                            }
                            break;
                        }
                    }
                }

                // These attributes travel with the grid and are read back when saving. Type
                // "TabInfo" marks the header grid and removes the Function option in
                // InitGridColumns. TableIndex "0" makes SaveUserDefineItems treat it as the first
                // table.
                grid.Attributes.Add("Type", "TabInfo");
                grid.Attributes.Add("DtoName", voucherInfo.DtoName);
                grid.Attributes.Add("TableIndex", "0");
                grid.Attributes.Add("VoucherStyle", "" + voucherInfo.VoucherStyle);
                grid.Attributes.Add("isForMultiTabs", isForMultiTabs.Value);

                //加入列表，用于保存时判断
                Grids.Add(grid);

            }
        }

        // 单据表体部分，仅处理主表子表，忽略表体汇总
        int tableIndex = 0;
        // Comma-terminated list of DTO names already given a grid, so that detail tables sharing a
        // DTO produce only one grid.
        string DtoNames = "";

        // Detail tables qualify when the MultiDetailsUDI configuration lists them or when their
        // TableType is "Table". isMultiDetail is evaluated first for every table.
        foreach (TableInfo item in voucherInfo.Tables)
        {

            //单据转换中，多笔记录没起到作用，这里应该根据配置文件的MultiDetailsUDI节点来判断
            if (isMultiDetail(voucherInfo, item.ID.ToString()) || item.TableType == "Table")//多子表
            {
                //保存自定义项的表中添加一个控制字段，表示该表是否需要向导中设置自定义项
                Object obj = item.GetDynamicFieldValue("UserDefineSettingVisible");
                //obj = null表明没有此设置项，默认可以定义自定义项
                if (obj != null && obj.ToString().ToLower() != "true")
                { continue; }

                // Tables whose name ends in "_Sum" (any case) are skipped.
                if (!item.Name.EndsWith("_Sum", StringComparison.OrdinalIgnoreCase))//表体汇总不需要
                {
                    if (!DtoNames.Contains(item.DtoName + ","))
                    {
                        DTOInfo dtoInfo1 = dtoDictService.getDtoByName(item.DtoName);

                        if (dtoInfo1 != null)
                        {
                            // pubuserdefdecm1 counts only while tableIndex is 0, so public custom
                            // fields can appear on the first detail grid only. Any later detail
                            // grid needs priuserdefdecm1.
                            if (dtoInfo1.FindPropertyByName("priuserdefdecm1") != null || (tableIndex == 0 && dtoInfo1.FindPropertyByName("pubuserdefdecm1") != null))
                            {

                                TongGrid grid = new TongGrid();

                                grid.ID = item.Name;

                                grid.Attributes.Add("DtoName", item.DtoName);

                                // ShapeDetailDTO tables use a fixed resource title rather than the
                                // table title.
                                if (item.DtoName == "ShapeDetailDTO")
                                {
                                    grid.ParentFieldName = ResourceHelper.GetResourceValue("Voucher", "Voucher8113");
                                }
                                else
                                {
                                    grid.ParentFieldName = item.Title;
                                }


                                if (String.Equals(item.Name, TabName, StringComparison.OrdinalIgnoreCase))
                                    TabName = grid.ID;

                                grid.Attributes.Add("Type", "TableInfo");
                                grid.Attributes.Add("DtoName", item.DtoName);
                                DtoNames += item.DtoName + ",";

                                // tableIndex grows only when a grid is actually created. The first
                                // accepted detail table therefore gets "0" even when earlier
                                // tables were skipped, and the header grid also carries "0".
                                grid.Attributes.Add("TableIndex", "" + tableIndex);
                                grid.Attributes.Add("VoucherStyle", "" + voucherInfo.VoucherStyle);
                                tableIndex++;

                                // TableID keeps the table's ID, while grid.ID keeps the table
                                // name. GetVoucherOtherDTOName later matches that name against the
                                // paired voucher's tables.
                                grid.TableID = item.ID.ToString();

                                // Detail grids always report "false", which hides the
                                // applicable-tab column for them in InitGridColumns.
                                grid.Attributes.Add("isForMultiTabs", "false");

                                //加入列表，用于保存时判断
                                Grids.Add(grid);

                            }
                        }
                    }
                }
            }
        }

        // Tab order starts at 1, and each grid's own TabIndex is its tab index plus 10. With two
        // grids, the tabs get 1 and 2 and the grids get 11 and 12.
        short tabIndex = 1;
        //动态生成用户自定义项
        foreach (TongGrid grid in Grids)
        {
            //RadTabStrip.Tabs
            Tab tab = new Tab();
            tab.Text = grid.ParentFieldName;
            tab.Value = grid.ID;
            tab.TabIndex = tabIndex;
            grid.TabIndex = (short)(tabIndex + 10);
            RadTabStrip1.Tabs.Add(tab);

            //RadMultiPage.PageViews
            PageView page = new PageView();
            RadMultiPage1.PageViews.Add(page);


            // Columns must exist before the grid is shown; InitGridColumns relies on the Type and
            // isForMultiTabs attributes set above.
            InitGridColumns(grid);

            grid.ReadOnly = false;
            grid.AllowAdd = false;
            grid.AllowDelete = false;

            grid.Height = 224;
            grid.Width = new Unit("100%");

            grid.ColumnSizeable = true;

            // These strings name client-side JavaScript handlers that the grid calls. Renaming any
            // of them means renaming the matching script function.
            grid.OnComboClick = "myComboClick";
            grid.OnRefClick = "myRefClick";
            grid.BeforeCellEdit = "myOnRowClicked";
            grid.OnValueChange = "myOnValueChange";
            grid.RowHeaderVisible = true;
            grid.OnRowDataCheck = "GridRowDataCheck";
            grid.SkinID = "Ufida";

            tabIndex++;
            page.Controls.Add(grid);

            // Turns a matched grid ID into a zero-based position. For the second grid,
            // tab.TabIndex is 2, so TabName becomes "1". The value set earlier in the loop is
            // used, not the incremented counter.
            if (String.Equals(TabName, tab.Value, StringComparison.OrdinalIgnoreCase))
                TabName = Convert.ToString(tab.TabIndex - 1);

        }

        // For style 6 the requested tab is dropped, and RegisterScript then sends "0".
        if (voucherInfo.VoucherStyle == 6)
        {
            TabName = "";
        }

        if (Grids.Count > 0)
        {
            // Only the first grid triggers the client LoadData callback once it has loaded.
            Grids[0].AfterLoadGrid = "LoadData";
        }
    }



    /// <summary>
    /// Returns true when the voucher's MultiDetailsUDI XML lists tableID, compared
    /// case-insensitively. Dynamic properties are reloaded from DynPropertyString on every call,
    /// once per table in InitTongGrid. The XML must have a first child whose children each contain
    /// at least one TableID element, or indexing [0] throws.
    /// </summary>
    private bool isMultiDetail(Ufida.T.EAP.SystemObject.VoucherInfo voucherInfo, string tableID)
    {
        bool ismultidetail = false;
        //更新手工录入的动态属性值
        voucherInfo.LoadDynPropertyFromField("DynPropertyString", true);
        //检测单据默认的mutildetailUDI的内容
        System.Xml.XmlNode udi = (System.Xml.XmlNode)voucherInfo.GetFieldValue("MultiDetailsUDI");
        if (udi != null)
        {

            foreach (System.Xml.XmlNode childNode in udi.ChildNodes[0].ChildNodes)
            {
                if (string.Compare(childNode.SelectNodes("TableID")[0].InnerText, tableID, true) == 0)
                {
                    ismultidetail = true;
                    break;
                }

            }
        }
        return ismultidetail;
    }
    /// <summary>
    /// 初始化生成表格列（所有UDT网格的属性列在此方法生成后完整）
    /// </summary>
    /// <param name="grid"></param>
    private void InitGridColumns(TongGrid grid)
    {
        #region 各列
        // Column names must match the DataTable columns made by InitDataTable, since the grid
        // binds by name. Hidden "ct…" columns keep stored codes and visible "cct…" combo or
        // reference columns show the display text, linked through IDColumn.
        TextBoxColumn colName = new TextBoxColumn("dpName", "dpName");
        colName.Visible = false;
        grid.Columns.Add(colName);

        TextBoxColumn colOriginalTitle = new TextBoxColumn("dpTitle", ResourceHelper.GetResourceValue("Voucher", "Voucher8002"));
        colOriginalTitle.ReadOnly = true;
        colOriginalTitle.Width = 120;
        grid.Columns.Add(colOriginalTitle);

        TextBoxColumn colTitle = new TextBoxColumn("ctTitle", ResourceHelper.GetResourceValue("Voucher", "Voucher8022"));
        colTitle.Width = 100;
        colTitle.MaxLength = 50;
        colTitle.AllowNull = false;
        grid.Columns.Add(colTitle);

        TextBoxColumn ccTitle = new TextBoxColumn("cctTitle", ResourceHelper.GetResourceValue("Voucher", "Voucher8022"));
        ccTitle.Visible = false;
        grid.Columns.Add(ccTitle);

        // Shows the public or private label only for VoucherStyle 5.
        TextBoxColumn colFromPub = new TextBoxColumn("ccCustompublic", ResourceHelper.GetResourceValue("Voucher", "Voucher8114"));
        colFromPub.Visible = (voucherInfo.VoucherStyle == 5);
        colFromPub.ReadOnly = true;
        colFromPub.Width = 90;
        grid.Columns.Add(colFromPub);

        TextBoxColumn colFieldName = new TextBoxColumn("dpFieldName", "FieldName");
        colFieldName.Visible = false;
        grid.Columns.Add(colFieldName);

        TextBoxColumn colRefDTOName = new TextBoxColumn("ctRefDTOName", "RefDTOName");
        colRefDTOName.Visible = false;
        grid.Columns.Add(colRefDTOName);

        TextBoxColumn colValueFrom = new TextBoxColumn("ctValueFrom", ResourceHelper.GetResourceValue("Voucher", "Voucher8025"));
        colValueFrom.Visible = false;
        grid.Columns.Add(colValueFrom);

        ComboColumn ccolValueFrom = new ComboColumn("cctValueFrom", ResourceHelper.GetResourceValue("Voucher", "Voucher8025"));
        ccolValueFrom.IDColumn = "ctValueFrom";
        ccolValueFrom.Name = "cctValueFrom";
        ccolValueFrom.Title = ResourceHelper.GetResourceValue("Voucher", "Voucher8025");
        ccolValueFrom.ReadOnly = true;
        ccolValueFrom.DataType = (typeof(string)).ToString();
        ccolValueFrom.Width = Unit.Pixel(80);
        ccolValueFrom.Items.Add(new ListItem(ResourceHelper.GetResourceValue("Voucher", "Voucher8026"), "UserInput"));
        ccolValueFrom.Items.Add(new ListItem(ResourceHelper.GetResourceValue("Voucher", "Voucher8011"), "RefDTO"));
        ccolValueFrom.Items.Add(new ListItem(ResourceHelper.GetResourceValue("Voucher", "Voucher8104"), "RefDTOProp"));
        ccolValueFrom.Items.Add(new ListItem(ResourceHelper.GetResourceValue("Voucher", "Voucher8088"), "SysInfo"));
        ccolValueFrom.Items.Add(new ListItem(ResourceHelper.GetResourceValue("Voucher", "Voucher8027"), "Enum"));
        // "Custom" is offered only when isUADUsed holds "true", so SetPageInfo must have filled
        // that field before this runs.
        if (isUADUsed.Value.ToLower() == "true")
        {
            ccolValueFrom.Items.Add(new ListItem(ResourceHelper.GetResourceValue("Voucher", "Voucher8153"), "Custom"));
        }

        // Function-based values are offered on detail grids only; the header grid has Type
        // "TabInfo".
        if (grid.Attributes["Type"] != "TabInfo")
        {
            ccolValueFrom.Items.Add(new ListItem(ResourceHelper.GetResourceValue("Voucher", "Voucher8103"), "Function"));
        }

        grid.Columns.Add(ccolValueFrom);

        TextBoxColumn colExpression = new TextBoxColumn("ctExpression", ResourceHelper.GetResourceValue("Voucher", "Voucher8034"));
        colExpression.Visible = false;
        grid.Columns.Add(colExpression);

        RefColumn cColExpression = new RefColumn("cctExpression", ResourceHelper.GetResourceValue("Voucher", "Voucher8034"));
        cColExpression.ReadOnly = true;
        cColExpression.AllowNull = true;
        cColExpression.DataType = (typeof(string)).ToString();
        cColExpression.Width = Unit.Pixel(140);
        cColExpression.AllowEdit = false;
        grid.Columns.Add(cColExpression);


        TextBoxColumn colUserPrompt = new TextBoxColumn("ctUserPrompt", ResourceHelper.GetResourceValue("Voucher", "Voucher8115"));
        colUserPrompt.Visible = false;
        grid.Columns.Add(colUserPrompt);

        TextBoxColumn colFieldType = new TextBoxColumn("ctFieldType", ResourceHelper.GetResourceValue("Voucher", "Voucher8028"));
        colFieldType.Visible = false;
        grid.Columns.Add(colFieldType);

        ComboColumn ccolFieldType = new ComboColumn("cctFieldType", ResourceHelper.GetResourceValue("Voucher", "Voucher8028"));
        ccolFieldType.ReadOnly = true;
        ccolFieldType.DataType = (typeof(string)).ToString();
        ccolFieldType.Width = Unit.Pixel(60);
        ccolFieldType.Name = "cctFieldType";
        ccolFieldType.IDColumn = "ctFieldType";
        ccolFieldType.Items.Add(new ListItem(ResourceHelper.GetResourceValue("Voucher", "Voucher8029"), "String"));
        ccolFieldType.Items.Add(new ListItem(ResourceHelper.GetResourceValue("Voucher", "Voucher8030"), "Decimal"));
        ccolFieldType.Items.Add(new ListItem(ResourceHelper.GetResourceValue("Voucher", "Voucher8031"), "Int"));
        ccolFieldType.Items.Add(new ListItem(ResourceHelper.GetResourceValue("Voucher", "Voucher8032"), "DateTime"));
        ccolFieldType.Items.Add(new ListItem(ResourceHelper.GetResourceValue("Voucher", "Voucher8033"), "Bool"));
        grid.Columns.Add(ccolFieldType);

        TextBoxColumn colIdEnum = new TextBoxColumn("dpIdEnum", "IdEnum");
        colIdEnum.Visible = false;
        grid.Columns.Add(colIdEnum);

        // Length is a whole number from 1 to 500 with at most three digits. ctOldMaxLength keeps
        // the loaded value next to the edited one.
        TextBoxColumn colFieldLength = new TextBoxColumn("ctMaxLength", ResourceHelper.GetResourceValue("Voucher", "Voucher8035"));
        colFieldLength.Width = new Unit(60);
        colFieldLength.DataType = (typeof(int)).ToString();
        colFieldLength.MLength = 3;
        colFieldLength.ReadOnly = true;
        colFieldLength.MinValue = "1";
        colFieldLength.MaxValue = "500";
        colFieldLength.Format = "Int";
        colFieldLength.AllowNull = false;
        grid.Columns.Add(colFieldLength);

        TextBoxColumn colOriginalFieldLength = new TextBoxColumn("ctOldMaxLength", ResourceHelper.GetResourceValue("Voucher", "Voucher8035"));
        colOriginalFieldLength.Width = new Unit(60);
        colOriginalFieldLength.DataType = (typeof(int)).ToString();
        colOriginalFieldLength.MLength = 3;
        colOriginalFieldLength.ReadOnly = true;
        colOriginalFieldLength.MinValue = "1";
        colOriginalFieldLength.MaxValue = "500";
        colOriginalFieldLength.Format = "Int";
        colOriginalFieldLength.AllowNull = false;
        colOriginalFieldLength.Visible = false;
        grid.Columns.Add(colOriginalFieldLength);

        // Decimal places range from 0 to 6 and may be empty. GetUserDefineInfos applies them only
        // to Decimal fields.
        TextBoxColumn colPrecision = new TextBoxColumn("ctDecimalNumber", "小数位数");
        colPrecision.DataType = (typeof(int)).ToString();
        colPrecision.MLength = 1;
        colPrecision.MinValue = "0";
        colPrecision.MaxValue = "6";
        colPrecision.AllowNull = true;
        colPrecision.Visible = true;
        grid.Columns.Add(colPrecision);

        TextBoxColumn colOriginalPrecision = new TextBoxColumn("ctOldDecimalNumber", "小数位数");
        colOriginalPrecision.DataType = (typeof(int)).ToString();
        colOriginalPrecision.MLength = 1;
        colOriginalPrecision.MinValue = "0";
        colOriginalPrecision.MaxValue = "6";
        colOriginalPrecision.AllowNull = true;
        colOriginalPrecision.Visible = false;
        grid.Columns.Add(colOriginalPrecision);

        TextBoxColumn colEnumName = new TextBoxColumn("ctEnumName", "EnumName");
        colEnumName.Visible = false;
        grid.Columns.Add(colEnumName);

        TextBoxColumn colDefaultValue = new TextBoxColumn("dpDefaultValue", ResourceHelper.GetResourceValue("Voucher", "Voucher8116"));
        colDefaultValue.Visible = false;
        grid.Columns.Add(colDefaultValue);

        TextBoxColumn colRefLinkField = new TextBoxColumn("ctRefLinkField", "RefLinkField");
        colRefLinkField.Visible = false;
        grid.Columns.Add(colRefLinkField);

        TextBoxColumn colRefShowField = new TextBoxColumn("rlIdToProperty", "IdToProperty");
        colRefShowField.Visible = false;
        grid.Columns.Add(colRefShowField);

        // This checkbox holds the inverse of AllowNone: GetDataTable writes !AllowNone and
        // GetUserDefineInfos negates it back. A checked box therefore means the value is required.
        // ctEditReadOnly follows the same inverted pattern.
        CheckBoxColumn colAllowNone = new CheckBoxColumn();
        colAllowNone.Title = ResourceHelper.GetResourceValue("Voucher", "Voucher8003");
        colAllowNone.Name = "ctAllowNone";
        colAllowNone.Width = new Unit(30);
        //必填项可编辑
        colAllowNone.ReadOnly = false;
        colAllowNone.Disabled = false;
        grid.Columns.Add(colAllowNone);

        CheckBoxColumn colRecordValue = new CheckBoxColumn();
        colRecordValue.Title = "ctRecordValue";
        colRecordValue.Name = "ctRecordValue";
        colRecordValue.Width = new Unit(50);
        colRecordValue.Visible = false;
        grid.Columns.Add(colRecordValue);

        CheckBoxColumn colEditReadOnly = new CheckBoxColumn();
        colEditReadOnly.Title = ResourceHelper.GetResourceValue("Voucher", "Voucher8044");
        colEditReadOnly.Name = "ctEditReadOnly";
        colEditReadOnly.Width = new Unit(30);
        colEditReadOnly.Visible = true;
        grid.Columns.Add(colEditReadOnly);

        TextBoxColumn colID = new TextBoxColumn("ctID", "ctID");
        colID.Visible = false;
        grid.Columns.Add(colID);

        TextBoxColumn colTabPageName = new TextBoxColumn("ctTabPageName", "TabPageName");
        colTabPageName.Visible = false;
        grid.Columns.Add(colTabPageName);

        CheckBoxColumn colVisible = new CheckBoxColumn();
        colVisible.Title = ResourceHelper.GetResourceValue("Voucher", "Voucher8005");
        colVisible.Name = "ctVisible";
        colVisible.Width = new Unit(30);
        grid.Columns.Add(colVisible);

        CheckBoxColumn colCustom_public = new CheckBoxColumn();
        colCustom_public.Title = ResourceHelper.GetResourceValue("Voucher", "Voucher8117");
        colCustom_public.Name = "dpCustom_public";
        colCustom_public.Width = new Unit(30);
        colCustom_public.Visible = false;
        grid.Columns.Add(colCustom_public);

        CheckBoxColumn colCustom_use = new CheckBoxColumn();
        colCustom_use.Title = ResourceHelper.GetResourceValue("Voucher", "Voucher8036");
        colCustom_use.Name = "dpCustom_use";
        colCustom_use.Width = new Unit(30);
        grid.Columns.Add(colCustom_use);

        CheckBoxColumn colItem_use = new CheckBoxColumn();
        colItem_use.Title = "Apply";
        colItem_use.Name = "Apply";
        colItem_use.Width = new Unit(50);
        colItem_use.Visible = false;
        grid.Columns.Add(colItem_use);

        TextBoxColumn colUseVouchers = new TextBoxColumn("ctUseVoucher", ResourceHelper.GetResourceValue("Voucher", "Voucher8094"));
        colUseVouchers.Visible = false;
        grid.Columns.Add(colUseVouchers);

        RefColumn ccolUseVouchers = new RefColumn("cctUseVoucher", ResourceHelper.GetResourceValue("Voucher", "Voucher8094"));
        // The use-voucher reference column appears only for VoucherStyle 5 and only when
        // CanEditPub is true. The check below hides it in every other case.
        ccolUseVouchers.Visible = (voucherInfo.VoucherStyle == 5);
        ccolUseVouchers.ReadOnly = true;
        ccolUseVouchers.AllowNull = true;
        ccolUseVouchers.AllowEdit = false;
        ccolUseVouchers.DataType = (typeof(string)).ToString();
        ccolUseVouchers.Width = Unit.Pixel(100);
        //判断应该与单据列表一致，其他地方不应有判断
        if (!CanEditPub)
        {
            ccolUseVouchers.Visible = false;
        }

        grid.Columns.Add(ccolUseVouchers);

        TextBoxColumn colUseTabs = new TextBoxColumn("ctUseTab", "适用页签");
        colUseTabs.Visible = false;
        grid.Columns.Add(colUseTabs);

        ComboColumn ccolUseTabs = new ComboColumn("cctUseTab", "适用页签");

        // Visible only when the grid's isForMultiTabs attribute equals "true", ignoring case. Only
        // the header grid can carry that value.
        ccolUseTabs.Visible = string.Compare(grid.Attributes["isForMultiTabs"].ToString(), "true", true) == 0;
        ccolUseTabs.IDColumn = "ctUseTab";
        ccolUseTabs.Name = "cctUseTab";
        ccolUseTabs.Title = "适用页签";
        ccolUseTabs.ReadOnly = true;
        ccolUseTabs.DataType = (typeof(string)).ToString();
        ccolUseTabs.Width = Unit.Pixel(80);

        ListItem itemFoot = null;

        //自定义项ID所属单据类型
        foreach (TabInfo tab in voucherInfo.Tabs)
        {
            if (tab.IsAllowUDI)
            {
                if (tab.FootTab)
                {
                    itemFoot = new ListItem(tab.Title, tab.Name);
                }
                else
                {
                ccolUseTabs.Items.Add(new ListItem(tab.Title, tab.Name));
                }

            }
        }

        if (itemFoot != null)
        {
            ccolUseTabs.Items.Add(itemFoot);
        }

        grid.Columns.Add(ccolUseTabs);

        TextBoxColumn colUserDefID = new TextBoxColumn("ctUserDefID", "ctUserDefID");
        colUserDefID.Visible = false;
        grid.Columns.Add(colUserDefID);

        {
            // EditState is a hidden, read-only column for client-side row state.
            // ConvertJSONObjectToDataTable names it in the list it passes to the converter.
            TextBoxColumn editState = new TextBoxColumn("EditState", "EditState");
            editState.Visible = false;
            editState.ReadOnly = true;
            editState.DataType = "string";
            grid.Columns.Add(editState);
        }
        #endregion
    }
    #endregion



    #region 数据转换为表格

    /// <summary>
    /// Builds the empty table that GetDataTable fills and the client grid binds to. Every grid
    /// column name needs a matching column here, plus dpFieldLength and ColOrder, which have no
    /// grid column.
    /// </summary>
    public DataTable InitDataTable()
    {
        DataTable tbl = new DataTable();
        DataColumn col;

        col = new DataColumn("dpName", typeof(string));
        tbl.Columns.Add(col);

        col = new DataColumn("dpTitle", typeof(string));
        tbl.Columns.Add(col);

        col = new DataColumn("dpFieldName", typeof(string));
        tbl.Columns.Add(col);

        col = new DataColumn("ctFieldType", typeof(string));
        tbl.Columns.Add(col);

        col = new DataColumn("dpFieldLength", typeof(int));
        tbl.Columns.Add(col);

        col = new DataColumn("dpIdEnum", typeof(string));
        tbl.Columns.Add(col);

        col = new DataColumn("dpDefaultValue", typeof(string));
        tbl.Columns.Add(col);

        col = new DataColumn("dpCustom_public", typeof(bool));
        tbl.Columns.Add(col);

        col = new DataColumn("dpCustom_use", typeof(bool));
        tbl.Columns.Add(col);

        col = new DataColumn("Apply", typeof(bool));//该自定义项所属的模板多选
        tbl.Columns.Add(col);

        col = new DataColumn("ctID", typeof(string));
        tbl.Columns.Add(col);

        col = new DataColumn("ctTitle", typeof(string));
        tbl.Columns.Add(col);

        col = new DataColumn("ctTabPageName", typeof(string));
        tbl.Columns.Add(col);

        col = new DataColumn("ctVisible", typeof(bool));
        tbl.Columns.Add(col);

        col = new DataColumn("ctAllowNone", typeof(bool));
        tbl.Columns.Add(col);

        col = new DataColumn("ctEditReadOnly", typeof(bool));
        tbl.Columns.Add(col);

        col = new DataColumn("ctExpression", typeof(string));
        tbl.Columns.Add(col);

        col = new DataColumn("ctMaxLength", typeof(int));
        tbl.Columns.Add(col);

        col = new DataColumn("ctOldMaxLength", typeof(int));
        tbl.Columns.Add(col);

        col = new DataColumn("ctEnumName", typeof(string));
        tbl.Columns.Add(col);

        col = new DataColumn("ctRefDTOName", typeof(string));
        tbl.Columns.Add(col);

        col = new DataColumn("ctRefLinkField", typeof(string));
        tbl.Columns.Add(col);

        col = new DataColumn("ctUserPrompt", typeof(string));
        tbl.Columns.Add(col);

        col = new DataColumn("ctUseVoucher", typeof(string));
        tbl.Columns.Add(col);

        col = new DataColumn("cctUseVoucher", typeof(string));
        tbl.Columns.Add(col);

        col = new DataColumn("ctUseTab", typeof(string));
        tbl.Columns.Add(col);

        col = new DataColumn("cctUseTab", typeof(string));
        tbl.Columns.Add(col);


        col = new DataColumn("ctUserDefID", typeof(string));
        tbl.Columns.Add(col);

        col = new DataColumn("ctRecordValue", typeof(bool));
        tbl.Columns.Add(col);

        col = new DataColumn("rlIdToProperty", typeof(string));
        tbl.Columns.Add(col);

        // Decimal place values are stored as strings here, while the grid column declares int.
        // GetUserDefineInfos converts them with Convert.ToInt32.
        col = new DataColumn("ctDecimalNumber", typeof(string));
        tbl.Columns.Add(col);

        col = new DataColumn("ctOldDecimalNumber", typeof(string));
        tbl.Columns.Add(col);

        col = new DataColumn("ctValueFrom", typeof(string));
        tbl.Columns.Add(col);

        col = new DataColumn("cctValueFrom", typeof(string));
        tbl.Columns.Add(col);

        col = new DataColumn("cctExpression", typeof(string));
        tbl.Columns.Add(col);

        col = new DataColumn("cctFieldType", typeof(string));
        tbl.Columns.Add(col);

        col = new DataColumn("cctTitle", typeof(string));
        tbl.Columns.Add(col);

        col = new DataColumn("ccCustompublic", typeof(string));
        tbl.Columns.Add(col);

        col = new DataColumn("ColOrder", typeof(int));
        tbl.Columns.Add(col);

        return tbl;
    }

    /// <summary>
    /// Maps a stored field type code to its display label. DTO, DTOProp and Custom share one label,
    /// and any unknown code falls back to the label used for String.
    /// </summary>
    private string GetFieldTypeString(string fieldType)
    {
        Hashtable htFieldType = new Hashtable();
        htFieldType.Add("String", ResourceHelper.GetResourceValue("Voucher", "Voucher8029"));
        htFieldType.Add("DateTime", ResourceHelper.GetResourceValue("Voucher", "Voucher8032"));
        htFieldType.Add("Decimal", ResourceHelper.GetResourceValue("Voucher", "Voucher8030"));
        htFieldType.Add("Int", ResourceHelper.GetResourceValue("Voucher", "Voucher8031"));
        htFieldType.Add("Enum", ResourceHelper.GetResourceValue("Voucher", "Voucher8037"));
        htFieldType.Add("DTO", ResourceHelper.GetResourceValue("Voucher", "Voucher8105"));
        htFieldType.Add("DTOProp", ResourceHelper.GetResourceValue("Voucher", "Voucher8105"));
        htFieldType.Add("Custom", ResourceHelper.GetResourceValue("Voucher", "Voucher8105"));
        htFieldType.Add("Bool", ResourceHelper.GetResourceValue("Voucher", "Voucher8033"));//自定义项为布尔类型时，物料类别里的选项表中数据填入布尔类型 
        if (htFieldType.ContainsKey(fieldType))
            return htFieldType[fieldType].ToString();
        else
            return ResourceHelper.GetResourceValue("Voucher", "Voucher8029");
    }

    /// <summary>
    /// Maps a value-source code to its display label; any unknown code falls back to the UserInput
    /// label.
    /// </summary>
    private string GetValueFromString(string valueFrom)
    {
        Hashtable htValueFrom = new Hashtable();
        htValueFrom.Add("UserInput", ResourceHelper.GetResourceValue("Voucher", "Voucher8026"));
        htValueFrom.Add("RefDTO", ResourceHelper.GetResourceValue("Voucher", "Voucher8011"));
        htValueFrom.Add("SysInfo", ResourceHelper.GetResourceValue("Voucher", "Voucher8088"));
        htValueFrom.Add("RefDTOProp", ResourceHelper.GetResourceValue("Voucher", "Voucher8104"));
        htValueFrom.Add("Enum", ResourceHelper.GetResourceValue("Voucher", "Voucher8027"));
        htValueFrom.Add("Function", ResourceHelper.GetResourceValue("Voucher", "Voucher8103"));
        htValueFrom.Add("Custom", ResourceHelper.GetResourceValue("Voucher", "Voucher8153"));
        if (htValueFrom.ContainsKey(valueFrom))
            return htValueFrom[valueFrom].ToString();
        else
            return ResourceHelper.GetResourceValue("Voucher", "Voucher8026");
    }

    /// <summary>
    /// Always returns an empty string, whatever tab name is passed.
    /// </summary>
    private string GetUseTab(string tabName)
    {
        return "";
    }

    /// <summary>
    /// Works out private and public counts from enabled functions. With Stock enabled and more than
    /// one function whose Value is "1", the result is 5 private and 0 public; with Stock enabled
    /// otherwise, 3 and 0. Without Stock, any enabled function gives 5 and 0. Otherwise the
    /// defaults are 0 private and 3 public.
    /// </summary>
    private void GetUserDefineItemCountByEnableFunction(out int priNum, out int pubNum)
    {
        priNum = 0;
        pubNum = 3;

        //加入对存货的判断,因为只有会计行业才有存货功能
        bool stockEnable = functionEnableService.IsEnable("Stock");
        // Counts every function record whose Value is exactly "1". When Stock is enabled it may be
        // among them.
        IList<AccInformationDTO> pubFunList = functionEnableService.FindList();

        int accountingFunctionCountIsEnable = 0;
        foreach (AccInformationDTO dto in pubFunList)
        {
            if (dto.Value == "1")
            {
                accountingFunctionCountIsEnable++;
            }
        }

        //如果启用，则允许设置5个
        if (stockEnable)
        {
            if (accountingFunctionCountIsEnable > 1)
            {
                priNum = 5;
                pubNum = 0;
                return;
            }
            else
            {
                //如果用户没有启用任何会计功能,则只能设置3个表头项目
                priNum = 3;
                pubNum = 0;
                return;
            }
        }
        else if (accountingFunctionCountIsEnable > 0)
        {
            priNum = 5;
            pubNum = 0;
        }
    }

    /// <summary>
    /// The Enterprise version always gets 3 private and 0 public. Other versions defer to the
    /// enabled-function rule.
    /// </summary>
    private void GetUserDefineItemCountByProductVersion(out int priNum, out int pubNum)
    {
        priNum = 0;
        pubNum = 3;

        VersionTypeEnum ver = user.VersionType;

        //简约版
        if (ver == VersionTypeEnum.Enterprise)
        {
            priNum = 3;

            pubNum = 0;

            return;
            
        }

        GetUserDefineItemCountByEnableFunction(out priNum, out pubNum);
    }

    /// <summary>
    /// 获取单据自定义项设置的自定义项数量
    /// </summary>
    /// <param name="isDetail">表体项目为true,表头项目为false</param>
    /// <param name="priNum">私有项目数量</param>
    /// <param name="pubNum">公有项目数量</param>
    private void GetUserDefineItemCountByVoucherStyle(bool isDetail, out int priNum, out int pubNum)
    {
        priNum = 0;
        pubNum = 3;

        int voucherStyle = voucherInfo.VoucherStyle;
        //单表头
        if (voucherStyle == 6)
        {
            GetUserDefineItemCountByProductVersion(out priNum, out pubNum);
        }
        else
        {
            //此处若只有是否为表体一个判断依据，那么在表体有多个表格的情况下就无法正确判断
            GetUserDefineItemCountByTableHead(isDetail, out priNum, out pubNum);
        }
    }

    /// <summary>
    /// 获取单据自定义项设置的自定义项数量(业务需求有一项为所有表头均为6项)
    /// </summary>
    /// <param name="isDetail">表体项目为true,表头项目为false</param>
    /// <param name="priNum"></param>
    /// <param name="pubNum"></param>
    private void GetUserDefineItemCountByTableHead(bool isDetail, out int priNum, out int pubNum)
    {
        // Detail tables get 4 private and 4 public, and headers get 6 and 6. The initial 0 and 3
        // are always overwritten.
        priNum = 0;
        pubNum = 3;

        if (isDetail)
        {
            priNum = 4;
            pubNum = 4;
        }
        else
        {
            priNum = 6;
            pubNum = 6;
        }
    }

    /// <summary>
    /// 根据单据数据结构信息和单据配置信息生成UDT的数据表
    /// </summary>
    /// <param name="voucherInfo"></param>
    /// <param name="dt"></param>
    /// <param name="bMingxi"></param>
    /// <returns></returns>
    private DataTable GetDataTable(VoucherInfo voucherInfo, IList<UserDefineItemInfo> items, DataTable dt, bool bMingxi)
    {
        #region 初始数据
        int priNum = 0;
        int pubNum = 0;

        // Only pubNum is used below: it caps which public items appear in the grid. Private items
        // are always listed.
        GetUserDefineItemCountByVoucherStyle(bMingxi, out priNum, out pubNum);

        foreach (UserDefineItemInfo item in items)
        {
            // Without CanEditPub, every item already in use is shown with Apply set. isApply later
            // reads this flag to block turning such items off.
            if (!CanEditPub && item.beUsed)
            {
                item.Apply = true;
            }

            DataRow row = dt.NewRow();
            int usekey = 0;
            // The item number is read from the end of the field name. Decimal names have a
            // 14-character prefix, so "PubUserDefDecm3" gives 3; other names use 13 characters, so
            // "PubUserDefNvc5" gives 5. A name whose suffix is not an integer throws.
            if (item.IsDecimal)
                usekey = Convert.ToInt32(item.FieldName.Substring(14));//PubUserDefDecm
            else
                usekey = Convert.ToInt32(item.FieldName.Substring(13));//PubUserDefNvc
            // Keeps private items and public items numbered up to pubNum. For a non-6 header,
            // pubNum is 6, so PubUserDefNvc6 is shown and PubUserDefNvc7 is left out.
            if ((!item.IsPublic) || usekey <= pubNum)
            {
                row["dpName"] = item.FieldName;

                row["dpTitle"] = item.OriginalTitle;
                row["dpFieldName"] = item.FieldName;
                row["ctValueFrom"] = item.ValueFrom;
                row["cctValueFrom"] = GetValueFromString(item.ValueFrom);

                row["ctFieldType"] = item.FieldType;
                row["cctFieldType"] = GetFieldTypeString(item.FieldType);
                // Items sourced from SysInfo show the DTO type label whatever their stored field
                // type.
                if (item.ValueFrom == "SysInfo")
                {
                    row["cctFieldType"] = GetFieldTypeString("DTO");
                }

                row["dpDefaultValue"] = item.DefaultValue;

                row["dpCustom_public"] = item.IsPublic;
                row["dpCustom_use"] = item.beUsed;
                
                row["Apply"] = item.Apply;//Apply为向导显示方式，不保存

                row["ctID"] = item.CtlID;
                row["ctTitle"] = item.Title;
                row["ctVisible"] = item.Visible;
                // Both flags are stored inverted for the checkbox columns, and GetUserDefineInfos
                // negates them again when saving.
                row["ctAllowNone"] = !item.AllowNone;
                row["ctEditReadOnly"] = !item.EditReadOnly;
                row["ctExpression"] = item.Expression;
                row["ctMaxLength"] = item.MaxLength;
                // The original length is copied so the client can compare an edited length with
                // the loaded one.
                row["ctOldMaxLength"] = item.MaxLength;
                row["ctEnumName"] = item.EnumName;
                row["ctRefDTOName"] = item.RefDTOName;
                row["ctRefLinkField"] = item.RefLinkField;

                row["rlIdToProperty"] = item.RefShowField;

                // The prompt column holds UserPrompt for items without an expression and
                // ExpressionTips for items with one.
                if (string.IsNullOrEmpty(item.Expression))
                {
                    row["ctUserPrompt"] = item.UserPrompt;
                }
                else
                {
                    row["ctUserPrompt"] = item.ExpressionTips;
                }

                // The displayed expression text turns each backslash-quote into a plain quote, so
                // a\"b becomes a"b. When neither branch applies, cctExpression stays DBNull.
                if (string.IsNullOrEmpty(item.Expression) && !string.IsNullOrEmpty(item.UserPrompt))
                {
                    row["cctExpression"] = item.UserPrompt.Replace("\\\"", "\"");
                }
                else if (!string.IsNullOrEmpty(item.ExpressionTips))
                {
                    row["cctExpression"] = item.ExpressionTips.Replace("\\\"", "\"");
                }

                row["ctUseVoucher"] = item.VoucherIDs;
                row["cctUseVoucher"] = item.VoucherNames;
                row["ctUseTab"] = item.TabPageName;
                row["cctUseTab"] = GetTabPageTitleByName(voucherInfo, item.TabPageName);
                row["ctUserDefID"] = item.ID.ToString();

                // Decimal places are filled only for Decimal fields and for decimal DTOProp
                // fields, so other rows leave both precision columns empty.
                if (item.FieldType == FieldType.Decimal.ToString() || 
                        (item.IsDecimal &&
                            item.FieldType == "DTOProp"))
                {
                    row["ctDecimalNumber"] = item.Precision.ToString();
                    row["ctOldDecimalNumber"] = item.Precision.ToString();
                }

                row["cctTitle"] = row["ctTitle"];
                row["ccCustompublic"] = item.IsPublic ? ResourceHelper.GetResourceValue("Voucher", "Voucher8117") : ResourceHelper.GetResourceValue("Voucher", "Voucher8118");
                row["ctRecordValue"] = item.RecordValue;

                dt.Rows.Add(row);
            }
        }
        #endregion

        return dt;
    }


    /// <summary>
    /// Returns the title of the first tab whose Name matches, ignoring case. It returns an empty
    /// string when voucherInfo is null or nothing matches.
    /// </summary>
    private string GetTabPageTitleByName(VoucherInfo voucherInfo, string tabPageName)
    {
        if (voucherInfo == null)
            return "";

        {
            foreach (TabInfo tab in voucherInfo.Tabs)
            {
                if (string.Compare(tabPageName, tab.Name, true) == 0)
                    return tab.Title;
            }
        }
        return "";
    }


    /// <summary>
    /// Chooses the DTO name to use on the paired voucher. tabType 1 always gives its main DTO.
    /// Otherwise the choices in order are a table named like tabName, then a non-sum "Table" with
    /// the same DTO, then the first non-sum "Table", and finally the main DTO.
    /// </summary>
    private string GetVoucherOtherDTOName(VoucherInfo voucher, string dtoName, string tabName, int tabType)
    {


        if (tabType == 1)
        {
            return voucher.DtoName;
        }

        foreach (TableInfo table in voucher.Tables)
        {
            if (tabName == table.Name)
            {
                return ((TableInfo)table).DtoName;
            }
        }

        //表体
        foreach (TableInfo table in voucher.Tables)
        {
            if (dtoName == ((TableInfo)table).DtoName && ((TableInfo)table).TableType == "Table" && !table.IsSumDetail)
            {
                return ((TableInfo)table).DtoName;
            }
        }


        foreach (TableInfo table in voucher.Tables)
        {
            if (((TableInfo)table).TableType == "Table" && !table.IsSumDetail)
            {
                return ((TableInfo)table).DtoName;
            }
        }

        return voucher.DtoName;
    }

    private void SaveUserDefineItems()
    {
        if (voucherInfo == null)
            return;

        VoucherInfo voucher2 = null;

        // Certain vouchers come in pairs whose settings are saved together. The paired VoucherInfo
        // is looked up by name, and voucher2 stays null for every other voucher.
        if (voucherInfo.DtoName == "PurchaseArrivalDTO")
        {
            if (voucherInfo.Name == "PuArrival")
            {
                voucher2 = vouService.getVoucherInfo("PurchaseArrivalPeriodStart");
            }
            else
            {
                voucher2 = vouService.getVoucherInfo("PuArrival");
            }
        }
        if (voucherInfo.DtoName == "SaleDeliveryDTO")
        {
            if (voucherInfo.Name == "SaleDelivery")
            {
                voucher2 = vouService.getVoucherInfo("OrigSaleDelivery");
            }
            else
            {
                voucher2 = vouService.getVoucherInfo("SaleDelivery");
            }
        }


        if (voucherInfo.Name == "PurchaseReceiveVoucher" || voucherInfo.Name == "PSPurchaseReceiveVoucher")
        {
            if (voucherInfo.Name == "PurchaseReceiveVoucher")
            {
                voucher2 = vouService.getVoucherInfo("PSPurchaseReceiveVoucher");
            }
            else
            {
                voucher2 = vouService.getVoucherInfo("PurchaseReceiveVoucher");
            }
        }


        if (voucherInfo.Name == "SaleDispatchVoucher" || voucherInfo.Name == "PSSaleDispatchVoucher")
        {
            if (voucherInfo.Name == "SaleDispatchVoucher")
            {
                voucher2 = vouService.getVoucherInfo("PSSaleDispatchVoucher");
            }
            else
            {
                voucher2 = vouService.getVoucherInfo("SaleDispatchVoucher");
            }
        }


        if (voucherInfo.Name == "GLReferenceDoc" || voucherInfo.Name == "GLDoc")
        {
            if (voucherInfo.Name == "GLDoc")
            {
                voucher2 = vouService.getVoucherInfo("GLReferenceDoc");
            }
            else
            {
                voucher2 = vouService.getVoucherInfo("GLDoc");
            }
        }

        // Only grids whose DataSource is a DataTable are saved. A grid whose DTO differs from the
        // voucher's main DTO is saved as type 2 (detail) and the main one as type 1.
        foreach (TongGrid grid in Grids)
        {

            DataTable dt = (DataTable)grid.DataSource;
            if (dt != null)
            {
                string dtoName = grid.Attributes["DtoName"].ToString();
                int itype = 1;
                if (dtoName != voucherInfo.DtoName)
                    itype = 2;
                bool isDtoPri1 = (grid.Attributes["TableIndex"] == "0");
                // Each grid's items go through userDefineService in grid order. The paired voucher
                // receives the same item list with its own mapped DTO name and the extra true
                // argument.
                IList<UserDefineItemInfo> infos = GetUserDefineInfos(dt, itype, isDtoPri1);

                userDefineService.SaveUserDefineItems(voucherInfo, dtoName, infos);
                //当只保存一张单据时 把相关单据保存一遍
                if (voucher2 != null)
                {
                    // Rebuilding from the same table gives the same rows, so this path only runs
                    // when the first conversion produced an empty or null list.
                    if (infos == null || infos.Count == 0)
                    {
                        infos = GetUserDefineInfos(dt, itype, isDtoPri1);
                    }

                    dtoName = GetVoucherOtherDTOName(voucher2, dtoName, grid.ID, itype);
                    userDefineService.SaveUserDefineItems(voucher2, dtoName, infos, true);
                }
            }
        }
        // Clears the service's current-session state only after every grid, including paired
        // saves, has been written.
        userDefineService.ClearCurSession();
    }

    /// <summary>
    /// Turns grid rows back into UserDefineItemInfo objects, reversing GetDataTable. Every row must
    /// have parseable boolean text in dpCustom_use, ctVisible, ctAllowNone, ctEditReadOnly and
    /// ctRecordValue, and a Guid in ctUserDefID; otherwise the parse throws and stops the save.
    /// </summary>
    public IList<UserDefineItemInfo> GetUserDefineInfos(DataTable dt, int itype, bool pub)
    {
        IList<UserDefineItemInfo> items = new List<UserDefineItemInfo>();

        foreach (DataRow row in dt.Rows)
        {
            UserDefineItemInfo item = new UserDefineItemInfo();

            item.Type = itype;
            item.FieldName = row["dpName"].ToString();
            item.OriginalTitle = row["dpTitle"].ToString();
            item.FieldType = row["ctFieldType"].ToString();

            // Reference, enum and custom types are stored as String, and the literal Chinese
            // labels for text and number are normalised to String and Decimal.
            if (item.FieldType == "DTO" || item.FieldType == "Enum" || item.FieldType == "Custom" || item.FieldType == "字符")
            {
                item.FieldType = "String";
            }
            if (item.FieldType == "数值")
            {
                item.FieldType = "Decimal";
            }
            if (item.FieldType == "DTOProp")
            {
                // For DTOProp the storage type comes from the field name. In "priuserdefdecm1",
                // the characters at 10–13 are "decm", giving Decimal, while anything else gives
                // String. Names shorter than 14 characters make Substring throw.
                if (item.FieldName.Substring(10, 4) == "decm")
                {
                    item.FieldType = "Decimal";
                }
                else
                {
                    item.FieldType = "String";
                }
            }
            item.ValueFrom = row["ctValueFrom"].ToString();
            item.DefaultValue = row["dpDefaultValue"].ToString();
            item.beUsed = Boolean.Parse(row["dpCustom_use"].ToString());
            item.CtlID = row["ctID"].ToString();
            item.Title = row["ctTitle"].ToString();
            item.Visible = Boolean.Parse(row["ctVisible"].ToString());
            item.AllowNone = !Boolean.Parse(row["ctAllowNone"].ToString());
            item.EditReadOnly = !Boolean.Parse(row["ctEditReadOnly"].ToString());
            item.MaxLength = (row["ctMaxLength"] == DBNull.Value) ? 0 : int.Parse(row["ctMaxLength"].ToString());
            // When either value-source column holds the literal manual-entry text, the enum,
            // reference and default settings are cleared. Otherwise they are copied from the row.
            if (row["ctValueFrom"].ToString() == "手工录入" || row["cctValueFrom"].ToString() == "手工录入")
            {
                item.EnumName = "";
                item.RefDTOName = "";
                item.RefShowField = "";
                item.RefLinkField = "";
                item.DefaultValue = "";//手工录入时过滤默认值
            }
            else
            {
                item.EnumName = row["ctEnumName"].ToString();
                item.RefDTOName = row["ctRefDTOName"].ToString();
                item.RefShowField = row["rlIdToProperty"].ToString();
                item.RefLinkField = row["ctRefLinkField"].ToString();
                item.DefaultValue = row["dpDefaultValue"].ToString();
            }
            //#1175  单据类别修改时，自定义项中的表单取值方式有时会错乱
            //BUG原因：UDT保存时，关联属性记录到数据库
            //修改内容：如果自定义项没使用则置空关联属性！！此时不影响向导中类型的保持，仅此项修改不会影响到其他表单显示UDT
            if (!item.beUsed)
            {
                item.RefLinkField = "";
            }
            item.ExpressionTips = row["cctExpression"].ToString();
            item.Expression = row["ctExpression"].ToString();
            // Only Function items keep an expression, while ExpressionTips is always kept from the
            // display column.
            if (item.ValueFrom != "Function")
            {
                item.Expression = "";
            }

            item.VoucherIDs = row["ctUseVoucher"].ToString();
            item.VoucherNames = row["cctUseVoucher"].ToString();
            item.TabPageName = row["ctUseTab"].ToString();
            item.ID = new Guid(row["ctUserDefID"].ToString());

            //顶置默认值为常用类型默认值中的一种, 向导界面上他们是锁定的, 不让用户修改 
            if (item.DefaultValue == "[%OperationPeriod%]")
            {
                item.EnumName = "OperationPeriod"; //会计月
            }

            if (item.DefaultValue == "[%Operator%]")
            {
                item.RefDTOName = "";  //操作员参照的是UserDTO, 不是员工
            }

            if (item.DefaultValue == "[%Clerk%]")
            {
                item.RefDTOName = "PersonDTO";   //员工默认值的参照是员工DTO
            }
            // For a Decimal field, the decimal places are added to the stored length. A length of
            // 10 with 2 places saves MaxLength 12, and GetDataTable later shows that stored 12 as
            // the length.
            if (item.FieldType == FieldType.Decimal.ToString() && row["ctDecimalNumber"].ToString() != "")
            {
                item.Precision = Convert.ToInt32(row["ctDecimalNumber"]);
                item.MaxLength += item.Precision;
            }
            item.RecordValue = Boolean.Parse(row["ctRecordValue"].ToString());

            items.Add(item);
        }
        return items;
    }
    #endregion

    #region 注册客户端脚本
    /// <summary>
    /// Emits one client script block with the grid client IDs joined by commas, for example 'a,b'
    /// after the trailing comma is removed. It also emits the first tab index, the voucher name and
    /// the two flags as JavaScript literals.
    /// </summary>
    private void RegisterScript()
    {
        string strScript = "<script language='javascript'> ";

        strScript += "GridNames=";
        if (Grids != null)
        {
            if (Grids.Count > 0)
            {
                strScript += "'";
                foreach (TongGrid grid in Grids)
                {
                    strScript += grid.ClientID + ",";
                }

                strScript = strScript.Remove(strScript.Length - 1) + "';";
            }
            else
                strScript += "'';";
        }
        else
            strScript += "'';";

        int itmp;
        // Anything that did not become a position in InitTongGrid, such as a tab name, an empty
        // string or the style-6 reset, is sent as "0".
        if (!int.TryParse(TabName, out itmp))
        {
            TabName = "0";
        }

        strScript += "FirstTabIndex='" + TabName + "';";
        strScript += "VoucherName='" + voucherInfo.Name + "';";
        strScript += "CanEditPub=" + CanEditPub.ToString().ToLower() + ";";
        strScript += "IsVoucher=" + IsVoucher.ToString().ToLower() + ";";
        strScript += "</script>";

        // The "prepare" key keeps the block from being added twice on the same page.
        if (!Page.ClientScript.IsClientScriptBlockRegistered("prepare"))
        {
            Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "prepare", strScript);
        }

    }
    #endregion


    /// <summary>
    /// Returns true only when the service reports the feature as used and at least one enabled
    /// function (Value "1") is something other than StdAccount, CS or DocPrint.
    /// </summary>
    private bool isUDAEnable()
    {
        bool bEnable = true;
        bEnable = myUDAService.IsUserDefineArticleUsed();
        if (bEnable)
        {
            bEnable = false;
            IList<AccInformationDTO> pubFunList = functionEnableService.FindList();
            foreach (AccInformationDTO dto in pubFunList)
            {
                if (dto.Value == "1" && dto.Name != "StdAccount" && dto.Name != "CS" && dto.Name != "DocPrint")
                {
                    bEnable = true;
                    break;
                }
            }
        }
        return bEnable;
    }

    /// <summary>
    /// Converts the JSON table posted by the client into a DataTable, passing "EditState" as the
    /// only entry in the converter's column-name list.
    /// </summary>
    private DataTable ConvertJSONObjectToDataTable(JavaScriptObject dtAjax)
    {
        List<string> list = new List<string>();
        list.Add("EditState");
        DataTable dt1 = Ufida.T.EAP.LANVAVIA.ConvertJSON.ConvertJSONObjectToDataTable(dtAjax, list);
        return dt1;
    }

    [AjaxMethod]
    public bool IsDateTime(string idDto, string fldName)
    {
        IUserDefineService userDefineService = ServiceFactory.getService(typeof(IUserDefineService)) as IUserDefineService;
        // An empty id is replaced by the all-zero Guid text before the service call.
        if (string.IsNullOrEmpty(idDto))
            idDto = "00000000-0000-0000-0000-000000000000";

        return userDefineService.IsDateTime(idDto, fldName);
    }

    /// <summary>
    /// Runs on a fresh page instance through AjaxPro, so it sets CanEditPub, user and voucherInfo
    /// itself before building rows. GetDataTable reads CanEditPub for the Apply flag and pubNum
    /// depends on voucherInfo.
    /// </summary>
    [AjaxMethod]
    public DataTable GetUserDefineItemData(string voucherName, string dtoName, string udtType, int canEditPub)
    {
        CanEditPub = (canEditPub == 1 ? true : false);

        user = (UserInfo)Session["UserInfo"];


        DataTable dtUserDefineItems = InitDataTable();
        htUserDefineItems.Clear();
        // Loads the public items under key Type + "_" + FieldName; a later item with the same key
        // replaces the earlier one.
        IList<UserDefineItemInfo> infos = userDefineService.GetPubUserDefineItems(-1);
        foreach (UserDefineItemInfo item in infos)
        {
            htUserDefineItems[item.Type + "_" + item.FieldName] = item;
        }
        voucherInfo = VoucherHelper.getVoucherInfo(voucherName);
        IList<UserDefineItemInfo> items = userDefineService.GetUserDefineItems(voucherInfo, dtoName);

        // Only "TableInfo" grids count as detail tables, which changes the public-item limit in
        // GetDataTable.
        bool bMingxi = (udtType == "TableInfo");
        dtUserDefineItems = GetDataTable(voucherInfo, items, dtUserDefineItems, bMingxi);

        // Rows for unused items lose their use-voucher values, and also their tab values when the
        // voucher allows multiple tabs.
        for (int i = 0; i < dtUserDefineItems.Rows.Count; i++)
        {
            bool b = Convert.ToBoolean(dtUserDefineItems.Rows[i]["dpCustom_use"]);
            if (!b)
            {
                dtUserDefineItems.Rows[i]["cctUseVoucher"] = "";
                dtUserDefineItems.Rows[i]["ctUseVoucher"] = "";

                //不适用时页签名称清空
                if (voucherInfo.IsAllowUDIForMultiTabs)
                {
                    dtUserDefineItems.Rows[i]["cctUseTab"] = "";
                    dtUserDefineItems.Rows[i]["ctUseTab"] = "";
                }
            }
        }

        return dtUserDefineItems;
    }

    /// <summary>
  /// 判断是否变更后可直接提交不用进入模版设计器
  /// </summary>
  /// <param name="dt"></param>
  /// <param name="voucherName"></param>
  /// <param name="dtoName"></param>
  /// <param name="udtType"></param>
  /// <param name="canEditPub"></param>
  /// <returns></returns>
    private bool isApply(DataTable dt,string voucherName, string dtoName, string udtType, int canEditPub)
    {
        bool isApply = false;
        bool isSomeDoNotUse = false;
        foreach (DataRow row in dt.Rows)
        {
            if(!Convert.ToBoolean(row["dpCustom_use"]))//只要有一个不使用则继续往下运行（1个也不使用则不做任何判断，直接保存）
            {
                isSomeDoNotUse = true;
                break;
            }
                 
        }
        if (!isSomeDoNotUse) return false;
        //从数据库获取
        DataTable dtDataBase = GetUserDefineItemData(voucherName, dtoName, udtType, canEditPub);
        
        foreach (DataRow row in dt.Rows)
        {
            if (!Convert.ToBoolean(row["dpCustom_use"]))
            {
                string fieldName = row["dpFieldName"].ToString();
                // Single quotes in the field name are doubled for the Select filter, so O'Name
                // becomes O''Name. A field with no stored row makes [0] throw, and the caller
                // reports that as result 1.
                isApply = Convert.ToBoolean(dtDataBase.Select("dpFieldName='" + fieldName.Replace("'", "''") + "'")[0]["Apply"]);
                if (isApply)//只要有一个也可返回是
                {
                    break;
                }
            }
        }
        return isApply;
    }

    /// <summary>
    /// Saves one grid posted from the client. It returns 0 on success or when the voucher is
    /// unknown, 2 when isApply blocks the change, and 1 after any exception has been handled.
    /// </summary>
    [AjaxMethod]
    public int SaveUserDefineIteData(string voucherName, string dtoName, string tabName, string udtType, int canEditPub, string tableIndex, JavaScriptObject dtAjax)
    {
        try
        {
            // 提取变化后的数据
            voucherInfo = VoucherHelper.getVoucherInfo(voucherName);
            if (voucherInfo == null)
                return 0;

            // Uses the same voucher pairing as SaveUserDefineItems, so both save paths keep the
            // partner voucher in step.
            VoucherInfo voucher2 = null;
            if (voucherInfo.DtoName == "PurchaseArrivalDTO")
            {
                if (voucherInfo.Name == "PuArrival")
                {
                    voucher2 = vouService.getVoucherInfo("PurchaseArrivalPeriodStart");
                }
                else
                {
                    voucher2 = vouService.getVoucherInfo("PuArrival");
                }
            }
            if (voucherInfo.DtoName == "SaleDeliveryDTO")
            {
                if (voucherInfo.Name == "SaleDelivery")
                {
                    voucher2 = vouService.getVoucherInfo("OrigSaleDelivery");
                }
                else
                {
                    voucher2 = vouService.getVoucherInfo("SaleDelivery");
                }
            }

            if (voucherInfo.Name == "PurchaseReceiveVoucher" || voucherInfo.Name == "PSPurchaseReceiveVoucher")
            {
                if (voucherInfo.Name == "PurchaseReceiveVoucher")
                {
                    voucher2 = vouService.getVoucherInfo("PSPurchaseReceiveVoucher");
                }
                else
                {
                    voucher2 = vouService.getVoucherInfo("PurchaseReceiveVoucher");
                }
            }

            if (voucherInfo.Name == "SaleDispatchVoucher" || voucherInfo.Name == "PSSaleDispatchVoucher")
            {
                if (voucherInfo.Name == "SaleDispatchVoucher")
                {
                    voucher2 = vouService.getVoucherInfo("PSSaleDispatchVoucher");
                }
                else
                {
                    voucher2 = vouService.getVoucherInfo("SaleDispatchVoucher");
                }
            }

            if (voucherInfo.Name == "GLReferenceDoc" || voucherInfo.Name == "GLDoc")
            {
                if (voucherInfo.Name == "GLDoc")
                {
                    voucher2 = vouService.getVoucherInfo("GLReferenceDoc");
                }
                else
                {
                    voucher2 = vouService.getVoucherInfo("GLDoc");
                }
            }

            DataTable dt1 = ConvertJSONObjectToDataTable(dtAjax);

            // Detail grids ("TableInfo") are saved as type 2 and the header as type 1.
            int itype = (udtType == "TableInfo") ? 2 : 1;
            bool isDtoPri = false;

            // 工业供应链单据的明细1、明细2是表体自定义项,但范围指派的时候是表头，导致了视图中只显示明细1的默认自定义项，不能显示明细2的默认自定义项。
            if (voucherInfo.Name.Equals("ManufactureOrder", StringComparison.CurrentCultureIgnoreCase))
            {
                isDtoPri = (tableIndex == "0" || tableIndex == "1") ? true : false;
            }
            else
            {
                isDtoPri = (tableIndex == "0") ? true : false;
            }
            //保存数据之前先判断布尔型未使用情形下是否已设置可用
            if (isApply(dt1, voucherName, dtoName, udtType, canEditPub))
            { 
                return 2;
            }
            // The list is built only after the isApply check has passed, so a blocked request
            // writes nothing.
            IList<UserDefineItemInfo> infos = GetUserDefineInfos(dt1, itype, isDtoPri);

            userDefineService.SaveUserDefineItems(voucherInfo, dtoName, infos);

            if (voucher2 != null)
            {
                if (infos == null || infos.Count == 0)
                {
                    infos = GetUserDefineInfos(dt1, itype, isDtoPri);
                }
                // The client supplies tabName, which GetVoucherOtherDTOName matches against the
                // paired voucher's table names.
                dtoName = GetVoucherOtherDTOName(voucher2, dtoName, tabName, itype);
                userDefineService.SaveUserDefineItems(voucher2, dtoName, infos, true);
            }

            userDefineService.ClearCurSession();


            // The cache refresh and log entry follow a successful save, using the same style-based
            // log codes as btnSave_Click.
            VoucherHelper.Refresh();

            IOperationLogService myOperationLogService = (IOperationLogService)ServiceFactory.getService(typeof(IOperationLogService));
            if (voucherInfo.VoucherStyle != 6)
            {
                myOperationLogService.AddLog(BringType.Right, "SYS", "SYS0704", voucherInfo.Title + ResourceHelper.GetResourceValue("Voucher", "Voucher8048"), Status.Success, "",
                    ResourceHelper.GetResourceValue("Voucher", "Voucher8048") + voucherInfo.Title);
            }
            else
            {
                myOperationLogService.AddLog(BringType.Right, "SYS", "SYS0803", voucherInfo.Title + ResourceHelper.GetResourceValue("Voucher", "Voucher8048"), Status.Success, "",
                    ResourceHelper.GetResourceValue("Voucher", "Voucher8048") + voucherInfo.Title);
            }
            return 0;
        }
        catch(Exception ex)
        {
            ExceptionHandlerFactory.GetExceptionHandler(ex).Handle(this);
            return 1;
        }
        
    }

}
