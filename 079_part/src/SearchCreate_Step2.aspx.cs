/*
 * Builds the second step of a report-creation search page. It reads one or more template ids from
 * the session, gathers and merges their keyword definitions, turns each keyword into a filter
 * control in a search plan, and emits JavaScript array declarations that name those keywords. On
 * first load, InitForm runs InitPageForm to fill KeyList and Datalist before GetKeyWords and
 * InitSearchControl1 read Datalist, so that order matters. Default values for the year, month,
 * proof and department filters are set later, in the search control's pre-render event, from
 * startPeriod and the period service. GetPeriodList and CheckExists are exposed to client script,
 * and the back button redirects only to a return URL that IsLocalUrl accepts.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using Ufida.T.EAP.WebControls;
using Ufida.T.SM.FunctionEnableSetting.Interface;
using Ufida.T.SM.PeriodSetting.Interface;
using Ufida.T.EAP.Domains;
using Ufida.T.SM.PeriodSetting.DTO;
using Ufida.T.EAP.CommonInterface.SystemManagement;
using Ufida.T.EAP.FormReport.DTO;
using Ufida.T.EAP.FormReport.Interface;
using Ufida.T.EAP.UFWeb.UI;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.QueryExt.DTO;
using AjaxPro;
using Ufida.T.SM.AccountOption.Interface;

using Ufida.T.EAP.FormReport.UI;
using Ufida.T.EAP.Data;
using System.Web.Profile;
using System.Data;
using System.Collections.Generic;
using Ufida.T.SM.AccountInfo.DTO;
using System.Text;

[AjaxNamespace("SearchCreateStep2")]
public class FormReport_SearchCreate_Step2 : FormReportControlerBase
{
    /// <summary>
    /// These services are resolved once per page instance when it is constructed; the period
    /// service supplies the enable year and period that InitSearchCtrl and GetPeriodList both
    /// parse.
    /// </summary>
    protected IPeriodService periodService = ServiceFactory.getService(typeof(IPeriodService)) as IPeriodService;
    protected IKeyWords keyWordsService = ServiceFactory.getService(typeof(IKeyWords)) as IKeyWords;
    protected IAccount _IAccount = ServiceFactory.getService(typeof(IAccount)) as IAccount;
    protected IFunctionEnable functionEnableService = ServiceFactory.getService(typeof(IFunctionEnable)) as IFunctionEnable;
    protected IAccountOptionService accountOptionService = ServiceFactory.getService(typeof(IAccountOptionService)) as IAccountOptionService;
    /// <summary>
    /// Holds the system start year and period; GetAccountYear replaces this empty instance in
    /// InitForm before the pre-render handler reads it, and GetPeriodList reloads it itself.
    /// </summary>
    protected PeriodDTO startPeriod = new PeriodDTO();
    /// <summary>
    /// Filled from the session value "allTemplateIds", which may be one GUID or several joined by
    /// commas; it stays empty when the session has none.
    /// </summary>
    protected string templateId = "";
    /// <summary>
    /// HTML table rows holding the notice shown when no keyword filters exist; GetKeyWords sets it
    /// only while it is still empty.
    /// </summary>
    protected string KeyWordsTable = "";
    protected string pageTitle = "";
    /// <summary>
    /// keyStr and findkeyStr hold the JavaScript array declarations that GetKeyWords builds from
    /// Datalist.
    /// </summary>
    protected string keyStr = "";
    protected string findkeyStr = "";
    protected string pageFlag = "";
    protected string typeName = "";
    protected string source = "";
    /// <summary>
    /// KeyList holds every keyword definition and is used only to look up display text; Datalist
    /// holds the keywords of the selected templates, merged and sorted by SortId. Both stay empty
    /// unless templateId is longer than one character.
    /// </summary>
    List<ReportKeyWordsDTO> KeyList = new List<ReportKeyWordsDTO>();
    List<ReportKeyWordsDataDTO> Datalist = new List<ReportKeyWordsDataDTO>();

    IReportInterface _IReportInterface = ServiceFactory.getService(typeof(IReportInterface)) as IReportInterface;
    ITemplateInterface _ITemplateInterface = ServiceFactory.getService(typeof(ITemplateInterface)) as ITemplateInterface;



    protected HtmlHead Head1;
    protected Tab Tab1;
    protected TabStrip FormRptTab;
    protected Ufida.T.EAP.SearchControl.SimpleSearchControl searchctrl;
    protected Ufida.T.EAP.WebControls.PageView PageView1;
    protected MultiPage RadMultiPage1;
    protected System.Web.UI.WebControls.Button btnBack;
    protected HtmlForm form1;
    /// <summary>
    /// mode comes from the query string, default 0, and only the value 2 leaves the back button
    /// visible; isMoreIds is true when templateId contains a comma.
    /// </summary>
    protected int mode;
    protected bool isMoreIds;
    protected new DefaultProfile Profile
    {
        get { return (DefaultProfile)Context.Profile; }
    }

    protected new HttpApplication ApplicationInstance
    {
        get { return Context.ApplicationInstance; }
    }


    /// <summary>
    /// The session read and the AjaxPro registration run on every request, postbacks included,
    /// while InitForm runs only on the first load. The registration makes GetPeriodList and
    /// CheckExists callable from script.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        typeName = Server.HtmlEncode(HttpGetter.GetString("templateName"));
        mode = HttpGetter.GetInt("mode", 0);
        if (Session["allTemplateIds"] != null)
        {
            this.templateId = Session["allTemplateIds"].ToString();
        }
        // For example, "a,b" gives true and a single GUID gives false; an empty templateId gives
        // false.
        isMoreIds = (templateId.IndexOf(",") != -1) ? true : false;
        AjaxPro.Utility.RegisterTypeForAjaxNonDefaultScript(typeof(FormReport_SearchCreate_Step2));
        if (!this.Page.IsPostBack)
        {
            InitForm();
        }
    }

    protected override void InitForm()
    {
        // The order below matters: InitPageForm fills Datalist, and GetKeyWords and
        // InitSearchControl1 then read it. The handler attached here fires at pre-render, after
        // GetAccountYear has already set startPeriod.
        this.Tab1.Text = this.GetResourceName("FPTool0011");
        InitPageForm();
        GetKeyWords();
        InitSearchControl1();
        searchctrl.PreRenderFilterControl += new EventHandler(searchctrl_PreRenderFilterControl);
        GetAccountYear();
        // Swaps the button's CSS class on the client for hover and press feedback.
        btnBack.Attributes.Add("onmouseover", "this.className='btn_hover'");
        btnBack.Attributes.Add("onMouseOut", "this.className='btn_normal'");
        btnBack.Attributes.Add("onmousedown", "this.className='btn_normal'");
        btnBack.Text = this.GetResourceName("FPCommon21");
        // Any mode other than 2 hides the back button.
        if (mode != 2)
        {
            btnBack.Visible = false;
        }
    }

    private void InitPageForm()
    {
        // A title from the template record is used only when templateId is a single valid GUID and
        // the template name is longer than one character; otherwise the encoded templateName query
        // value stays.
        if (PageCommon.IsGuidValidate(templateId))
        {
            ITemplateInterface _iTemplate = ServiceFactory.getService(typeof(ITemplateInterface)) as ITemplateInterface;
            ReportTemplateBasicDTO template = _iTemplate.GetTemplateBasicByID(new Guid(templateId));
            if (template != null && template.TemplateName.Length > 1)
            {
                typeName = Server.HtmlEncode(template.TemplateName);
            }
        }
        // A comma-joined string of several ids also passes this length check and takes the merge
        // branch below.
        if (templateId.Length > 1)
        {
            KeyList = keyWordsService.GetAllKeyWords();    //关键字列表
            if (!isMoreIds)
            {
                Datalist = keyWordsService.GetTemplateKeyWords(new Guid(templateId));  //报表关键字列表
            }
            else
            {
                // The first template's keywords are taken as they are. Each later template adds
                // only keywords whose KeyName is not yet present, compared case-insensitively in
                // the current culture. For example, A has KeyYear and KeyMonth and B has keyyear
                // and KeyDeptName, so the merged list is KeyYear, KeyMonth, KeyDeptName.
                string[] arrtemplateId = templateId.Split(',');
                for (int i = 0; i < arrtemplateId.Length; i++)
                {
                    if (i == 0)
                    {
                        Datalist = keyWordsService.GetTemplateKeyWords(new Guid(arrtemplateId[i]));
                    }
                    else
                    {
                        List<ReportKeyWordsDataDTO> listdata = keyWordsService.GetTemplateKeyWords(new Guid(arrtemplateId[i]));
                        foreach (ReportKeyWordsDataDTO info in listdata)
                        {
                            // isExist stays true only when no existing entry matches, so here true
                            // means the keyword is new and should be added.
                            bool isExist = true;
                            foreach (ReportKeyWordsDataDTO infoadd in Datalist)
                            {
                                if (infoadd.KeyName.Equals(info.KeyName, StringComparison.CurrentCultureIgnoreCase))
                                {
                                    isExist = false;
                                    break;
                                }
                            }
                            if (isExist)
                            {
                                Datalist.Add(info);
                            }
                        }
                    }
                }
            }

            // Reverser sorts by the named property, giving ascending ID for KeyList and ascending
            // SortId for Datalist. A merged list is therefore re-sorted across templates, and that
            // order becomes the filter order and the JavaScript array order.
            Reverser<ReportKeyWordsDTO> newDTO = new Reverser<ReportKeyWordsDTO>(new ReportKeyWordsDTO(), "ID", ReverserInfo.Direction.ASC);
            KeyList.Sort(newDTO);
            {
                Reverser<ReportKeyWordsDataDTO> newData = new Reverser<ReportKeyWordsDataDTO>(new ReportKeyWordsDataDTO(), "SortId", ReverserInfo.Direction.ASC);
                Datalist.Sort(newData);
            }
        }

        Tab1.Attributes.Add("onclick", "HandleTab1Click()");
        // pageFlag is lowercased and falls back to "query" when the query value is empty.
        pageFlag = HttpGetter.GetString("pageFlag").ToLower();
        if (pageFlag.Length < 1) pageFlag = "query";
        source = HttpGetter.GetString("source");
        pageTitle = this.GetResourceName("FPtitle028");
        this.Tab1.Visible = true;
        // Opens the page on the first tab and its matching page view.
        FormRptTab.SelectedIndex = 0;
        RadMultiPage1.SelectedIndex = 0;
    }

    /// <summary>
    /// 获得系统启用年度
    /// </summary>
    private void GetAccountYear()
    {
        startPeriod = PageCommon.GetAccountYear();//获得系统启用年度
    }

    /// <summary>
    /// Runs at pre-render, when the filter controls created by DataBind in InitSearchControl1 exist
    /// and can be looked up by keyword name.
    /// </summary>
    void searchctrl_PreRenderFilterControl(object sender, EventArgs e)
    {

        InitSearchCtrl(searchctrl);
    }

    /// <summary>
    /// Sets default values on the filter controls by keyword name; keywords other than the four
    /// handled cases are left unchanged.
    /// </summary>
    private void InitSearchCtrl(Ufida.T.EAP.SearchControl.SimpleSearchControl searchControl)
    {
        UFTable periodYears = new UFTable();
        RefComboBox yearComboBox = new RefComboBox();
        // The service returns the year and period joined by a dot; the part before the dot becomes
        // Year and the part after it becomes Period.
        string yearperiod = periodService.GetEnableYearAndPeriod();
        string[] arrayyp = yearperiod.Split('.');
        int Year = -1;
        int Period = -1;
        if (arrayyp.Length > 0)
        {
            Year = Convert.ToInt32(arrayyp[0]);
            Period = Convert.ToInt32(arrayyp[1]);
        }
        // When the enable year is not after the start year, both values come from startPeriod.
        // Otherwise Year keeps the enable year, but Period is still taken from startPeriod, so
        // Period always equals startPeriod.CurrentPeriod after this step.
        if (Year <= startPeriod.CurrentYear)
        {
            Year = startPeriod.CurrentYear;
            Period = startPeriod.CurrentPeriod;
        }
        else
        {
            Period = startPeriod.CurrentPeriod;
        }
        // This account option is read once; an option value of "1" leaves the proof checkbox
        // ticked, and any other value unticks it.
        AccInformationDTO dtoObj = accountOptionService.GetAccountInfo("", "ContainsWithoutAccount");
        if (Datalist.Count > 0)
        {
            foreach (ReportKeyWordsDataDTO dtoKeyWords in Datalist)
            {
                switch (dtoKeyWords.KeyName.ToLower())
                {
                    case "keyproof":
                        CheckBox cb = searchControl.FilterControls[dtoKeyWords.KeyName].SearcherControl1 as CheckBox;
                        cb.Checked = false;
                        if (dtoObj.Value == "1")
                        {
                            cb.Checked = true;
                        }
                        break;
                    // The year combo is filled only when it has no items yet, so a combo that
                    // already holds items keeps them and its text. Years come from the first
                    // column of GetYears, kept only when they are at or after the start year, and
                    // each item gets fresh object ids.
                    case "keyyear":
                        periodYears = periodService.GetYears();
                        yearComboBox = searchControl.FilterControls[dtoKeyWords.KeyName].SearcherControl1 as RefComboBox;
                        yearComboBox.OnComboClick = "onYearComboClickHandler";
                        if (null != yearComboBox && null != periodYears && null != periodYears.DataTable && (!(yearComboBox.EnumItems != null && yearComboBox.EnumItems.Count > 0)))
                        {
                            yearComboBox.ShowRefButton = false;
                            yearComboBox.ShowComboButton = true;
                            IList<EnumItem> items = new List<EnumItem>();
                            foreach (DataRow dr in periodYears.DataTable.Rows)
                            {
                                if (startPeriod.CurrentYear <= Convert.ToInt32(dr[0]))
                                {
                                    EnumItem item = new EnumItem();
                                    item.EnumId = ObjectID.NewObjectID().ToString();
                                    item.Code = dr[0].ToString();
                                    item.Name = dr[0].ToString();
                                    item.Id = ObjectID.NewObjectID().ToString();
                                    items.Add(item);
                                }
                            }
                            yearComboBox.EnumItems = items;
                            yearComboBox.EnumName = dtoKeyWords.KeyName;
                            yearComboBox.AutoLoadData = false;
                            // The default text is the larger of the login year and Year: a login
                            // year earlier than Year shows Year, and any other login year is shown
                            // itself.
                            if (periodService.GetYear(base.CurrentUser.LoginDate) < Year)
                            {
                                yearComboBox.Text = Year.ToString();
                            }
                            else
                            {
                                yearComboBox.Text = periodService.GetYear(base.CurrentUser.LoginDate).ToString();
                            }
                        }
                        break;
                    // Months come from the periods of the user's accountant year. When that year
                    // is after Year, every period is listed; otherwise only periods at or after
                    // Period are listed. For example, with Period 4 and periods 1 to 12, the list
                    // is 4 to 12.
                    case "keymonth":
                        List<PeriodDTO> periodOnlys = periodService.GetPeriodOnlyList(base.CurrentUser.AccountantYear) as List<PeriodDTO>;
                        periodYears = periodService.GetYears();
                        yearComboBox = searchControl.FilterControls[dtoKeyWords.KeyName].SearcherControl1 as RefComboBox;
                        if (null != yearComboBox && null != periodYears && null != periodYears.DataTable && (!(yearComboBox.EnumItems != null && yearComboBox.EnumItems.Count > 0)))
                        {
                            yearComboBox.ShowRefButton = false;
                            yearComboBox.ShowComboButton = true;
                            IList<EnumItem> items = new List<EnumItem>();
                            foreach (PeriodDTO dr in periodOnlys)
                            {
                                if (base.CurrentUser.AccountantYear > Year)
                                {
                                    EnumItem item = new EnumItem();
                                    item.EnumId = ObjectID.NewObjectID().ToString();
                                    item.Code = dr.CurrentPeriod.ToString();
                                    item.Name = dr.CurrentPeriod.ToString();
                                    item.Id = ObjectID.NewObjectID().ToString();
                                    items.Add(item);
                                }
                                else
                                {
                                    if (dr.CurrentPeriod >= Period)
                                    {
                                        EnumItem item = new EnumItem();
                                        item.EnumId = ObjectID.NewObjectID().ToString();
                                        item.Code = dr.CurrentPeriod.ToString();
                                        item.Name = dr.CurrentPeriod.ToString();
                                        item.Id = ObjectID.NewObjectID().ToString();
                                        items.Add(item);
                                    }
                                }
                            }
                            yearComboBox.EnumItems = items;
                            yearComboBox.EnumName = dtoKeyWords.KeyName;
                            yearComboBox.AutoLoadData = false;
                            // If the login year is before Year, the default is Period. In the same
                            // year it is the later of Period and the login period, so Period 4 and
                            // login period 7 give "7". In a later year it is the login period.
                            if (periodService.GetYear(base.CurrentUser.LoginDate) < Year)
                            {
                                yearComboBox.Text = Period.ToString();
                            }
                            else
                            {
                                if (periodService.GetYear(base.CurrentUser.LoginDate) == Year)
                                {
                                    if (Period < periodService.GetPeriod(base.CurrentUser.LoginDate))
                                        yearComboBox.Text = periodService.GetPeriod(base.CurrentUser.LoginDate).ToString();
                                    else
                                        yearComboBox.Text = Period.ToString();
                                }
                                else
                                    yearComboBox.Text = periodService.GetPeriod(base.CurrentUser.LoginDate).ToString();
                            }
                        }
                        break;
                    // The department filter is pre-filled with CompanyName from the first row of
                    // the account table, or left empty when the table has no rows; the table is
                    // cleared after the read.
                    case "keydeptname":
                        string systemName = "";
                        UFTable recordSetAccount = _IAccount.GetModifyAccount();
                        if (null != recordSetAccount.DataTable && recordSetAccount.DataTable.Rows.Count > 0)
                        {
                            systemName = recordSetAccount.DataTable.Rows[0]["CompanyName"].ToString();
                            recordSetAccount.Clear();
                        }
                        TextBox txbSystemName = searchControl.FilterControls[dtoKeyWords.KeyName].SearcherControl1 as TextBox;
                        if (null != txbSystemName)
                        {
                            txbSystemName.Text = systemName;
                        }
                        break;
                    default:
                        break;
                }
            }
        }
    }


    /// <summary>
    /// 初始化查询条件控件
    /// </summary>
    private void InitSearchControl1()
    {
        // Builds a new search plan with fresh ids and one item per Datalist entry, in Datalist
        // order, with OrderNum counting from 1. The field name is the keyword name, which is the
        // key InitSearchCtrl later uses to find the control. Titles come from GetKeyName and are
        // empty when no definition matches.
        SearchPlanInfo spInfo = new SearchPlanInfo();
        spInfo.ID = ObjectID.NewObjectID();
        spInfo.PlanName = "FormReportPlan";
        SearchInfo sInfo = new SearchInfo();
        sInfo.ID = ObjectID.NewObjectID();
        sInfo.Name = "FormReportSI";
        spInfo.SearchInfo = sInfo;
        int sortid = 1;
        foreach (ReportKeyWordsDataDTO dto in Datalist)
        {
            SearchPlanItem item = new SearchPlanItem();
            // The department keyword becomes a text box limited to 30 characters.
            if (dto.KeyName.ToLower() == "keydeptname")
            {
                item.SearchItem = new SearchItem();
                item.SearchItem.ID = ObjectID.NewObjectID();
                item.SearchItem.IsSystem = false;
                item.SearchItem.CanFilterSearch = true;
                item.SearchItem.FieldName = dto.KeyName;
                item.SearchItem.FieldTitle = GetKeyName(KeyList, dto.KeyName);
                item.SearchItem.CtrlInfo = new SearchItemCtrlInfo();
                item.SearchItem.CtrlInfo.ID = ObjectID.NewObjectID();
                item.SearchItem.CtrlInfo.CanSQL = true;
                item.SearchItem.CtrlInfo.ShowComboButton = true;
                item.SearchItem.CtrlInfo.ShowRefButton = false;
                item.SearchItem.CtrlInfo.RefWhere = "";
                item.SearchItem.CtrlInfo.DropDownStyle = "";
                item.SearchItem.CtrlInfo.DropDownPanelID = "";
                item.SearchItem.CtrlInfo.ValueType = "Name";
                item.SearchItem.CtrlInfo.EnumName = "";
                item.SearchItem.CtrlInfo.MaxLength = 30;
                item.SearchItem.CtrlInfo.ControlType = ControlType.TextBox;
                item.OrderNum = sortid;
            }
            else if (dto.KeyName.ToLower() == "keyproof")
            {
                item.SearchItem = new SearchItem();
                item.SearchItem.ID = ObjectID.NewObjectID();
                item.SearchItem.IsSystem = false;
                item.SearchItem.CanFilterSearch = true;
                item.SearchItem.FieldName = dto.KeyName;
                item.SearchItem.FieldTitle = GetKeyName(KeyList, dto.KeyName);
                item.SearchItem.CtrlInfo = new SearchItemCtrlInfo();
                item.SearchItem.CtrlInfo.ID = ObjectID.NewObjectID();
                item.SearchItem.CtrlInfo.CanSQL = true;
                item.SearchItem.CtrlInfo.ShowComboButton = true;
                item.SearchItem.CtrlInfo.ShowRefButton = false;
                item.SearchItem.CtrlInfo.RefWhere = "";
                item.SearchItem.CtrlInfo.DropDownStyle = "";
                item.SearchItem.CtrlInfo.DropDownPanelID = "";
                item.SearchItem.CtrlInfo.ValueType = "Name";
                item.SearchItem.CtrlInfo.EnumName = "";
                item.SearchItem.CtrlInfo.MaxLength = 30;
                item.SearchItem.CtrlInfo.ControlType = ControlType.CheckBox;
                item.OrderNum = sortid;
            }
            else
            {
                item.SearchItem = new SearchItem();
                item.SearchItem.ID = ObjectID.NewObjectID();
                item.SearchItem.IsSystem = false;
                item.SearchItem.CanFilterSearch = true;
                item.SearchItem.FieldName = dto.KeyName;
                item.SearchItem.FieldTitle = GetKeyName(KeyList, dto.KeyName);
                item.SearchItem.CtrlInfo = new SearchItemCtrlInfo();
                item.SearchItem.CtrlInfo.ID = ObjectID.NewObjectID();
                item.SearchItem.CtrlInfo.ShowRefButton = false;
                item.SearchItem.CtrlInfo.ShowComboButton = true;
                item.SearchItem.CtrlInfo.AllowAdd = false;
                item.SearchItem.CtrlInfo.AllowEdit = false;
                item.SearchItem.CtrlInfo.CanSQL = true;
                item.SearchItem.CtrlInfo.ShowComboButton = true;
                item.SearchItem.CtrlInfo.ShowRefButton = false;
                item.SearchItem.CtrlInfo.RefWhere = "";
                item.SearchItem.CtrlInfo.DropDownStyle = "dropdownlist";
                item.SearchItem.CtrlInfo.DropDownPanelID = "";
                item.SearchItem.CtrlInfo.ValueType = "Name";
                item.SearchItem.CtrlInfo.EnumName = "";
                item.OrderNum = sortid;
                item.SearchItem.CtrlInfo.ControlType = ControlType.ComboBox;
            }
            spInfo.SearchPlanItems.Add(item);
            sortid++;
        }
        // DataBind creates the filter controls from the plan, and the pre-render handler then
        // needs them to be present.
        searchctrl.SearchPlan = spInfo;
        searchctrl.DataBind();
    }
    /// <summary>
    /// Called from script with the selected year as numeric text, which Convert.ToInt32 parses. It
    /// reloads startPeriod and derives Year and Period as InitSearchCtrl does, except that a later
    /// enable year keeps its own period. When the requested year equals Year, it returns only
    /// periods at or after Period; for any other year it returns the full list. For example, if
    /// Year matches the request and Period is 4, periods 1 to 3 are dropped.
    /// </summary>
    [AjaxMethod]
    public IList<PeriodDTO> GetPeriodList(string year)
    {
        string yearperiod = periodService.GetEnableYearAndPeriod();
        string[] arrayyp = yearperiod.Split('.');
        int Year = -1;
        int Period = -1;
        GetAccountYear();
        if (arrayyp.Length > 0)
        {
            Year = Convert.ToInt32(arrayyp[0]);
            Period = Convert.ToInt32(arrayyp[1]);
        }
        if (Year <= startPeriod.CurrentYear)
        {
            Year = startPeriod.CurrentYear;
            Period = startPeriod.CurrentPeriod;
        }
        List<PeriodDTO> periodList = new List<PeriodDTO>();
        IList<PeriodDTO> ds = periodService.GetPeriodOnlyList(Convert.ToInt32(year));
        if (year == (Year.ToString()) || Year == -1)
        {
            foreach (PeriodDTO row in ds)
            {
                if (row.CurrentPeriod >= Period)
                {
                    periodList.Add(row);
                }
            }
            return periodList;
        }
        else
        {
            return ds;
        }
    }
    /// <summary>
    /// 获得关键字
    /// </summary>
    private void GetKeyWords()
    {
        // keys starts with five fixed page keywords at indexes 0 to 4, and Datalist names follow
        // from index 5. keysQuery holds only the Datalist names, from index 0. For example,
        // Datalist KeyYear, KeyMonth gives keys of length 7 with keys[5]="KeyYear" and
        // keys[6]="KeyMonth", and keysQuery of length 2. Each KeyName is inserted between double
        // quotes as it is.
        int count = 0;
        int Num = -1;
        StringBuilder pageStr = new StringBuilder();    //数组列表字符
        StringBuilder findpageStr = new StringBuilder();//保存查询数组列表
        count = Datalist.Count + 5;                       //加页面关键字用（reportName，createDate,createToDate,createor,ReportFlag）
        Num = 5;
        findpageStr.Append("var keys = new Array(" + count + ");").Append("\r\n");
        findpageStr.Append("keys[0] = \"reportName\";").Append("\r\n");       //查询关键字
        findpageStr.Append("keys[1] = \"createDate\";").Append("\r\n");//查询关键字
        findpageStr.Append("keys[2] = \"createToDate\";").Append("\r\n");     //查询关键字
        findpageStr.Append("keys[3] = \"createor\";").Append("\r\n");         //查询关键字
        findpageStr.Append("keys[4] = \"ReportFlag\";").Append("\r\n");       //查询关键字
        pageStr.Append("var keysQuery = new Array(" + Datalist.Count + ");").Append("\r\n");        //查询关键字列表
        int sortId = 0;
        foreach (ReportKeyWordsDataDTO info in Datalist)
        {
            findpageStr.Append("keys[" + Num + "] = \"" + info.KeyName + "\";").Append("\r\n");        //查询关键字
            pageStr.Append("keysQuery[" + sortId + "] = \"" + info.KeyName + "\";").Append("\r\n");        //查询关键字
            Num++;
            sortId++;
        }
        // When there are no keywords, the notice rows are set once and the search control is
        // hidden, so no empty filter panel is shown.
        if (Datalist.Count < 1)
        {
            if (KeyWordsTable.Length < 1)
                KeyWordsTable = ""
                + "<tr><td class=\"alert\" height=\"60\"  style=\"margin-top: 10px; padding-left:20px;font-size:12px;\">"
                + "  "
                + "还没设置查询条件"
                + "<br><br>"
                + " &nbsp;&nbsp;&nbsp;&nbsp;1.你可以在T-UFO报表中心设置查询条件"
                + "<br><br>"
                + " &nbsp;&nbsp;&nbsp;&nbsp;2.可以不设置查询条件，直接进入报表"
                + "<br><br></td></tr>";
            searchctrl.Visible = false;
        }
        keyStr = pageStr.ToString();
        findkeyStr = findpageStr.ToString();
    }
    /// <summary>
    /// Matches by trimmed, lowercased name and returns the first match's KeyText, or an empty
    /// string when no definition matches.
    /// </summary>
    private string GetKeyName(List<ReportKeyWordsDTO> list, string keyName)
    {
        foreach (ReportKeyWordsDTO item in list)
        {
            if (item.KeyName.ToLower().Trim() == keyName.ToLower().Trim())
            {
                return item.KeyText;
            }
        }
        return "";
    }

    /// <summary>
    /// 返回报表查询
    /// </summary>
    /// <param name="sender"></param>
    /// <param name="e"></param>
    protected void btnBack_Click(object sender, EventArgs e)
    {
        // The return URL is decoded from the query string; if IsLocalUrl rejects it, nothing is
        // redirected and the page stays as it is.
        string returnUrl = Server.UrlDecode(HttpGetter.GetString("returnUrl"));
        if (IsLocalUrl(returnUrl))
        {
            Response.Redirect(returnUrl);
        }
    }

    /// <summary>
    /// Empty input is rejected. An absolute non-file URL is accepted only with the http or https
    /// scheme and the same host as the current request; the port is not compared. Anything else is
    /// checked as text: a colon with no slash, or a colon before the first slash, marks a scheme
    /// such as "javascript:" or "file:" and is rejected. A leading "//", "/\" or "\" is rejected
    /// because browsers read these as links to another host. For example, "/report/list.aspx"
    /// passes and "//other/x" fails.
    /// </summary>
    private bool IsLocalUrl(string url)
    {
        if (string.IsNullOrEmpty(url))
        {
            return false;
        }
        Uri absolute;
        if (Uri.TryCreate(url, UriKind.Absolute, out absolute) && !absolute.IsFile)
        {
            return (absolute.Scheme == Uri.UriSchemeHttp || absolute.Scheme == Uri.UriSchemeHttps)
                && string.Equals(absolute.Host, Request.Url.Host, StringComparison.OrdinalIgnoreCase);
        }
        string trimmed = url.Trim();
        if (trimmed.IndexOf(':') != -1 && (trimmed.IndexOf('/') == -1 || trimmed.IndexOf(':') < trimmed.IndexOf('/')))
        {
            return false;
        }
        return !(trimmed.StartsWith("//") || trimmed.StartsWith("/\\") || trimmed.StartsWith("\\"));
    }

    /// <summary>
    /// Checks each comma-separated id through HasSameReport. A non-empty result, which is a
    /// template name, is added to names, and otherwise the id is added to idsNew. The result is
    /// object-literal text: with ids "a,b" where only a matches a template named R1, it returns
    /// {result:true,names:"R1",idsNew:"b"}. Names are inserted as they are, without escaping.
    /// </summary>
    [AjaxMethod]
    public string CheckExists(string idstring, string paras)                    
    {
        string[] ids = idstring.Split(',');
        string idsHasSame = "";
        string idsNew = "";
        foreach (string id in ids)
        {
            string resultTemplate = HasSameReport(id, paras);
            if (resultTemplate != "")
            {
                if (idsHasSame != "")
                    idsHasSame += ",";
                idsHasSame += resultTemplate;
            }
            else
            {
                if (idsNew != "")
                    idsNew += ",";
                idsNew += id.ToString();
            }
        }
        string result = "{result:" + (idsHasSame != "" ? "true" : "false") + ",";
        result += "names:\"" + idsHasSame + "\",";
        result += "idsNew:\"" + idsNew + "\"";
        result += "}";

        return result;
    }
    /// <summary>
    /// The local Datalist here is separate from the page field and is used only to test whether the
    /// template has any keywords. paras is a list of name=value pairs joined by "&amp;". A keyword
    /// is kept only when some pair starts with its name followed by "=", and the last such pair
    /// sets its KeyValue, so "KeyMonth=3" gives "3". KeyProof is always skipped. Empty paras, or a
    /// template with no keywords, fills the list through SetKeyList instead. The method returns the
    /// template name on a match and an empty string otherwise.
    /// </summary>
    public string HasSameReport(string templateId, string paras)
    {
        //报表关键字列表
        List<ReportKeyWordsDataDTO> Datalist = keyWordsService.GetTemplateKeyWords(new Guid(templateId));
        //查找关键字列表
        string name = "";
        List<ReportKeyWordsDataDTO> keyList = new List<ReportKeyWordsDataDTO>();
        SetKeyList(keyList, templateId);
        List<ReportKeyWordsDataDTO> findKeyList = new List<ReportKeyWordsDataDTO>();
        string[] reportParas = null;

        if (paras != "")
        {
            reportParas = paras.Split('&');
            foreach (ReportKeyWordsDataDTO item in keyList)
            {
                if (String.Compare(item.KeyName, "KeyProof", StringComparison.OrdinalIgnoreCase) != 0)
                {
                    bool flag = false;
                    foreach (string parastring in reportParas)
                    {
                        if (parastring.IndexOf(item.KeyName + "=") == 0)
                        {
                            flag = true;
                            item.KeyValue = parastring.Substring((item.KeyName + "=").Length);
                        }
                    }
                    if (flag)
                    {
                        findKeyList.Add(item);
                    }
                }
            }
        }
        else
        {
            SetKeyList(findKeyList, templateId);
        }
        if (Datalist.Count == 0)
        {
            findKeyList = new List<ReportKeyWordsDataDTO>();
            SetKeyList(findKeyList, templateId);
        }
        if (_IReportInterface.HasSameReport(templateId, findKeyList))
        {
            ReportTemplateBasicDTO templateBasicDTO = _ITemplateInterface.GetTemplateBasicByID(new Guid(templateId));
            name = templateBasicDTO.TemplateName;
            return name;
        }
        return name;
    }
}
