/*
 * Runs a popup reference-selection panel for ASP.NET WebForms. It reads options from URL
 * parameters through PowerRequest, loads the data source's reference-set row, binds a paged grid,
 * builds a quick-search field list and passes the resulting state to client script as registered
 * arrays. Page_Load runs a fixed order: cover checkbox, user check, InitParameters (which may call
 * LoadEapRefSet), tree-mode choice, BindData, HandleButtons, root caption lookup, then
 * RegisterScript, which emits values the earlier steps computed. The browser then calls the
 * AjaxPro methods to expand tree nodes, fetch grid pages, store column width and order per user,
 * and read or set a session flag. A session entry keyed by "RefCurrentStock" plus the user name
 * carries the custom SQL from InitParameters to later GetCategoryData calls.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Ufida.T.EAP.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.DataStruct.Context;

using Ufida.T.EAP.Business.Service.RefSet;
using Ufida.T.EAP.Business.Service.ExtendPropertyValue;
using Ufida.T.EAP.Business.Service.DynamicFunction;
using Ufida.T.EAP.Business.Service.EnumSet;

using Ufida.T.EAP.Interface.Logger;

using Ufida.T.LANVAVIA.Base;
using Ufida.T.EAP.LANVAVIA.Base;
using Ufida.T.LANVAVIA.ExceptionHandler;

using Smart.Web.UI.WebControls.Util;
using Smart.Web.UI.WebControls;
using System.Data;
using AjaxPro;
using System.Web.Profile;
using System.Web;
using Ufida.T.LANVAVIA.XmlHelper;

using System.Xml.Serialization;
using System.IO;
using Ufida.T.LANVAVIA.Web.Comm;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.WebControls.Grid;
using Ufida.T.BAP.Web.Base;
using Ufida.T.EAP.WebControls;
using Ufida.T.EAP.LANVAVIA.Web;


/// <summary>
/// The AjaxPro namespace attribute sets the client-side name under which the [AjaxMethod] members
/// of this control are exposed once Page_Load registers the type.
/// </summary>
[AjaxNamespace("CommonPage_RefDataSelect")]
public class CommonPage_RefDataSelect : System.Web.UI.UserControl
{
    #region 页面控件
    protected RefComboBox dpSearchColumnName;
    protected System.Web.UI.WebControls.CheckBox cbDisabled;
    protected HtmlTableCell tdDisabled;
    protected System.Web.UI.WebControls.Button btnSearch;
    protected System.Web.UI.WebControls.Button btnAdd;
    protected System.Web.UI.WebControls.Button btnEdit;
    protected System.Web.UI.WebControls.Button btnColumnSet;
    protected HtmlTable tbTreeContainer;
    protected HtmlTableCell tdTree;
    protected HtmlImage imgSplit;
    protected TongGrid sgRefSelect;
    protected HtmlGenericControl divPageItem;
    protected System.Web.UI.WebControls.CheckBox cbCover1;
    protected HtmlTableCell tdContinueSelectLeftSpace;
    protected System.Web.UI.WebControls.Button btnAllLoad;
    protected System.Web.UI.WebControls.Button btnSelect;
    protected HtmlTableCell tdContinueSelect;
    protected System.Web.UI.WebControls.Button btnOK;
    protected System.Web.UI.WebControls.Button btnCancel;
    protected HtmlTableCell tdButtonOKCancelSpace;
    protected HtmlTable tbButtons;
    protected DropDownComboList dropDownComboList1;
    #endregion

    #region 创建服务对象
    /// <summary>
    /// Each control instance resolves its three service interfaces from the service factory when it
    /// is constructed, and all data access in this class goes through these fields.
    /// </summary>
    IColumnSetService columnSetService = (IColumnSetService)Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IColumnSetService));
    IRefSetService refSetService = (IRefSetService)Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IRefSetService));
    IEnumService enumService = (IEnumService)Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IEnumService)); 
    #endregion

    #region 定义变量
    /// <summary>
    /// 初始化显示查询字段列表为默认值
    /// </summary>
    string DefaultSearchFields = "shorthand#CODE#NAME";
    /// <summary>
    /// Total row count reported by whichever bind ran, BindTreeBySql or BindGrid; RegisterScript
    /// sends it to the client, so it stays 0 if neither bind sets it.
    /// </summary>
    int TotalCount = 0;
    /// <summary>
    /// Fallback page size used when the URL has no PageSize value; the PageSize getter overwrites
    /// it whenever a URL value is parsed.
    /// </summary>
    private int pageSize = 22;
    protected string pSkinPath = "ufida";
    /// <summary>
    /// Text of the RefDefinedSearch parameter; when it is non-empty, BindTreeBySql queries without
    /// the default search fields and text.
    /// </summary>
    string RefDefinedSearch;
    /// <summary>
    /// Tri-state taken from refPopCover in Page_Load: true or false when the parameter says so,
    /// null for any other value.
    /// </summary>
    private bool? blcover = null;
    /// <summary>
    /// DisplayType from the reference-set row, or -1 when LoadEapRefSet finds none; a value of 1
    /// selects the tree-list layout even when refDisplayMode does not.
    /// </summary>
    private int intDisplay = -1;
    /// <summary>
    /// Tree root caption, filled through the out parameter of the tree service calls in Page_Load
    /// and emitted as the last ArrRefSetData entry.
    /// </summary>
    private string stsRootName = "";
    /// <summary>
    /// 数据字段Key
    /// </summary>
    string RefDataSourceKey;
    /// <summary>
    /// 自定义SQL语句
    /// </summary>
    string RefDataSourceSql;
    /// <summary>
    /// 条件表达式
    /// </summary>
    string RefWhere;
    /// <summary>
    /// 必选显示字段
    /// </summary>
    string RefMustShowField;
    /// <summary>
    /// 当前查询值
    /// </summary>
    string RefText;
    /// <summary>
    /// 参照显示模式
    /// </summary>
    string RefDisplayMode;
    /// <summary>
    /// 参照标题
    /// </summary>
    string RefPageTitle;
    /// <summary>
    /// 快速定位字段，逗号隔开
    /// </summary>
    string RefPopScreenSearchFields;
    /// <summary>
    /// 显示停用的
    /// </summary>
    bool RefPopDisplayIncludeStop;
    /// <summary>
    /// 仅显示末级
    /// </summary>
    bool RefPopOnlyDisplayEndNode;
    /// <summary>
    /// 中级节点作为业务节点处理
    /// </summary>
    bool RefPopMidNodeAsOpe;
    /// <summary>
    /// 多选
    /// </summary>
    bool RefIsMultiMode;
    /// <summary>
    /// 显示【新增】按钮
    /// </summary>
    bool RefAddButtonVisible;
    /// <summary>
    /// 新增参数
    /// </summary>
    string RefAddParam;
    /// <summary>
    /// 显示【编辑】按钮
    /// </summary>
    bool RefEditButtonVisible;
    /// <summary>
    /// 显示【连续选择】按钮
    /// </summary>
    bool RefContinuumSelectButtonVisible;
    /// <summary>
    /// 显示类别树面板
    /// </summary>
    bool RefCategoryTreeVisible;
    /// <summary>
    /// 返回值格式为XML格式
    /// </summary>
    bool RefPopXml;
    /// <summary>
    /// 是否自动关闭页面
    /// </summary>
    bool RefPopAutoClose;
    /// <summary>
    /// Business code passed to the column-set, grid and search-column lookups and emitted, escaped,
    /// to client script.
    /// </summary>
    string RefBussCode;
    /// <summary>
    /// Limit from refMaxCount, 10000 by default; in this class it is only passed on to client
    /// script.
    /// </summary>
    int RefMaxCount;
    /// <summary>
    /// When non-empty, InitParameters loads the reference set even if custom SQL is given and
    /// stores that SQL in session; BindData and BindFilter also branch on it.
    /// </summary>
    string LoadEapRefData;
    /// <summary>
    /// 横向显示的其他栏目，以&分隔列字段间，以逗号分隔同列显示字段
    /// </summary>
    string RefShowField;
    string menuCode;
    /// <summary>
    /// Comma-separated column names that SetGridStyle turns into editable numeric columns; when
    /// empty the whole grid is read-only.
    /// </summary>
    string RefCanEditColumn;

    /// <summary>
    /// Column-set solution name from the SolutionName column; BindGrid uses it to pick special
    /// search-text formats and a fixed page size.
    /// </summary>
    string strColumnSetKey;
    /// <summary>
    /// These category and archive fields come from the first reference-set row read by
    /// LoadEapRefSet and stay null when that method is skipped or finds no row; strCategoryTree is
    /// a comma list of tree tables.
    /// </summary>
    string strCategoryData;
    string strCategoryTree;
    string strBaseArchiveUrl;
    string strDataSourceName;
    /// <summary>
    /// Tree mode chosen in Page_Load: "1.S" for a single tree, "1.D" for several trees, "3" for
    /// grid only; it goes to the grid service and to client script.
    /// </summary>
    string strMode;
    /// <summary>
    /// Set from ColumnSetHelp.SetGridColumns in BindGrid; when true, BindFilter builds the search
    /// list from column settings instead of a fixed Code/Name pair.
    /// </summary>
    bool blnAddedColumn = false;
    /// <summary>
    /// Left (Tables[0]) and right (Tables[1]) tables of the last tree data set; each tree Ajax call
    /// reloads them rather than reusing a previous request's data.
    /// </summary>
    DataTable dtLeftTreeData;
    DataTable dtRightTreeData;
    /// <summary>
    /// Typed shortcuts to the profile and application object of the current request context.
    /// </summary>
    protected DefaultProfile Profile { get { return (DefaultProfile)this.Context.Profile; } }
    protected HttpApplication ApplicationInstance { get { return this.Context.ApplicationInstance; } }
    /// <summary>
    /// 标准PageSize取值优先级：当前URL参数 - 模式中指定的值 OR 系统默认PageSize
    /// </summary>
    public int PageSize
    {
        // The URL value wins over the stored field and is written back into it, e.g. PageSize=30
        // returns 30 and sets pageSize to 30; a non-numeric value makes Int32.Parse throw.
        get
        {
            if (TQueryString("PageSize") + string.Empty != string.Empty)
                return pageSize = Int32.Parse(TQueryString("PageSize"));
            else
                return pageSize;
        }
    }

    /// <summary>
    /// Stricter than CheckUser: the session user must also have a non-empty user name, otherwise
    /// SessionException is thrown, including inside every Ajax method that uses it.
    /// </summary>
    private string CurrentUserID
    {
        get
        {
            UserInfo user = (UserInfo)System.Web.HttpContext.Current.Session["UserInfo"];
            if (user != null && !string.IsNullOrEmpty(user.UserName))
            {
                return user.UserName;
            }
            throw new SessionException();
        }
    }
    #endregion

    #region 获取Url参数值
    /// <summary>
    /// URL parameters are read through PowerRequest with this page; only the presence test for
    /// refEditButtonVisible in InitParameters reads Request.QueryString directly.
    /// </summary>
    private string TQueryString(string strQueryString)
    {
        return PowerRequest.QueryString(this.Page, strQueryString);
    }

    /// <summary>
    /// A missing or empty value returns the default; other text goes to Convert.ToBoolean, which
    /// accepts "true" or "false" in any case and throws a FormatException for text such as "1".
    /// </summary>
    private bool TQueryStringBool(string strQueryString, bool defaultValue)
    {
        string strBool = PowerRequest.QueryString(Page, strQueryString);
        if (string.IsNullOrEmpty(strBool))
            return defaultValue;
        return Convert.ToBoolean(strBool);
    }

    /// <summary>
    /// Same pattern for integers: empty gives the default, "50" gives 50, and non-numeric text
    /// makes Convert.ToInt32 throw.
    /// </summary>
    private int TQueryStringInt(string strQueryString, int defaultValue)
    {
        string strInt = PowerRequest.QueryString(Page, strQueryString);
        if (string.IsNullOrEmpty(strInt))
            return defaultValue;
        return Convert.ToInt32(strInt);
    }
    /// <summary>
    /// Of these values only TreeList is compared in this class: a refDisplayMode equal to its name,
    /// ignoring case, selects the tree-list layout.
    /// </summary>
    public enum DisplayMode
    {
        PleaseSelectMode,
        TreeList,
        Tree,
        List
    }


    /// <summary>
    ///该方法处理几个历史遗留问题，比如：参数传入SoApplyDTO ，null，然后 以逗号结尾等！
    /// </summary>
    /// <param name="str"></param>
    /// <returns></returns>
    private string ProcessString(string str)
    {
        if (string.IsNullOrEmpty(str))
            return "";

        // The literal text "null" in any letter case is treated like an empty value.
        if (str.Equals("null", StringComparison.OrdinalIgnoreCase))
            return "";

        // Only trailing commas are removed, e.g. "A,B,," becomes "A,B"; commas inside the text
        // stay.
        if (str.IndexOf(",") != -1)
            str = str.TrimEnd(',');

        return str;
    }

    #endregion

    #region AjaxPro方法：5.1.1.1.	根据EnumSet名称获取相应EnumItem值
    /// <summary>
    /// 5.1.1.1.	根据EnumSet名称获取相应EnumItem值
    /// </summary>
    /// <param name="name"></param>
    /// <returns></returns>
    [AjaxMethod]
    public IList<string> GetEnumByName(string name)
    {
        // Returns only the item names, in the order the enum object holds them; item ids are not
        // included.
        IList<string> enumlist = new List<string>();
        EnumObj enumobj = enumService.getEnumByName(name);
        for (int i = 0; i < enumobj.Items.Count; i++)
        {
            enumlist.Add(enumobj.Items[i].Name);
        }

        return enumlist;
    }
    #endregion

    #region 检查用户
    /// <summary>
    /// Only checks that a UserInfo object is in session; Page_Load calls it before InitParameters
    /// so a missing session fails before any parameter or data work.
    /// </summary>
    private void CheckUser()
    {
        UserInfo user = (UserInfo)Session["UserInfo"];
        if (user == null)
        {
            throw new SessionException();
        }
    } 
    #endregion

    #region 初始化参数
    private void InitParameters()
    {
        RefDataSourceSql = TQueryString("refDataSourceSql");
        // The data source key is URL-decoded and then normalised by ProcessString, so "null" or a
        // trailing comma do not reach the service lookups.
        RefDataSourceKey = ProcessString(Server.UrlDecode(TQueryString("refDataSource")));
        RefMustShowField = TQueryString("refMustShowField");
        // The text is decoded once as a test: if the decoded form contains '%', the raw parameter
        // is kept undecoded, otherwise the decoded form is used; both then pass through
        // ProcessString.
        if (Server.UrlDecode(TQueryString("refText")).Contains("%"))
        {
            RefText = ProcessString(TQueryString("refText"));
        }
        else
        {
            RefText = ProcessString(Server.UrlDecode(TQueryString("refText")));
        }

        RefWhere = TQueryString("refWhere");
        RefDisplayMode = Server.UrlDecode(TQueryString("refDisplayMode"));
        RefPopScreenSearchFields = TQueryString("refPopScreenSearchFields");
        RefDefinedSearch = TQueryString("RefDefinedSearch");
        RefPopDisplayIncludeStop = TQueryStringBool("refPopDisplayIncludeStop", false);
        // Defaults to true, but the RefMarketingOrganDTO key turns it off whatever the URL says.
        RefPopOnlyDisplayEndNode = TQueryStringBool("RefPopOnlyDisplayEndNode", true);
        if (RefDataSourceKey == "RefMarketingOrganDTO")
        {
            RefPopOnlyDisplayEndNode = false;
        }
        RefPopMidNodeAsOpe = TQueryStringBool("refPopMidNodeAsOpe", false);
        RefIsMultiMode = TQueryStringBool("refIsMultiMode", true);
        RefAddButtonVisible = TQueryStringBool("refAddButtonVisible", true);
        RefAddParam = TQueryString("refAddParam");
        RefEditButtonVisible = TQueryStringBool("refEditButtonVisible", false);
        // Tests whether the key is present at all: when refEditButtonVisible is absent and the add
        // button is shown, editing is enabled as well; an explicit "false" keeps it off.
        if (Request.QueryString["refEditButtonVisible"] == null && RefAddButtonVisible)
        {
            RefEditButtonVisible = true;
        }
        RefContinuumSelectButtonVisible = TQueryStringBool("refContinuumSelectButtonVisible", true);
        RefCategoryTreeVisible = TQueryStringBool("refCategoryTreeVisible", true);
        RefPopXml = TQueryStringBool("refPopXml", false);
        RefPopAutoClose = TQueryStringBool("refPopAutoClose", true);
        RefBussCode = TQueryString("refBussCode");
        RefMaxCount = TQueryStringInt("refMaxCount", 10000);
        RefCanEditColumn = TQueryString("RefCanEditColumn");
        LoadEapRefData = TQueryString("LoadEapRefData");
        RefShowField = TQueryString("refShowField");
        menuCode = TQueryString("menuCode");

        // Loads the reference-set configuration when LoadEapRefData is given or the custom SQL
        // equals the empty string; it must run before Page_Load chooses the tree mode, which reads
        // strCategoryTree and intDisplay.
        if ((LoadEapRefData + string.Empty != string.Empty) || RefDataSourceSql == string.Empty)
        {
            LoadEapRefSet();
        }
        //当前查询值只有初始化的时候生效!
        if (this.Page.IsPostBack)
        {
            // On post-back the URL search text is dropped, so BindGrid and RegisterScript work
            // with "" instead.
            RefText = "";
        }
        if (LoadEapRefData + string.Empty != string.Empty)
        {
            // Stores the custom SQL under a per-user session key that GetCategoryData reads back
            // for CurrentStockDTO requests; CurrentUserID throws here if the session user has no
            // name.
            Session["RefCurrentStock" + CurrentUserID] = RefDataSourceSql;
        }

    }
    #endregion

    #region Page_Load
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            // Registers the control stylesheets on the page through a new BasePage helper before
            // any binding happens.
            BasePage basePage = new BasePage();
            basePage.RegCtlCss(Page);

            // Only the exact texts "true" and "false", compared in lower case, show cbCover1
            // checked or unchecked; any other value, including an empty one, hides it and leaves
            // blcover null.
            string strBlcover = TQueryString("refPopCover").ToLower();
            if (strBlcover == "true")
            {
                blcover = true;
                cbCover1.Style.Add("display", "");
                cbCover1.Checked = true;
            }
            else if (strBlcover == "false")
            {
                blcover = false;
                cbCover1.Style.Add("display", "");
                cbCover1.Checked = false;
            }
            else
            {
                blcover = null;
                cbCover1.Style.Add("display", "none");
                cbCover1.Checked = false;
            }
            CheckUser();        //检查当前用户
            //获取URL参数，并设置相应属性！
            InitParameters();
            //1首先判断是否满足展示的条件
            if (string.Equals(RefDisplayMode, DisplayMode.TreeList.ToString(), StringComparison.CurrentCultureIgnoreCase) || intDisplay == 1)
            {

                // Tree-list mode splits on the comma list, e.g. "AccountTypeDTO,AccountDTO" gives
                // "1.D" and a single table name gives "1.S"; every other display mode gives "3".
                if (strCategoryTree.IndexOf(",") == -1)
                {
                    //左侧树面板单Tree
                    strMode = "1.S";

                }
                else
                {
                    //左侧树面板多Tree
                    strMode = "1.D";
                }
            }
            else
            {
                strMode = "3";
            }

            // Registration makes the AjaxMethod members of this type callable from the browser and
            // is repeated on each page load.
            AjaxPro.Utility.RegisterTypeForAjaxNonDefaultScript(this.GetType());//注册当前页面的AjaxPro方法
            // BindData must precede RegisterScript, which emits PageCount, TotalCount and
            // blnAddedColumn set during binding and reads tdTree visibility that HideTreeView may
            // have changed.
            BindData();     //绑定列数据的方法
            HandleButtons();
            //2提取左侧树形数据
            if (strMode != "3")
            {
                if (strMode == "1.S")
                {
                    // In single-tree mode the out parameter of this call supplies the root
                    // caption; when the service returns an empty caption a fixed default caption
                    // is used.
                    DataTable dt = this.refSetService.GetRefSelectListTreeTable(RefDataSourceKey, strCategoryTree, out stsRootName, RefWhere, "").DataTable;
                    if (stsRootName == "")
                    {
                        stsRootName = "类别";
                    }
                }
                else
                {
                    
                    // Multi-tree mode clears the caption first and lets the out parameter of the
                    // data-set call below fill it.
                    stsRootName = "";
                    // For the account tree pair, every ':' in RefWhere is replaced by a subquery
                    // prefix and a closing bracket is appended, e.g. "X:disabled=0" becomes
                    // "X:[AccountDTO].id in ( select ... where 1=1 and disabled=0 )".
                    if (strCategoryData == "AccountDTO" && strCategoryTree == "AccountTypeDTO,AccountDTO")
                    {
                        RefWhere = RefWhere.Replace(":", ":[AccountDTO].id in ( select AA_ParentAccount.idParent from AA_ParentAccount INNER JOIN [AA_Account] [AccountDTO] ON [AccountDTO].id=AA_ParentAccount.idSon  where  1=1 and ");
                        RefWhere += " )";
                    }
                    DataSet dsTreeNodes = refSetService.GetRefSelectListTreeDataSet(RefDataSourceKey, strCategoryData, strCategoryTree, out stsRootName, string.Empty, RefWhere);
                }
            }

            RegisterScript();        //页面加载时需要执行的脚本

            // Calculator insertion is deferred to LoadComplete, after the load steps above have
            // run.
            this.Page.LoadComplete += new EventHandler(Page_LoadComplete);

            #region 快速定位设置
            // The quick-search combo takes its items from BindFilter; DropDownPanelID ties it to
            // the client id of the drop-down list.
            dpSearchColumnName.EnumName = "ColumnSetEnumItems";
            dpSearchColumnName.DropDownPanelID = dropDownComboList1.ClientID;
            dpSearchColumnName.AllowAdd = false;
            dpSearchColumnName.AllowEdit = false;
            #endregion
        }
        catch (Exception ex)
        {
            // Any exception from the load sequence, including SessionException from the user
            // checks, is passed with the page to the handler the factory returns instead of
            // propagating.
            Ufida.T.LANVAVIA.Base.ExceptionHandler.ExceptionHandlerFactory.GetExceptionHandler(ex).Handle(this.Page);
        }
    }
    #endregion
    private void Page_LoadComplete(object sender, EventArgs e)
    {
        // Adds one Calculator with a fixed ID at the start of the form only when none is present,
        // so a second control on the same page doing the same adds no duplicate.
        if (Page.Form.FindControl("Calculator1") == null)
        {
            Calculator calc = new Calculator();
            calc.ID = "Calculator1";
            this.Page.Form.Controls.AddAt(0, calc);
        }
    }
    #region 绑定数据
    private void BindData()
    {
        // The custom-SQL bind is used only when refDataSourceSql is non-empty and LoadEapRefData
        // is null; all other cases, custom SQL with LoadEapRefData included, use BindGrid and
        // SetGridStyle.
        if (RefDataSourceSql != string.Empty && LoadEapRefData == null)
        {
            BindTreeBySql();
        }
        else
        {
            BindGrid();
            SetGridStyle();
        }
        // Hiding the tree depends only on refCategoryTreeVisible, not on which data path ran.
        if (!RefCategoryTreeVisible)
            HideTreeView();
        // BindFilter runs last because it reads blnAddedColumn and DefaultSearchFields, both of
        // which BindGrid may change.
        BindFilter();
    }
    private void BindTreeBySql()
    {
        UFTable refdata = null;
        if (RefDefinedSearch + string.Empty != string.Empty)
        {
            // The first page (0) of PageSize rows is fetched; without RefDefinedSearch the text is
            // the default fields plus the search value, e.g. RefText "A01" gives
            // "shorthand#CODE#NAME,A01".
            refdata = refSetService.GetDataFromCustomQueryClause(RefDataSourceSql, "", RefWhere, null, 0, PageSize, false, string.Empty);
        }
        else
        {
            refdata = refSetService.GetDataFromCustomQueryClause(RefDataSourceSql, DefaultSearchFields + "," + RefText, RefWhere, null, 0, PageSize, false, string.Empty);
        }

        // Page count, page size and total are taken as the service reports them for this query.
        sgRefSelect.PageCount = refdata.PagePara.TotalPageNum;
        sgRefSelect.PageSize = refdata.PagePara.PerPageSize;
        TotalCount = refdata.PagePara.TotalCount;
        sgRefSelect.DataSource = refdata.DataTable;
        sgRefSelect.DataBind();
    }
    /// <summary>
    /// Reads the reference-set row for the data source key; with no row, the string fields stay
    /// null and intDisplay stays -1.
    /// </summary>
    private void LoadEapRefSet()
    {
        UFTable dtRefSetTable = refSetService.GetRefSetTableByDataSourceKey(RefDataSourceKey, string.Empty);
        if (dtRefSetTable.Count > 0)
        {
            #region 处理树表名
            // In each column a DBNull or empty value becomes "" (or -1 for DisplayType); a
            // non-empty DisplayType goes through int.Parse.
            strDataSourceName = dtRefSetTable.DataTable.Rows[0]["DataSourceName"] + string.Empty != string.Empty ? dtRefSetTable.DataTable.Rows[0]["DataSourceName"].ToString() : "";
            strCategoryData = dtRefSetTable.DataTable.Rows[0]["CategoryData"] + string.Empty != string.Empty ? dtRefSetTable.DataTable.Rows[0]["CategoryData"].ToString() : "";
            strCategoryTree = dtRefSetTable.DataTable.Rows[0]["CategoryTree"] + string.Empty != string.Empty ? dtRefSetTable.DataTable.Rows[0]["CategoryTree"].ToString() : "";
            strColumnSetKey = dtRefSetTable.DataTable.Rows[0]["SolutionName"] + string.Empty != string.Empty ? dtRefSetTable.DataTable.Rows[0]["SolutionName"].ToString() : "";
            intDisplay = dtRefSetTable.DataTable.Rows[0]["DisplayType"] + string.Empty != string.Empty ? int.Parse(dtRefSetTable.DataTable.Rows[0]["DisplayType"].ToString()) : -1;
            strBaseArchiveUrl = dtRefSetTable.DataTable.Rows[0]["BaseArchiveUrl"] + string.Empty != string.Empty ? dtRefSetTable.DataTable.Rows[0]["BaseArchiveUrl"].ToString() : "";
            #endregion
        }

    }
    #endregion

    #region AjaxPro方法：加载树形结构数据 
    #region 解决需要查询末级数据
    /// <summary>
    /// 这段代码是用于解决需要查询末级数据
    /// </summary>

    [AjaxMethod]
    public List<TreeNodeInfo> LoadTreeNodes(string value, string vDataSourceKey, string vCategoryTree, string vWhere, string vstrMode, String strCategoryData)
    {

        List<TreeNodeInfo> treenodes = new List<TreeNodeInfo>();
        // RegisterScript sends RefWhere with single quotes turned into double quotes, so they are
        // turned back here before the where text reaches the service.
        vWhere = vWhere.Replace("\"", "'");
        // "root" asks for the first tree level; any other value is a node value from an earlier
        // call, such as "TableName:code" in multi-tree mode.
        if (value == "root")
        {
            treenodes = GetFrstLoadTreeNodes(vDataSourceKey, vCategoryTree, vWhere, vstrMode, strCategoryData);
        }
        else
        {
            return NowTreesNodes(vDataSourceKey, vCategoryTree, vWhere, vstrMode, value, strCategoryData);
        }
        return treenodes;
    }
    private List<TreeNodeInfo> NowTreesNodes(string refDataSourceKey, string strCategoryTree, string refWhere, string strMode,
            string nodevalue, string vCategoryData)
    {
        // A single tree passes the clicked node value on as the parent id to the service;
        // multi-tree mode scans the full data set for children.
        if (strMode == "1.S")
        {
            return GetSingleTreeFrist(refDataSourceKey, strCategoryTree, refWhere, nodevalue);
        }
        else
        {
            return GetNowNodeListWhithLevel(refDataSourceKey, vCategoryData, strCategoryTree, refWhere, nodevalue);
        }
    }

    /// <summary>
    /// 获取当前节点下的下级节点
    /// </summary>
    /// <param name="vCategoryData"></param>
    /// <param name="vCategoryTree"></param>
    /// <param name="vWhere"></param>
    /// <param name="parentid"></param>
    /// <returns></returns>
    private List<TreeNodeInfo> GetNowNodeListWhithLevel(string vDataSourceKey, string vCategoryData, string vCategoryTree, string vWhere, string parentid)
    {
        string strTreeTitle = "";
        // The whole tree data set is reloaded on every expand; nothing from earlier calls is
        // reused.
        DataSet ds = refSetService.GetRefSelectListTreeDataSet(vDataSourceKey, vCategoryData, vCategoryTree, out strTreeTitle, string.Empty, vWhere);
        dtLeftTreeData = ds.Tables[0];
        dtRightTreeData = ds.Tables[1];

        // A null or empty parent id becomes "".
        string nodeValue = (parentid + string.Empty != string.Empty) ? parentid.ToString() : "";//上级节点ID
        string strRefTCode = "";
        TreeNodeInfo tvnode = null;
        List<TreeNodeInfo> childnodelist = new List<TreeNodeInfo>();
        // Rows with an IdParent are children of another right-tree row; rows without one are
        // matched to a left-tree node through RelationCodeField.
        foreach (DataRow drRow in dtRightTreeData.Rows)
        {
            //右侧正常
            if (drRow.RowState != DataRowState.Deleted && drRow["IdParent"] + string.Empty != string.Empty)
            {
                if (nodeValue + string.Empty != string.Empty)
                {
                    //获取当前节点
                    string parentnode = "";
                    // The part after the first colon is the code to match, e.g.
                    // "InventoryDTO:0102" gives "0102"; a value with no colon after its first
                    // character leaves parentnode empty.
                    if (nodeValue.IndexOf(":") > 0)
                    {
                        parentnode = nodeValue.Split(':')[1];
                    }

                    // IdParent and node code are compared ignoring case.
                    if (string.Compare(drRow["IdParent"].ToString(), parentnode, true) == 0)
                    {
                        
                        string strValue = (drRow["Value"] + string.Empty != string.Empty) ? drRow["Value"].ToString() : "";
                        string strText = (drRow["Text"] + string.Empty != string.Empty) ? drRow["Text"].ToString() : "";
                        strRefTCode = drRow["TCode"].ToString();
                        string strIsEndNode = drRow["isEndNode"].ToString();

                        string strID = drRow["ID"].ToString();
                        // A non-empty TCode is put before the text, e.g. TCode "01" and text
                        // "Steel" give "01 Steel".
                        if (!string.IsNullOrEmpty(strRefTCode))
                        {
                            strText = strRefTCode + " " + strText;
                        }
                        // The value is prefixed with the right table's name, so expanding this
                        // node later is parsed by the same colon split above.
                        tvnode = CreateNode_AddTableNameToNodeText(strText, false, strValue, dtRightTreeData.TableName, strIsEndNode, strID);

                        tvnode.Attributes.Add("IsRightTree", "true");
                        // isEndNode "0" marks a node with children; any other value, empty
                        // included, makes it a leaf.
                        if (strIsEndNode == "0")
                        {
                            tvnode.IsLeaf = false;
                        }
                        else
                        {
                            tvnode.IsLeaf = true;
                        }
                        childnodelist.Add(tvnode);
                    }
                }
            }
            else//左侧树
            {
                string parentnode = drRow["IdParent"] + string.Empty;
                if (drRow.RowState != DataRowState.Deleted && drRow["RelationCodeField"] + string.Empty != string.Empty)
                {
                    // Right rows with no parent, or whose parent is not in the right table, hang
                    // under the expanded left node when their RelationCodeField matches its code.
                    if (parentnode == string.Empty || dtRightTreeData.Select(" ID = '" + parentnode + "'").Length == 0)
                    {
                        if (parentid + string.Empty != string.Empty)
                        {
                            //获取当前节点
                            string parentnode2 = parentid;
                            if (parentnode2.IndexOf(":") > 0)
                            {
                                parentnode2 = parentnode2.Split(':')[1];
                            }
                            // Braces are ignored on the row side, e.g. "{ABC}" matches node code
                            // "ABC"; both comparisons ignore case.
                            if (string.Compare(drRow["RelationCodeField"].ToString(), parentnode2, true) == 0
                                || string.Compare(drRow["RelationCodeField"].ToString().Replace("{", "").Replace("}", ""), parentnode2, true) == 0)
                            {
                                string strValue = (drRow["Value"] + string.Empty != string.Empty) ? drRow["Value"].ToString() : "";
                                string strText = (drRow["Text"] + string.Empty != string.Empty) ? drRow["Text"].ToString() : "";
                                strRefTCode = drRow["TCode"].ToString();
                                string strIsEndNode = drRow["isEndNode"].ToString();

                                string strID = drRow["ID"].ToString();
                                if (!string.IsNullOrEmpty(strRefTCode))
                                {
                                    strText = strRefTCode + " " + strText;
                                }
                                tvnode = CreateNode_AddTableNameToNodeText(strText, false, strValue, dtRightTreeData.TableName, strIsEndNode, strID);

                                tvnode.Attributes.Add("IsRightTree", "true");
                                if (strIsEndNode == "0")
                                {
                                    tvnode.IsLeaf = false;
                                }
                                else
                                {
                                    tvnode.IsLeaf = true;
                                }
                                childnodelist.Add(tvnode);
                            }
                        }
                    }
                }
            }
        }

        return childnodelist;
    }

    /// <summary>
    /// 构建树节点
    /// </summary>
    /// <param name="strName"></param>
    /// <param name="expanded"></param>
    /// <param name="strCode"></param>
    /// <param name="strTableName"></param>
    /// <param name="strIsEndNode"></param>
    /// <param name="strID"></param>
    /// <returns></returns>
    private TreeNodeInfo CreateNode_AddTableNameToNodeText(string strName, bool expanded, string strCode, string strTableName, string strIsEndNode, string strID)
    {
        // Builds a node whose value is table name, colon, trimmed code, e.g. table "InventoryDTO"
        // and code " 01 " give "InventoryDTO:01"; end-node flag and row id go into attributes for
        // client script.
        TreeNodeInfo node = new TreeNodeInfo();
        node.Text = strName;
        node.Value = strTableName + ":" + strCode.Trim();
        node.Attributes.Add("IsEndNode", strIsEndNode);
        node.Attributes.Add("ValueID", strID);
        return node;
    }
    /// <summary>
    /// 获取第一层节点！
    /// </summary>
    /// <param name="vCategoryData"></param>
    /// <param name="vCategoryTree"></param>
    /// <param name="vWhere"></param>
    /// <returns></returns>
    private List<TreeNodeInfo> GetFrstLoadTreeNodes(string vDataSourceKey, string vCategoryTree, string vWhere, string vstrMode, String vCategoryData)
    {
        // "1.S" loads the single tree with an empty parent id; any other mode loads the left tree
        // of the multi-tree data set.
        if (vstrMode == "1.S")
        {
            return GetSingleTreeFrist(vDataSourceKey, vCategoryTree, vWhere, "");
        }
        else
        {
            return GetMultiTreeFrist(vDataSourceKey, vCategoryData, vCategoryTree, vWhere);
        }
    }

    /// <summary>
    /// 获取描画单树时第一层节点!
    /// </summary>
    /// <param name="dskey"></param>
    /// <param name="ctree"></param>
    /// <param name="rwhere"></param>
    /// <returns></returns>
    private List<TreeNodeInfo> GetSingleTreeFrist(string dskey, string ctree, string rwhere, string id)
    {
        List<TreeNodeInfo> nodelist = new List<TreeNodeInfo>();
        string strTreeTitle = ""; //获取当前表的描述
        // For RefMarketingOrganDTO only the text after the first ':' of the where is kept, e.g.
        // "X:a=1" becomes "a=1".
        if (dskey == "RefMarketingOrganDTO")
        {
            rwhere = rwhere.Split(':')[1];

        }
        #region 生成父节点对应子节点
        // The id is "" for the first level and the clicked node value when expanding, so the
        // service returns that level's rows.
        DataTable dt = refSetService.GetRefSelectListTreeTable(dskey, ctree, out strTreeTitle, rwhere, id).DataTable;
        if (dt != null && dt.Rows.Count > 0)
        {
            foreach (DataRow dr in dt.Rows)
            {
                TreeNodeInfo treenode = new TreeNodeInfo();
                treenode.Text = dr["Text"].ToString();
                // Single-tree node values are the service's raw Value, without the table-name
                // prefix used in multi-tree mode.
                treenode.Value = dr["Value"].ToString();
                string strIsEndNode = dr["IsEndNode"].ToString();

                if (strIsEndNode == "0")
                {
                    treenode.IsLeaf = false;
                }
                else
                {
                    treenode.IsLeaf = true;
                }
                treenode.Attributes.Add("ValueID", dr["ID"].ToString());
                nodelist.Add(treenode);
            }
        }
        #endregion

        return nodelist;
    }

    private List<TreeNodeInfo> GetMultiTreeFrist(string vDataSourceKey, string vCategoryData, string vCategoryTree, string vWhere)
    {
        List<TreeNodeInfo> nodelist;
        string strTreeTitle = "";

        // Only the left tree is turned into nodes at the root; the right table is reloaded by
        // GetNowNodeListWhithLevel when a left node is expanded.
        DataSet ds = refSetService.GetRefSelectListTreeDataSet(vDataSourceKey, vCategoryData, vCategoryTree, out strTreeTitle, string.Empty, vWhere);
        dtLeftTreeData = ds.Tables[0];
        dtRightTreeData = ds.Tables[1];
        nodelist = GenerateTreeView(dtLeftTreeData, strTreeTitle, true);
        return nodelist;
    }

    private List<TreeNodeInfo> GenerateTreeView(DataTable dt, string strTreeTitle, bool blnAddData)
    {
        List<TreeNodeInfo> nodelist = new List<TreeNodeInfo>();
        TreeNodeInfo tn = null;
        string nodeValue = "";
        string strText = "";
        string strRefTCode = "";

        if (dt != null && dt.Rows.Count > 0)
        {
            foreach (DataRow dr in dt.Rows)
            {
                strText = dr["Text"] + string.Empty != string.Empty ? dr["Text"].ToString() : "";
                nodeValue = dr["Value"] + string.Empty != string.Empty ? dr["Value"].ToString() : "";

                strRefTCode = dr["TCode"].ToString();
                string strID = dr["ID"].ToString();
                if (!string.IsNullOrEmpty(strRefTCode))
                {
                    // As in the right tree, TCode is put before the text, and the result is
                    // trimmed below.
                    strText = strRefTCode + " " + strText;
                }
                tn = new TreeNodeInfo();
                tn.Text = strText.Trim();
                // The value carries the left table's name, e.g. "AccountTypeDTO:5", which
                // GetNowNodeListWhithLevel later splits at the colon.
                tn.Value = dt.TableName + ":" + nodeValue.Trim();

                // Left nodes are all marked non-leaf so the client can request their right-tree
                // children.
                tn.IsLeaf = false;

                tn.Attributes.Add("IsLeftTree", "true");
                tn.Attributes.Add("ValueID", strID);
                nodelist.Add(tn);
            }
        }

        return nodelist;
    }
    #endregion 
    #endregion

    #region 参照取数，主要方法为：BindGrid的实现
    /// <summary>
    /// sgRefSelect网格数据绑定
    /// </summary>
    private void BindGrid()
    {
        // Columns are set up before any data is fetched; the returned flag drives BindFilter and
        // one client array entry.
        blnAddedColumn = ColumnSetHelp.SetGridColumns(sgRefSelect, CurrentUserID, strCategoryData, strColumnSetKey, RefMustShowField, string.Empty, RefBussCode);

        DataParas paras = new DataParas();
        paras.DataSourceKey=RefDataSourceKey;
        paras.CategoryData=strCategoryData;
        paras.CategoryTree=strCategoryTree;
        paras.UserId=CurrentUserID;
        paras.menuCode=menuCode;
        paras.ColumnKey=strColumnSetKey;
        paras.MustShowField=RefMustShowField;
        paras.CodeFilterValue=string.Empty;
        // RefShowField is added with '#', e.g. "Spec" gives "shorthand#CODE#NAME#Spec"; the
        // changed list also becomes the default search item in BindFilter.
        if (!string.IsNullOrEmpty(RefShowField))
            DefaultSearchFields = DefaultSearchFields + "#" + RefShowField;

        //BOM版本兼容系统处理 因为该product_code字段在主子两表都有，子表的该字段不用参照bom 单独处理
        if (strCategoryData == "BOMDTO" && strColumnSetKey == "refBomDtoByMatch")
        {
            // The search text is the field list, a comma and the URL text with single quotes
            // doubled, e.g. "O'Neil" gives "shorthand#CODE#NAME#Version,O''Neil" in this BOM case.
            paras.RefControlText  =DefaultSearchFields + "#Version," + RefText.Replace("'", "''");
        }
        else if (strCategoryData == "InventoryDTO" && strColumnSetKey == "RefInventoryDTO"
            && DefaultSearchFields == "shorthand#CODE#NAME")//解决物料编码快速定位在插入默认条码前出错的问题
        {
            paras.RefControlText  =DefaultSearchFields + "#DefaultBarCode," + RefText.Replace("'", "''");
        }
        else
        {
            paras.RefControlText  =DefaultSearchFields + "," + RefText.Replace("'", "''");
        }

        

        paras.Where  =RefWhere;
        paras.IsLoadAll   =false;
        paras.IsSelectGrid  = true;
        paras.CurrentPage =0;
        // The current-stock column key always uses 22 rows per page, whatever the URL PageSize
        // says.
        paras.PageSize  = strColumnSetKey == "RefCurrentStockDTO"? 22 : PageSize;
        paras.IsFirst   =true;
        paras.DBAccount   =string.Empty;
        paras.Search  = null;
        paras.CustomDefined  = RefDataSourceSql;
        paras.Mode  = strMode;
        paras.BussCode = RefBussCode;
        paras.OnlyDisplayEndNode = RefPopOnlyDisplayEndNode;
        // Whether disabled rows are included follows the checkbox state posted with this request.
        paras.IncludeDisabled  = cbDisabled.Checked;
        paras.MidNodeAsOpe = RefPopMidNodeAsOpe;
        UFTable refdata = refSetService.GetRefGridTable(paras);
        sgRefSelect.PageCount = refdata.PagePara.TotalPageNum;
        // The service's page size is applied only when positive; otherwise the grid keeps its own
        // setting.
        if (refdata.PagePara.PerPageSize > 0)
            sgRefSelect.PageSize = refdata.PagePara.PerPageSize;
        TotalCount = refdata.PagePara.TotalCount;
        sgRefSelect.DataSource = refdata.DataTable;
        sgRefSelect.DataBind();
    }
    #endregion

    #region 设置表格样式
    private void SetGridStyle()
    {
        sgRefSelect.RowHeaderVisible = true;
        sgRefSelect.StatusBarVisible = false;

        sgRefSelect.ColumnMovable = true;
        sgRefSelect.ColumnSizeable = true;
        sgRefSelect.OnColumnResize = "RefColumnResize";
        sgRefSelect.OnColumnMove = "RefColumnMove";


        // Grid state is rebuilt on each load rather than restored from view state.
        sgRefSelect.EnableViewState = false;
        sgRefSelect.Attributes["isAutoInitFreeItems"] = "0";
        sgRefSelect.AllowSorting = true;

        // Both modes hide row checkboxes; only the selection mode differs.
        if (RefIsMultiMode)
        {
            sgRefSelect.ShowRowCheckBox = false;
            sgRefSelect.SelectionMode = SelectionMode.MultiRowSelect;
        }
        else
        {
            sgRefSelect.ShowRowCheckBox = false;
            sgRefSelect.SelectionMode = SelectionMode.SingleRowSelect;
        }

        // The checkbox cell shows when refPopDisplayIncludeStop is set, but a where containing
        // ":disabled=0" hides it either way, since that check runs second.
        if (RefPopDisplayIncludeStop)
            tdDisabled.Visible = true;
        if (RefWhere.Contains(":disabled=0"))
            tdDisabled.Visible = false;//停用过滤，左侧树过滤添加时，隐藏"显示已停用"checkbox
        sgRefSelect.AllowLoadOnDemand = true;
        // SetGridStyle runs only on the BindGrid path, so the SQL-clause lazy-load handler is
        // chosen when custom SQL came together with LoadEapRefData.
        if (RefDataSourceSql == string.Empty)
        {
            sgRefSelect.OnLoadOnDemand = "myLazyLoad";
        }
        else
        {
            sgRefSelect.OnLoadOnDemand = "myLazyLoadBySqlClause";
        }

        if (string.IsNullOrEmpty(RefCanEditColumn))
        {
            sgRefSelect.ReadOnly = true;
        }
        else
        {
            sgRefSelect.ReadOnly = false;
            //独立于SgRefSelect以外的可以手工编辑的字段
            string[] canEditFields = RefCanEditColumn.Split(',');
            // Each listed name that matches a grid column is replaced by a numeric text column;
            // names with no matching column are ignored.
            foreach (string field in canEditFields)
            {
                SmartGridColumn col = sgRefSelect.Columns.FromColumnName(field);
                if (col != null)
                {
                    col.ReadOnly = false;
                    NumTextColumn textColumn = new NumTextColumn(col.ColumnName,col.HeaderText);
                    textColumn.Scale = col.Scale;
                    textColumn.Precision = (int)col.Precision;
                    textColumn.DataType = col.DataType;
                    textColumn.FieldType = "Decimal";
                    // The input length allows nine characters beyond the precision, e.g. precision
                    // 16 gives 25.
                    textColumn.MLength = textColumn.Precision + 9;

                    // Removing and inserting at the same index keeps the column order unchanged.
                    int index = sgRefSelect.Columns.IndexOf(col);
                    sgRefSelect.Columns.RemoveAt(index);
                    sgRefSelect.Columns.AddAt(index, textColumn);

                }
            }
            //除过SgRefSelect以外的可以手工编辑的字段，其余的只读
            foreach (SmartGridColumn col in sgRefSelect.Columns)
            {
                // Every column whose name does not occur in the RefCanEditColumn text is made
                // read-only.
                if (!RefCanEditColumn.Contains(col.ColumnName))
                    col.ReadOnly = true;
            }
        }




        // Client functions run on double click and on the Enter key in a row.
        sgRefSelect.OnRowDblClicked = "onRowDblClick";
        sgRefSelect.OnRowReturnKeyStroked = "onMyRetrunKeyStroked";

        sgRefSelect.ColumnSizeable = true;

    }
    #endregion

    #region 获取快速定位字段
    private void BindFilter()
    {
        //判断是采用eap表还是自定义sql方式取值
        if (RefDataSourceSql == string.Empty)
        {
            if (blnAddedColumn)
            {
                // Search columns come from the current user's column settings for this category
                // and solution.
                UFTable dtColumnSet = columnSetService.GetRefCurrentSearchColumnsTable(strCategoryData, strColumnSetKey, CurrentUserID, string.Empty, RefBussCode, RefPopScreenSearchFields);
                if (dtColumnSet.DataTable.Select("Field like '%Disabled'") != null)
                {
                    if (dtColumnSet.DataTable.Select("Field like '%Disabled'").Length > 0)
                    {
                        // Only the first field whose name ends in "Disabled" is removed from the
                        // search list.
                        dtColumnSet.DataTable.Rows.Remove(dtColumnSet.DataTable.Select("Field like '%Disabled'")[0]);
                    }

                }
                dpSearchColumnName.EnumItems = new List<EnumItem>();
                foreach (DataRow dr in dtColumnSet.DataTable.Rows)
                {
                    EnumItem item = new EnumItem();
                    item.Name = dr["Caption"].ToString();
                    item.Id = dr["Field"].ToString();
                    // For RefInventoryDTO, Quantity and ATPQuantity are not offered as search
                    // fields.
                    if (!(strColumnSetKey == "RefInventoryDTO" && (item.Id == "Quantity" || item.Id == "ATPQuantity")))
                    {
                        // Each field's type and precision are attached as "Fieldtype:Precision",
                        // e.g. "Decimal:2".
                        dpSearchColumnName.AddExtendAttribute(item.Id, dr["Fieldtype"].ToString() + ":" + dr["Precision"].ToString());
                        dpSearchColumnName.EnumItems.Add(item);
                    }
                }              
                dpSearchColumnName.OnRefChanged = "BianHua";
                // A blank-captioned first entry holds the whole default field list, so picking it
                // searches across the default fields.
                EnumItem ite = new EnumItem();
                ite.Name = "";
                ite.Id = DefaultSearchFields;
                dpSearchColumnName.EnumItems.Insert(0,ite);
            }
            else
            {
                // Without added columns, Code and Name are appended to the combo's existing item
                // list, and no blank default entry is added.
                EnumItem item = new EnumItem();
                item.Name = "CODE";
                item.Id = "Code";
                EnumItem item1 = new EnumItem();
                item1.Name = "NAME";
                item1.Id = "Name";
                dpSearchColumnName.EnumItems.Add(item);
                dpSearchColumnName.EnumItems.Add(item1);
            }
        }
        else
        {
            if (LoadEapRefData + string.Empty != string.Empty)
            {
                UFTable dtColumnSet = columnSetService.GetRefCurrentSearchColumnsTable(strCategoryData, strColumnSetKey, CurrentUserID, string.Empty, RefBussCode, RefPopScreenSearchFields);
                // In custom SQL mode with LoadEapRefData, the Quantity and currentQuantity fields
                // are removed from the search list.
                if (dtColumnSet.DataTable.Select("Field = 'Quantity'").Length > 0)
                {
                    dtColumnSet.DataTable.Rows.Remove(dtColumnSet.DataTable.Select("Field = 'Quantity'")[0]);
                }
                if (dtColumnSet.DataTable.Select("Field = 'currentQuantity'").Length > 0)
                {
                    dtColumnSet.DataTable.Rows.Remove(dtColumnSet.DataTable.Select("Field = 'currentQuantity'")[0]);
                }
                dpSearchColumnName.EnumItems = new List<EnumItem>();
                foreach (DataRow dr in dtColumnSet.DataTable.Rows)
                {
                    EnumItem item = new EnumItem();
                    item.Name = dr["Caption"].ToString();
                    item.Id = dr["Field"].ToString();
                    dpSearchColumnName.EnumItems.Add(item);
                }
                // The combo is data-bound before the default item is inserted at position 0.
                dpSearchColumnName.DataBind();
                EnumItem ite = new EnumItem();
                ite.Name = "";
                ite.Id = DefaultSearchFields;
                dpSearchColumnName.EnumItems.Insert(0,ite);
            }
            else
            {
                // Pure custom-SQL mode hides the add and column-set buttons and offers Code, Name
                // and the default item.
                btnAdd.Visible = false;
                btnColumnSet.Visible = false;
                EnumItem item = new EnumItem();
                item.Name = "CODE";
                item.Id = "Code";
                EnumItem item1 = new EnumItem();
                item1.Name = "NAME";
                item1.Id = "Name";
                dpSearchColumnName.EnumItems.Add(item);
                dpSearchColumnName.EnumItems.Add(item1);

                EnumItem ite1 = new EnumItem();
                ite1.Name = "";
                ite1.Id = DefaultSearchFields;
                dpSearchColumnName.EnumItems.Insert(0, ite1);
            }
        }
    }
    #endregion

    #region 隐藏单树
    private void HideTreeView()
    {
        // With the tree hidden the grid and paging area widen to 735px and the button spacer to
        // 675px.
        tdTree.Visible = false;
        tbTreeContainer.Visible = false;
        sgRefSelect.Width = System.Web.UI.WebControls.Unit.Pixel(735);
        divPageItem.Style.Add(HtmlTextWriterStyle.Width, "735px");
        imgSplit.Visible = false;
        tdButtonOKCancelSpace.Width = "675px";
    }
    #endregion

    #region 注册页面加载时需要执行的脚本
    private void RegisterScript()
    {
        // ArrRefSetData is positional: client script gets the entries in registration order, so
        // adding or removing one shifts every later position.
        this.Page.ClientScript.RegisterArrayDeclaration("ArrRefSetData", "'" + strCategoryData + "'");
        this.Page.ClientScript.RegisterArrayDeclaration("ArrRefSetData", "'" + strCategoryTree + "'");
        this.Page.ClientScript.RegisterArrayDeclaration("ArrRefSetData", "'" + strColumnSetKey + "'");
        this.Page.ClientScript.RegisterArrayDeclaration("ArrRefSetData", "'" + string.Empty + "'");
        this.Page.ClientScript.RegisterArrayDeclaration("ArrRefSetData", "'" + (blnAddedColumn ? "true" : "false") + "'");
        this.Page.ClientScript.RegisterArrayDeclaration("ArrRefSetData", "'" + sgRefSelect.PageCount.ToString() + "'");
        // Single quotes become double quotes and backslashes are doubled, so the text fits in a
        // single-quoted script literal, e.g. "a'b" becomes "a\"b".
        this.Page.ClientScript.RegisterArrayDeclaration("ArrRefSetData", "'" + RefText.Replace("'", "\"").Replace("\\", @"\\") + "'");
        this.Page.ClientScript.RegisterArrayDeclaration("ArrRefSetData", "'" + TotalCount.ToString() + "'");
        this.Page.ClientScript.RegisterArrayDeclaration("ArrRefSetData", "'" + dpSearchColumnName.ClientID + "'");
        // The where text goes out with double quotes, which LoadTreeNodes and GetCategoryData turn
        // back into single quotes.
        this.Page.ClientScript.RegisterArrayDeclaration("ArrRefSetData", "'" + RefWhere.Replace("'", "\"") + "'");
        this.Page.ClientScript.RegisterArrayDeclaration("ArrRefSetData", "'" + divPageItem.ClientID + "'");
        this.Page.ClientScript.RegisterArrayDeclaration("sgRefSelectControl", sgRefSelect.ClientID);

        #region 取出URL参数
        string strTempBaseArchiveUrl = string.Empty;
        if (strBaseArchiveUrl != null &&(strBaseArchiveUrl + string.Empty != string.Empty) && strBaseArchiveUrl.IndexOf('#')>=0)
        {
            // A '#' splits the archive URL, e.g. "Inv/Edit.aspx#mode=1" gives URL "Inv/Edit.aspx"
            // and extra part "mode=1", emitted later as its own entry.
            strTempBaseArchiveUrl = strBaseArchiveUrl.Split('#')[1];
            strBaseArchiveUrl = strBaseArchiveUrl.Split('#')[0];
        }

        // Path.Combine prefixes "../", so "Inv/Edit.aspx" becomes "../Inv/Edit.aspx" and an empty
        // URL becomes "../".
        strBaseArchiveUrl = System.IO.Path.Combine("../", strBaseArchiveUrl);

        //增加addparam参数的功能，该参数的优先级为最高。
        if (RefAddParam != null)
        {
            // The add parameter is appended after "&", e.g. "../Inv/Edit.aspx?x=1" and "a=2" give
            // "../Inv/Edit.aspx?x=1&a=2".
            strBaseArchiveUrl = strBaseArchiveUrl + "&" + RefAddParam;
        }
        this.Page.ClientScript.RegisterArrayDeclaration("ArrRefSetData", "'" + JsEscape(strBaseArchiveUrl) + "'");
        //兼容sql参照新建节点的方式
        this.Page.ClientScript.RegisterArrayDeclaration("ArrRefSetData", "'" + (RefDataSourceSql != string.Empty).ToString() + "'");
        this.Page.ClientScript.RegisterArrayDeclaration("ArrRefSetData", "'" + RefDataSourceKey + "'");
        this.Page.ClientScript.RegisterArrayDeclaration("ArrRefSetData", "'" + strMode + "'");
        this.Page.ClientScript.RegisterArrayDeclaration("ArrRefSetData", "'" + strTempBaseArchiveUrl + "'");
        this.Page.ClientScript.RegisterArrayDeclaration("ArrRefSetData", "'" + JsEscape(RefBussCode) + "'");
        this.Page.ClientScript.RegisterArrayDeclaration("ArrRefSetData", "'" + RefMaxCount.ToString() + "'");
        // The page size entry is the only numeric entry registered without quotes.
        this.Page.ClientScript.RegisterArrayDeclaration("ArrRefSetData", PageSize.ToString()??"");
        this.Page.ClientScript.RegisterArrayDeclaration("ArrRefSetData", "'" + RefPopOnlyDisplayEndNode.ToString() + "'");
        this.Page.ClientScript.RegisterArrayDeclaration("ArrRefSetData", "'" + RefPopMidNodeAsOpe.ToString() + "'");
        this.Page.ClientScript.RegisterArrayDeclaration("ArrRefSetData", "'" + stsRootName+ "'");
        #endregion

        if (RefDataSourceSql == string.Empty)
        {
            string strRefError = "";
            // The message is registered as an empty string when the archive page file exists, and
            // holds an error naming the data source key otherwise.
            if (string.IsNullOrEmpty(strBaseArchiveUrl) || !ExistCurrentPage(strBaseArchiveUrl))
            {
                strRefError = "在Eap_RefSet表中配置的BaseArchiveUrl字段值不能为NULL, 且必须为有效的*.aspx页面路径![对应的DataSourceKey=\"" + RefDataSourceKey + "\"]";
            }
            this.Page.ClientScript.RegisterArrayDeclaration("ErrorArchiveUrlMessage", "'" + strRefError + "'");
        }
        this.Page.ClientScript.RegisterArrayDeclaration("ClientButtonControl", "''");
        // Controls that are hidden register an empty string instead of their client id.
        this.Page.ClientScript.RegisterArrayDeclaration("TdTreeControl", tdTree.Visible ? "'" + tdTree.ClientID + "'" : "''");
        this.Page.ClientScript.RegisterArrayDeclaration("TdContinueSelectLeftSpaceControl", tdContinueSelectLeftSpace.Visible ? "'" + tdContinueSelectLeftSpace.ClientID + "'" : "''");
        this.Page.ClientScript.RegisterArrayDeclaration("TdButtonOKCancelSpaceControl", tdButtonOKCancelSpace.Visible ? "'" + tdButtonOKCancelSpace.ClientID + "'" : "''");
        this.Page.ClientScript.RegisterArrayDeclaration("DirectKeyControlButtons", "'" + btnOK.ClientID + "'");//增加直接关闭页面的按钮
        this.Page.ClientScript.RegisterArrayDeclaration("DirectKeyControlButtons", "'" + btnCancel.ClientID + "'");
        this.Page.ClientScript.RegisterArrayDeclaration("DisabledControl", "'" + (tdDisabled.Visible ? cbDisabled.ClientID : "") + "'");
        this.Page.ClientScript.RegisterArrayDeclaration("ColumnSetButton", "'" + btnColumnSet.ClientID + "'");
        this.Page.ClientScript.RegisterArrayDeclaration("IsReturnXmlFormat", "'" + RefPopXml.ToString() + "'");
        this.Page.ClientScript.RegisterArrayDeclaration("IsAutoClose", "'" + RefPopAutoClose.ToString() + "'");

        #region 如果为 session 用Javascript传上去
        // When PowerRequest holds its parameters under a session key, the key and value lists are
        // passed to client script along with a flag.
        string DicKeys = PowerRequest.GetPowerRequestKey(this.Page);
        if (!string.IsNullOrEmpty(DicKeys))
        {
            this.Page.ClientScript.RegisterArrayDeclaration("IsSessionRequest", "true");
            this.Page.ClientScript.RegisterArrayDeclaration("SessionArrayURLKeys", PowerRequest.GetPowerRequestDicKeysString(this.Page));
            this.Page.ClientScript.RegisterArrayDeclaration("SessionArrayURLValues", PowerRequest.GetPowerRequestDicValuesString(this.Page));
        }
        #endregion
        //兼容sql参照新建节点的方式 处理表格加载完成后的操作
        this.Page.ClientScript.RegisterArrayDeclaration("GridSelectUserControlLoadSuccess", "''");
        // The client tree is initialised only in a tree mode with the tree panel visible.
        if (strMode != "3" && RefCategoryTreeVisible)
        {
            Page.ClientScript.RegisterStartupScript(this.GetType(), "initTree", "initTree();", true);
        }
    }
    #endregion

    public static void setFocus(Control ctl)
    {
        if (ctl.Page != null)
        {
            //焦点默认首先设置在【确定】按钮上
            string focusScript = "document.getElementById('{0}').focus();";
            // The script key is "setfocus" per control type, so a second call for the same type on
            // one page registers nothing new.
            ctl.Page.ClientScript.RegisterStartupScript(ctl.GetType(), "setfocus", String.Format(focusScript, ctl.ClientID), true);
        }
    }

    private void HandleButtons()
    {
        //占位参照查询迁移到BTNCONTROL上
        btnAllLoad.Visible = false; 

        setFocus(btnOK);//默认焦点设在【确定】按钮，为了回车选择


        if (!RefAddButtonVisible)
            btnAdd.Visible = false;

        if (!RefEditButtonVisible)
            btnEdit.Visible = false;

        if (!RefContinuumSelectButtonVisible)
        {
            btnSelect.Visible = false;
            tdContinueSelect.Style.Add(HtmlTextWriterStyle.Width, "80px");
        }

        // RefPageTitle, when set, replaces the data source name as page title, since it is applied
        // second.
        if (!string.IsNullOrEmpty(strDataSourceName))
        {
            Page.Header.Title = strDataSourceName;
        }
        if (!string.IsNullOrEmpty(RefPageTitle))
        {
            Page.Header.Title = RefPageTitle;
        }
    }



    /// <summary>
    /// 判断strPagePath路径下的页面是否存在
    /// </summary>
    /// <param name="strPagePath">相对路径</param>
    /// <returns>BOOL</returns>
    private bool ExistCurrentPage(string strPagePath)
    {
        // Strips any query string, maps the path on the server and checks that the file exists,
        // e.g. "../Inv/Edit.aspx?x=1" checks "../Inv/Edit.aspx".
        bool bFind = true;
        if (strPagePath.IndexOf("?") >= 0)
        {
            strPagePath = strPagePath.Substring(0, strPagePath.IndexOf("?"));
        }
        string strPath = Server.MapPath(strPagePath);

        if (!File.Exists(strPath))
            bFind = false;
        return bFind;
    }

    private static string JsEscape(string value)
    {
        // Null becomes "" through concatenation; backslashes are escaped first so later-added ones
        // stay single, and "<" becomes \x3C so the text cannot end a script block, e.g. "a'b"
        // gives "a\'b".
        return (value + string.Empty).Replace("\\", "\\\\").Replace("'", "\\'").Replace("<", "\\x3C").Replace("\r", "\\r").Replace("\n", "\\n");
    }

    #region 暴露给AjaxPro的方法
    /// <summary>
    /// 根据查询结果生成Xml数据
    /// </summary>
    /// <param name="strSqlClause"></param>
    /// <param name="strText"></param>
    /// <param name="strWhere"></param>
    /// <param name="strSearch"></param>
    /// <param name="page"></param>
    /// <param name="pageSize"></param>
    /// <param name="blnLoadAll"></param>
    /// <returns></returns>
    [AjaxMethod(HttpSessionStateRequirement.ReadWrite)]
    public string GetXmlDataFromCustomQueryClause(string strSqlClause, string strText, string strWhere, string strSearch, int page, int pageSize, bool blnLoadAll, string strDBAccount)
    {
        // Passes every argument straight to the reference-set service and returns its XML text.
        return refSetService.GetXmlDataFromCustomQueryClause(strSqlClause, strText, strWhere, strSearch, page, pageSize, blnLoadAll, strDBAccount);
    }
    /// <summary>
    /// 存货的基本计量单位&参考计量单位 T6被月初库存使用时是不允许修改的，此处读取session中的参数进行控制
    /// </summary>
    /// <returns></returns>
    [AjaxMethod(HttpSessionStateRequirement.Read)]
    public string GetRefPageBaseQuantityPlugin()
    {
        //当且仅当为1的时候进行设置
        object obj = System.Web.HttpContext.Current.Session["InventoryQuantityPlugin"];
        // Returns "1" only when the session value's text is exactly "1"; a missing or different
        // value gives "0".
        if (obj != null)
        {
            if (obj.ToString() == "1")
            {
                return "1";
            }
            else
                return "0";
        }
        else
            return "0";
    }
    /// <summary>
    /// 适配器
    /// 存储存货的基本计量单位&参考计量单位 T6被月初库存使用时是不允许修改的，此处存取session中的参数进行控制
    /// </summary>
    /// <param name="val"></param>
    [AjaxMethod(HttpSessionStateRequirement.ReadWrite)]
    public void SetRefPageBaseQuantityPlugin(Boolean val)
    {
        // Stores "1" or "0", the two values GetRefPageBaseQuantityPlugin distinguishes.
        if (val)
            System.Web.HttpContext.Current.Session["InventoryQuantityPlugin"] = "1";
        else
            System.Web.HttpContext.Current.Session["InventoryQuantityPlugin"] = "0";
    }

    /// <summary>
    /// [AjaxPro暴露方法]单独提取类别数据
    /// </summary>
    /// <returns></returns>
    [AjaxMethod(HttpSessionStateRequirement.ReadWrite)]
    public string GetCategoryData(string strDataSourceKey, string strCategoryData, string strCategoryTree, string refColumnKey, string strMustShowField,
                    string strCode, string strRefText, string strWhere, bool blnLoadAll, int page, int pageSize, bool blnIsFirst, string strDBAccount, String strSearch,
                        string strMode, String strEndCodeValues, string strBussCode, string strDisabledControlVale, string strRefPopOnlyDisplayEndNode, bool blnRefPopMidNodeAsOpe, string menuCode)
    {
        // Builds the same data parameters as BindGrid, but from client arguments, for paging,
        // search and category requests, and returns the service's XML.
        DataParas paras = new DataParas();
        paras.DataSourceKey=strDataSourceKey;
        paras.CategoryData=strCategoryData; 
        paras.CategoryTree=strCategoryTree;
        paras.menuCode=menuCode;

        paras.UserId=CurrentUserID;
        paras.ColumnKey=refColumnKey;
        paras.MustShowField=strMustShowField;
        paras.CodeFilterValue=strCode;
        // A null search text stays null; otherwise single quotes are doubled.
        paras.RefControlText=strRefText == null ? null : strRefText.Replace("'", "''");
        if (!string.IsNullOrEmpty(strWhere))
        {
            strWhere = strWhere.Replace("\"", "'");
        }
        paras.Where=strWhere;
        // Current-stock requests reuse the SQL InitParameters saved in session; if nothing is
        // stored, CustomDefined stays unset.
        if (strCategoryData == "CurrentStockDTO")//从月初余额查询加载时，还是要把必输条件的SQL语句带入查询
        {
            if (System.Web.HttpContext.Current.Session["RefCurrentStock" + CurrentUserID] != null)
            {
                if (System.Web.HttpContext.Current.Session["RefCurrentStock" + CurrentUserID].ToString().ToLower().IndexOf(" order ") == -1)
                {
                    paras.CustomDefined = System.Web.HttpContext.Current.Session["RefCurrentStock" + CurrentUserID].ToString(); ;

                    //过滤查询
                    if (strEndCodeValues != null)
                    {
                        string strFilter;
                        // The filter starts with "where" when the word appears nowhere in the SQL,
                        // ignoring case, and with "and" otherwise; the end code has its single
                        // quotes doubled.
                        if (paras.CustomDefined.ToLower().IndexOf("where") == -1)
                            strFilter = @" where inventoryclassdto.id in (select idson from aa_parentinventoryclass where idparent='{0}')";
                        else
                            strFilter = @" and inventoryclassdto.id in (select idson from aa_parentinventoryclass where idparent='{0}')";
                        paras.CustomDefined += String.Format(strFilter, strEndCodeValues.Replace("'", "''"));
                    }
                    else
                    {
                        paras.CustomDefined = System.Web.HttpContext.Current.Session["RefCurrentStock" + CurrentUserID].ToString();
                    }
                }
                else
                {
                    if (strEndCodeValues != null)
                    {
                        // The SQL is split at " order ", e.g. "select a from t order by a" becomes
                        // "select a from t " plus the filter, followed by " order by a".
                        int index = System.Web.HttpContext.Current.Session["RefCurrentStock" + CurrentUserID].ToString().ToLower().IndexOf(" order ");
                        paras.CustomDefined = System.Web.HttpContext.Current.Session["RefCurrentStock" + CurrentUserID].ToString().Substring(0, index + 1);
                        string orderby = System.Web.HttpContext.Current.Session["RefCurrentStock" + CurrentUserID].ToString().Substring(index, System.Web.HttpContext.Current.Session["RefCurrentStock" + CurrentUserID].ToString().Length - index);
                        string strFilter;
                        if (paras.CustomDefined.ToLower().IndexOf("where") == -1)
                            strFilter = @" where inventoryclassdto.id in (select idson from aa_parentinventoryclass where idparent='{0}')";
                        else
                            strFilter = @" and inventoryclassdto.id in (select idson from aa_parentinventoryclass where idparent='{0}')";
                        paras.CustomDefined += String.Format(strFilter, strEndCodeValues.Replace("'", "''"));
                        paras.CustomDefined += orderby;
                    }
                    else
                    {
                        paras.CustomDefined = System.Web.HttpContext.Current.Session["RefCurrentStock" + CurrentUserID].ToString();
                    }
                }
            }
        }
        paras.IsLoadAll=blnLoadAll;
        paras.CurrentPage = page;
        paras.PageSize = pageSize;
        paras.IsFirst =blnIsFirst;
        paras.DBAccount =strDBAccount;
        paras.Search =strSearch;
        paras.IsSelectGrid = true;
        paras.Mode = strMode;
        paras.EndCodeValues =strEndCodeValues;//结束类别或编码
        paras.BussCode = strBussCode;
        // Boolean.Parse accepts only "true" or "false" in any case; other text, such as an empty
        // string, throws a FormatException.
        paras.IncludeDisabled = Boolean.Parse(strDisabledControlVale);
        paras.OnlyDisplayEndNode = bool.Parse(strRefPopOnlyDisplayEndNode);
        paras.MidNodeAsOpe = blnRefPopMidNodeAsOpe;

        return refSetService.GetXMlRefData(paras);

    }

    /// <summary>
    /// 调整列宽,这里需要注册下这个UserControl。
    /// </summary>
    /// <param name="solutionName"></param>
    /// <param name="columnName"></param>
    /// <param name="columnWidth"></param>
    [AjaxMethod(HttpSessionStateRequirement.ReadWrite)]
    public void GridColumnResize(string solutionName, string columnName, int columnWidth)
    {
        // Saves the new width for this column under the current user's settings for the solution.
        columnSetService.ChangeGridColumnWidth(CurrentUserID, solutionName, columnName, columnWidth);
    }

    /// <summary>
    /// 单列移动,这里需要注册下这个UserControl。
    /// </summary>
    /// <param name="solutionName"></param>
    /// <param name="fromColumn"></param>
    /// <param name="toColumn"></param>
    [AjaxMethod(HttpSessionStateRequirement.ReadWrite)]
    public void GridColumnMove(string solutionName, string fromColumn, string toColumn)
    {
        // Saves the moved column's new position among the current user's column settings for the
        // solution.
        columnSetService.ChangeGridColumnOrderForSmartGrid(CurrentUserID, solutionName, fromColumn, toColumn);
    }
    #endregion
}
