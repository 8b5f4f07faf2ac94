/*
 * Builds a search page for report templates with two search panels: one lists only the keyword
 * conditions of the chosen template or templates, and the other combines fixed template fields
 * with those same keywords. Page_Load reads the query string on every request and calls InitForm
 * only on the first one. InitForm runs InitPageForm to resolve templateId and fill Datalist, then
 * emits script arrays, binds both search plans, and hooks pre-render handlers that fill default
 * values through InitSearchCtrl. The fields Datalist, KeyList, startPeriod, templateId and mode
 * carry state between these steps. GetPeriodList answers client Ajax calls, and btnBack redirects
 * only to a return URL that IsLocalUrl accepts.
 */
using System;
using System.Collections;
using System.Text;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Collections.Generic;
using Ufida.T.EAP.WebControls;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.FormReport.UI;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.FormReport.Interface;
using Ufida.T.SM.PeriodSetting.DTO;
using Ufida.T.SM.PeriodSetting.Interface;
using Ufida.T.SM.FunctionEnableSetting.Interface;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.EAP.UFWeb.UI;
using Ufida.T.EAP.WebControls.LANVAVIA;
using Ufida.T.EAP.FormReport.DTO;
using Ufida.T.EAP.CommonInterface.SystemManagement;
using Ufida.T.EAP.SearchControl;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.Domains;
using AjaxPro;

/// <summary>
/// AjaxPro exposes the methods marked AjaxMethod, here GetPeriodList, to client script under the
/// ReportPage namespace. The Utility registration in Page_Load is what makes them callable.
/// </summary>
[AjaxNamespace("ReportPage")]
public class FormReport_search : FormReportControlerBase
{
    /// <summary>
    /// These controls are bound from page markup by ID. InitSearchCtrl compares the ID of
    /// searchctr2 as a literal string, so renaming that control changes which client handler and
    /// default values it receives.
    /// </summary>
    protected Ufida.T.EAP.WebControls.Tab Tab1;
    protected Ufida.T.EAP.WebControls.Tab Tab2;
    protected Ufida.T.EAP.WebControls.TabStrip FormRptTab;
    /// <summary>
    /// Holds one filter per keyword in Datalist and nothing else; GetKeyWords hides it when
    /// Datalist is empty.
    /// </summary>
    protected Ufida.T.EAP.SearchControl.SimpleSearchControl searchctrl;
    protected Ufida.T.EAP.WebControls.PageView PageView1;
    /// <summary>
    /// Holds the fixed template fields (class, name, report name, creation date, creator), then the
    /// keywords, then ReportFlag.
    /// </summary>
    protected Ufida.T.EAP.SearchControl.SimpleSearchControl searchctr2;
    protected Ufida.T.EAP.WebControls.PageView PageView2;
    protected Ufida.T.EAP.WebControls.MultiPage RadMultiPage1;
    protected System.Web.UI.WebControls.Button btnBack;
    protected System.Web.UI.HtmlControls.HtmlForm form1;

    /// <summary>
    /// Each service is fetched from ServiceFactory when the page instance is built, so every
    /// request, including Ajax calls, gets its own references.
    /// </summary>
    protected IPeriodService periodService = ServiceFactory.getService(typeof(IPeriodService)) as IPeriodService;

    /// <summary>
    /// Supplies every keyword definition (KeyList) and the keyword list of each template
    /// (Datalist).
    /// </summary>
    protected IKeyWords keyWordsService = ServiceFactory.getService(typeof(IKeyWords)) as IKeyWords; 
    /// <summary>
    /// Used only for the company-name default of the keydeptname keyword.
    /// </summary>
    protected IAccount _IAccount = ServiceFactory.getService(typeof(IAccount)) as IAccount;
    protected IFunctionEnable functionEnableService = ServiceFactory.getService(typeof(IFunctionEnable)) as IFunctionEnable;
    protected IAccountOptionService accountOptionService = ServiceFactory.getService(typeof(IAccountOptionService)) as IAccountOptionService;

    /// <summary>
    /// Read in InitSearchCtrl for the ContainsWithoutAccount option, which decides whether the
    /// keyproof box starts checked.
    /// </summary>
    private IAccountOptionService accOptionService = ServiceFactory.getService(typeof(Ufida.T.SM.AccountOption.Interface.IAccountOptionService)) as Ufida.T.SM.AccountOption.Interface.IAccountOptionService;

    /// <summary>
    /// GetAccountYear replaces this default instance. Period defaults use its CurrentYear and
    /// CurrentPeriod, so GetAccountYear must run before InitSearchCtrl or GetPeriodList read them.
    /// </summary>
    protected PeriodDTO startPeriod = new PeriodDTO();
    /// <summary>
    /// Raw query-string value. It may be one template GUID, a comma-separated list, a report type
    /// (class node) ID, or empty.
    /// </summary>
    protected string templateId = "";
    /// <summary>
    /// HTML table row with a hint, set only when the chosen templates have no keywords.
    /// </summary>
    protected string KeyWordsTable = "";
    protected string pageTitle = "";
    /// <summary>
    /// Script text that declares keysQuery, holding only the keyword names; built in GetKeyWords.
    /// </summary>
    protected string keyStr = "";
    /// <summary>
    /// Script text that declares keys, holding the seven fixed field names followed by the keyword
    /// names; built in GetKeyWords.
    /// </summary>
    protected string findkeyStr = "";
    /// <summary>
    /// Lowercased query value. When it is empty, InitPageForm sets it to "find" and forces mode to
    /// 1.
    /// </summary>
    protected string pageFlag = "";
    protected string typeName = "";
    protected string source = "";       // 来自菜单, 设计
    /// <summary>
    /// Every keyword definition, sorted by ID. GetKeyName searches it to turn a key name into its
    /// display text.
    /// </summary>
    private List<ReportKeyWordsDTO> KeyList = new List<ReportKeyWordsDTO>();
    /// <summary>
    /// Keywords of the selected template or templates, merged without duplicate names and sorted by
    /// SortId. Its order sets the order of keyword fields in both search plans and in the script
    /// arrays.
    /// </summary>
    private List<ReportKeyWordsDataDTO> Datalist = new List<ReportKeyWordsDataDTO>();

    // 模式（0-查询并直接进入分析界面 1-在查询界面中查询 2-查询并直接进入分析界面，界面中无设置条件按钮）
    protected int mode = 0;

    // 是否多个模板相关联
    protected bool isMoreIds = false;

    /// <summary>
    /// Hides the inherited member with a typed cast of Context.Profile.
    /// </summary>
    protected new System.Web.Profile.DefaultProfile Profile
    {
        get
        {
            return (System.Web.Profile.DefaultProfile)this.Context.Profile;
        }
    }
    /// <summary>
    /// Hides the inherited member and returns the current context's application instance.
    /// </summary>
    protected new System.Web.HttpApplication ApplicationInstance
    {
        get
        {
            return this.Context.ApplicationInstance;
        }
    }
    #region "web page init"
    /// <summary>
    /// The query values are read on postbacks too, so handlers such as btnBack_Click still see
    /// templateId and mode. The name is HTML-encoded before it can reach the page output. A comma
    /// anywhere sets isMoreIds; for example, "a,b" and a trailing "a," both count as several
    /// templates.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        typeName = this.Server.HtmlEncode((HttpGetter.GetString("templateName"))); 
        mode = HttpGetter.GetInt("mode");                       // 进入模式
        templateId = HttpGetter.GetString("templateId");         // 模板ID
        isMoreIds = (templateId.IndexOf(",") != -1);            // 相关联

        // Registration runs on every request, postbacks included, so client script can always
        // reach GetPeriodList.
        Utility.RegisterTypeForAjaxNonDefaultScript(typeof(FormReport_search));

        if (!this.Page.IsPostBack)
        {
            InitForm();
        }
    }

    /// <summary>
    /// The order of calls matters. InitPageForm must fill Datalist and KeyList before GetKeyWords
    /// and both InitSearchControl methods read them. GetAccountYear must set startPeriod before the
    /// pre-render handlers, which run later in the page cycle, compute period defaults.
    /// </summary>
    protected override void InitForm()
    {
        this.Tab2.Text = this.GetResourceName("FPTool0004");
        this.Tab1.Text = this.GetResourceName("FPTool0011");

        InitPageForm();

        GetKeyWords();
        InitSearchControl1();
        InitSearchControl2();

        // These handlers fire when each search control pre-renders its filters, after its plan has
        // been bound. That is why default values can be written into the generated controls there.
        this.searchctrl.PreRenderFilterControl += new EventHandler(searchctrl_PreRenderFilterControl);
        this.searchctr2.PreRenderFilterControl += new EventHandler(searchctrl_PreRenderFilterControl2);
        GetAccountYear();

        // Client-side hover and press styling for the back button.
        btnBack.Attributes.Add("onmouseover", "this.className='btn_hover'");
        btnBack.Attributes.Add("onMouseOut", "this.className='btn_normal'");
        btnBack.Attributes.Add("onmousedown", "this.className='btn_normal'");
        btnBack.Text = this.GetResourceName("FPCommon21");

        // Mode 2 is the only case that keeps the back button visible. Mode may already have been
        // forced to 1 by InitPageForm when pageFlag was missing.
        if (mode != 2)
        {
            this.btnBack.Visible = false;
        }
    }

    /// <summary>
    /// Resolves templateId into a display name and a merged keyword list, sorts both lists, then
    /// picks the selected tab from mode and source.
    /// </summary>
    private void InitPageForm()
    {
        // Becomes false when templateId is empty or is a GUID that names no template; both cases
        // are then treated as a type node. Any other value, such as a comma list, leaves it true.
        bool templateNotNull = true;
        if (PageCommon.IsGuidValidate(templateId))
        {
            ITemplateInterface templateBll = ServiceFactory.getService(typeof(ITemplateInterface)) as ITemplateInterface;
            // A template name found here replaces the encoded templateName from the query string.
            ReportTemplateBasicDTO baseTemplate = templateBll.GetTemplateBasicByID(new Guid(templateId));
            if (baseTemplate != null && baseTemplate.TemplateName.Length > 0)
            {
                typeName = this.Server.HtmlEncode(baseTemplate.TemplateName);
            }
            else
            {
                templateNotNull = false;
            }
        }
        else if (templateId == "")
        {
            //模板id为""，即为自定义查询中直接选择的节点id，nodeId
            templateNotNull = false;
        }
        // A copy is kept because the type-node path replaces it with the expanded ID list. The
        // original templateId is still needed by IsTemplateClassNode at the end.
        string oldTempldateId = templateId;

        KeyList = keyWordsService.GetAllKeyWords();

        // Only a single, existing template takes this shortcut; lists and type nodes take the
        // merging path.
        if (!isMoreIds && templateNotNull && templateId.Length > 0)
        {
            // 只有一个模板id时
            Datalist = keyWordsService.GetTemplateKeyWords(new Guid(oldTempldateId));
        }
        else
        {
            // 多个模板id或类节点时
            if (!templateNotNull)       // id为类节点时，取类节点下的模板id
            {
                // Replaces the type ID with a comma list of every template under it. The list ends
                // with a comma, so Split yields an empty last element, which goes through the same
                // IsGuidValidate check.
                oldTempldateId = GetTemplateIdsByTypeId(templateId);

            }
            // Entries that fail IsGuidValidate are skipped. If the first entry is skipped, the
            // first valid one is merged into the empty initial Datalist, which still takes all of
            // its keywords.
            string[] ids = oldTempldateId.Split(',');
            for (int i = 0; i < ids.Length;i++)
            {
                if (PageCommon.IsGuidValidate(ids[i]))
                {
                    // The first template's list is taken whole; later lists add only names not
                    // already present. For example, [keyyear, keymonth] merged with [KeyYear,
                    // keydeptname] gives [keyyear, keymonth, keydeptname].
                    if (i == 0)
                    {
                        Datalist = keyWordsService.GetTemplateKeyWords(new Guid(ids[i]));
                    }
                    else
                    {
                        List<ReportKeyWordsDataDTO> iList = keyWordsService.GetTemplateKeyWords(new Guid(ids[i]));
                        foreach (ReportKeyWordsDataDTO dto in iList)
                        {
                            bool isAdd = true;
                            foreach (ReportKeyWordsDataDTO d in Datalist)
                            {
                                // Names are compared ignoring case. Because Datalist grows inside
                                // this loop, a name repeated within one later list is also added
                                // only once.
                                if (d.KeyName.Equals(dto.KeyName, StringComparison.CurrentCultureIgnoreCase))
                                {
                                    //已有不添加
                                    isAdd = false;
                                    break;
                                }

                            }
                            if (isAdd)
                            {
                                Datalist.Add(dto);
                            }
                        }

                    }

                }
            }
        }

        // Both lists are sorted with comparers built from the property names ID and SortId and
        // ascending order. Any field order that follows depends on this sort.
        Reverser<ReportKeyWordsDTO> keysReserver = new Reverser<ReportKeyWordsDTO>(new ReportKeyWordsDTO(), "ID", ReverserInfo.Direction.ASC);
        KeyList.Sort(keysReserver);

        Reverser<ReportKeyWordsDataDTO> datasReserver = new Reverser<ReportKeyWordsDataDTO>(new ReportKeyWordsDataDTO(), "SortId", ReverserInfo.Direction.ASC);
        Datalist.Sort(datasReserver);

        // Client functions for tab switching are attached as onclick attributes.
        this.Tab1.Attributes.Add("onclick", "HandleTab1Click()");
        this.Tab2.Attributes.Add("onclick", "HandleTab2Click()");
        // When pageFlag is missing, mode becomes 1 whatever was passed. For example, mode=0
        // without pageFlag ends on the second tab with the back button hidden.
        pageFlag = HttpGetter.GetString("pageFlag").ToLower();
        if (pageFlag.Length < 1)
        {
            pageFlag = "find";
            mode = 1;
        }

        source = HttpGetter.GetString("source");

        this.pageTitle = this.GetResourceName("FPtitle028");
        // The design source hides the custom query tab and returns early, skipping both the tab
        // selection and the class-node check below.
        if (source.ToLower() == "design")           // 如果是设计，则不显示自定义查询标签
        {
            this.Tab2.Visible = false;
            return;
        }
        else
        {
            // Modes 0 and 2 open on the first tab and page; every other mode opens on the second.
            if (mode == 0 ||
                mode == 2)       // 直接进入分析界面
            {
                this.FormRptTab.SelectedIndex = 0;
                this.RadMultiPage1.SelectedIndex = 0;
            }
            else
            {
                this.FormRptTab.SelectedIndex = 1;
                this.RadMultiPage1.SelectedIndex = 1;
            }

            // The menu source always selects the second tab, overriding the mode-based choice.
            if (source.Equals("menu", StringComparison.CurrentCultureIgnoreCase))     // 如果菜单进入,则选中自定义查询标签
            {
                this.FormRptTab.SelectedIndex = 1;
                this.RadMultiPage1.SelectedIndex = 1;
            }
        }

        // Checks the original templateId, not the expanded list, so an empty ID or a type ID hides
        // the first tab.
        if (IsTemplateClassNode(templateId))
        {
            // 如果传参数为类节点，不显示默认模板标签
            this.Tab1.Visible = false;
        }
    }

    /// <summary>
    /// Returns true for an empty ID, and for a single GUID that GetReportTypeByID resolves to a
    /// type with a non-empty TypeID. A comma list, a non-GUID value, or a GUID with no such type
    /// returns false.
    /// </summary>
    private  bool IsTemplateClassNode(string templateId)
    {
        bool isClassNode = false;
        if (String.IsNullOrEmpty(templateId))
        {
            //如果是类节点的id为空
            isClassNode = true;
        }
        else
        {
            if (templateId.Split(',').Length > 1)
            {
                //如果id个数大于1，即为多个报告模板
                isClassNode = false;
            }
            else 
            {
                if (PageCommon.IsGuidValidate(templateId))
                {
                    //单个类id且不为空

                    IReportType service = ServiceFactory.getService(typeof(IReportType)) as IReportType;
                    ReportTypeDTO dto = service.GetReportTypeByID(new Guid(templateId));
                    if (dto != null && !String.IsNullOrEmpty(dto.TypeID))
                    {
                        isClassNode = true;
                    }
                }
            }
        }
        return isClassNode;
    }

    /// <summary>
    /// 通过父id查询父节点下面的所有类节点
    /// </summary>
    /// <param name="parentID"></param>
    /// <returns></returns>
    private List<ReportTypeDTO> GetReportTypeDTOListByParentID(String parentID)
    {
        // Collects only two levels under parentID: its direct children, then the children of each
        // of those. Deeper levels and the parent itself are left out; the caller adds the parent.
        // parentID must parse as a Guid.
        IReportType service = ServiceFactory.getService(typeof(IReportType)) as IReportType;
        List<ReportTypeDTO> tempList = service.GetReportTypeByParentID(new Guid(parentID));
        List<ReportTypeDTO> childList = new List<ReportTypeDTO>();
        List<ReportTypeDTO> list4parentid;
        foreach (ReportTypeDTO dto in tempList)
        {
            // Each direct child's TypeID is parsed as a Guid to fetch that child's own children.
            list4parentid = service.GetReportTypeByParentID(new Guid(dto.TypeID));
            if (list4parentid != null && list4parentid.Count != 0)
            {
                childList.AddRange(list4parentid);
            }
        }
        // The grandchildren are appended to the list returned by the service, so the result lists
        // all children first and then all grandchildren.
        tempList.AddRange(childList);
        return tempList;
    }

    /// <summary>
    /// 通过类型id得到该节点下的所有报告模板id
    /// </summary>
    /// <param name="typeId"></param>
    /// <returns></returns>
    private string GetTemplateIdsByTypeId(string typeId)
    {
        // Gathers the ID of every template under a type. An empty typeId searches every report
        // type; otherwise it searches the type, its children and its grandchildren. Each ID is
        // followed by a comma; for example, two templates give "g1,g2,". The result is an empty
        // string when there are none.
        string retStr = "";
        List<ReportTypeDTO> typeList = null;
        IReportType service = ServiceFactory.getService(typeof(IReportType)) as IReportType;
        ITemplateInterface tempService = ServiceFactory.getService(typeof(ITemplateInterface)) as ITemplateInterface;

        if (String.IsNullOrEmpty(typeId))
        {
            typeList = service.GetAllReportType();
        }
        else
        {
            typeList = GetReportTypeDTOListByParentID(typeId);

            ReportTypeDTO dto = service.GetReportTypeByID(new Guid(typeId));
            // The node itself is added last. If the lookup returns null, the null check in the
            // loop skips it.
            typeList.Add(dto);
        }
        if (typeList != null)
        {
            foreach (ReportTypeDTO t in typeList)
            {
                if (t != null && !string.IsNullOrEmpty(t.TypeID))
                {
                    // Enum.Parse accepts a member name or a numeric string from SubSysId and
                    // throws ArgumentException when neither matches ReportSubSysDTO.
                    List<ReportTemplateBasicDTO> tempList = tempService.GetTemplateBasicByTypeID((ReportSubSysDTO)Enum.Parse(typeof(ReportSubSysDTO), t.SubSysId), new Guid(t.TypeID.ToString()));
                    foreach (ReportTemplateBasicDTO baseTemplateDTO in tempList)
                    {
                        if (baseTemplateDTO != null)
                        {
                            retStr += baseTemplateDTO.TemplateID +",";
                        }
                    }
                }
            }
        }
        return retStr;
    }
    #endregion   

    private void GetAccountYear()
    {
        // Must run before any period default is computed from startPeriod; GetPeriodList calls it
        // again because Ajax requests skip InitForm.
        startPeriod = PageCommon.GetAccountYear();
    }

    // 检索控件呈现前初始化关键字条件
    private void searchctrl_PreRenderFilterControl(object sender, EventArgs e)
    {
        // Fills the keyword defaults of the first search control. Inside InitSearchCtrl, behavior
        // differs by control ID, not by the type argument.
        InitSearchCtrl(searchctrl, "create");
    }
    #region 关键字的查询控件
    // 检索控件呈现前初始化关键字条件
    private void searchctrl_PreRenderFilterControl2(object sender, EventArgs e)
    {
        //给会计年、会计期间取值
        InitSearchCtrl(searchctr2, "query");
        // Keyword defaults are filled first, then the fixed template fields of the second control.
        InitSearchControl2FirmInfo();
    }

    /// <summary>
    /// Writes default values into the keyword controls of one search control. The default year and
    /// period come from the enable string "year.period" together with startPeriod. If the enable
    /// year is at or below the start year, both values come from startPeriod; otherwise the enable
    /// year is kept but the period still comes from startPeriod. For example, "5.3" with start 6/1
    /// gives 6/1, and "7.3" with start 6/1 gives 7/1.
    /// </summary>
    private void InitSearchCtrl(Ufida.T.EAP.SearchControl.SimpleSearchControl searchControl, string type)
    {
        UFTable uftable = new UFTable();

        string enableyears = this.periodService.GetEnableYearAndPeriod();
        string[] enablearray = enableyears.Split('.');
        int currentyear = -1;
        int currentuum = -1;
        if (enablearray.Length > 0)
        {
            currentyear = Convert.ToInt32(enablearray[0]);
            currentuum = Convert.ToInt32(enablearray[1]);
        }

        if (currentyear <= startPeriod.CurrentYear)
        {
            currentyear = startPeriod.CurrentYear;
            currentuum = startPeriod.CurrentPeriod;
        }
        else
        {
            currentuum = startPeriod.CurrentPeriod;
        }
        // An option value of "1" starts the keyproof box checked; any other value leaves it
        // unchecked.
        Ufida.T.SM.AccountInfo.DTO.AccInformationDTO containwithoutaccount = accOptionService.GetAccountInfo("", "ContainsWithoutAccount");
        if (Datalist.Count > 0)
        {
            foreach (ReportKeyWordsDataDTO dto in Datalist)
            {
                // Key names are matched in lowercase. Keywords other than these four get no
                // default.
                switch (dto.KeyName.ToLower())
                {
                    case "keyproof":
                        System.Web.UI.WebControls.CheckBox proof = searchControl.FilterControls[dto.KeyName].SearcherControl1 as System.Web.UI.WebControls.CheckBox;
                        proof.Checked = false;
                        if (containwithoutaccount.Value == "1")
                        {
                            proof.Checked = true;
                        }
                        break;
                    // The year combo is filled only while it has no items, so a combo that already
                    // has items keeps them and its text.
                    case "keyyear":
                        uftable = periodService.GetYears();
                        RefComboBox yearDropDown = searchControl.FilterControls[dto.KeyName].SearcherControl1 as RefComboBox; 
                        // The client click handler is chosen by control ID so each panel reacts to
                        // its own year combo.
                        if (searchControl.ID.ToLower() == "searchctr2")
                        {
                            yearDropDown.OnComboClick = "onYearComboClickHandler2";
                        }
                        else
                        {
                            yearDropDown.OnComboClick = "onYearComboClickHandler";
                        }
                        if (yearDropDown != null && uftable != null && uftable.DataTable != null && (yearDropDown.EnumItems == null || yearDropDown.EnumItems.Count == 0))
                        {
                            yearDropDown.ShowRefButton = false;
                            yearDropDown.ShowComboButton = true;

                            IList<EnumItem> objects = new List<EnumItem>();

                            // A blank first item lets the user clear the choice.
                            EnumItem eitem = new EnumItem();
                            eitem.EnumId = ObjectID.NewObjectID().ToString();
                            eitem.Code = "";
                            eitem.Name = "";
                            eitem.Id = ObjectID.NewObjectID().ToString();
                            objects.Add(eitem);

                            foreach (System.Data.DataRow row in uftable.DataTable.Rows)
                            {
                                // Only years from the first column of GetYears at or after the
                                // start year are listed.
                                if (startPeriod.CurrentYear <= Convert.ToInt32(row[0]))
                                {
                                    eitem = new EnumItem();
                                    eitem.EnumId = ObjectID.NewObjectID().ToString();
                                    eitem.Code = row[0].ToString();
                                    eitem.Name = row[0].ToString();
                                    eitem.Id = ObjectID.NewObjectID().ToString();
                                    objects.Add(eitem);
                                }
                            }
                            yearDropDown.EnumItems = objects;
                            yearDropDown.EnumName = dto.KeyName;
                            yearDropDown.AutoLoadData = false;
                            
                            // The default is the later of the login year and the computed year.
                            // For example, login year 8 with computed year 7 shows "8", and login
                            // year 6 shows "7".
                            if(periodService.GetYear(this.CurrentUser.LoginDate) < currentyear)
                                yearDropDown.Text = currentyear.ToString();
                            else
                                yearDropDown.Text = periodService.GetYear(this.CurrentUser.LoginDate).ToString();
                        }
                        break;
                    // The period list comes from CurrentUser.AccountantYear. If that year is after
                    // the computed year, every period is listed; otherwise only periods at or
                    // after the computed period are listed. For example, periods 1 to 12 with a
                    // computed period of 3 give a blank item plus 3 to 12.
                    case "keymonth":
                        //给会计期间取值
                        IList<Ufida.T.SM.PeriodSetting.DTO.PeriodDTO> periodlist = periodService.GetPeriodOnlyList(CurrentUser.AccountantYear) as List<Ufida.T.SM.PeriodSetting.DTO.PeriodDTO>;
                        // The year table serves here only as a non-null condition for filling the
                        // period combo.
                        uftable = periodService.GetYears();
                        RefComboBox periodCombo = searchControl.FilterControls[dto.KeyName].SearcherControl1 as RefComboBox;

                        if (periodCombo != null && uftable != null && uftable.DataTable != null && (periodCombo.EnumItems == null || periodCombo.EnumItems.Count == 0))
                        {
                            periodCombo.ShowRefButton = false;
                            periodCombo.ShowComboButton = true;

                            IList<EnumItem> objects = new List<EnumItem>();

                            EnumItem eitem = new EnumItem();
                            eitem.EnumId = ObjectID.NewObjectID().ToString();
                            eitem.Code = "";
                            eitem.Name = "";
                            eitem.Id = ObjectID.NewObjectID().ToString();
                            objects.Add(eitem);

                            foreach (PeriodDTO period in periodlist)
                            {
                                if (CurrentUser.AccountantYear > currentyear)
                                {
                                    eitem = new EnumItem();
                                    eitem.EnumId = ObjectID.NewObjectID().ToString();
                                    eitem.Code = period.CurrentPeriod.ToString();
                                    eitem.Name = period.CurrentPeriod.ToString();
                                    eitem.Id = ObjectID.NewObjectID().ToString();
                                    objects.Add(eitem);
                                }
                                else
                                {
                                    if (period.CurrentPeriod >= currentuum)
                                    {
                                        eitem = new EnumItem();
                                        eitem.EnumId = ObjectID.NewObjectID().ToString();
                                        eitem.Code = period.CurrentPeriod.ToString();
                                        eitem.Name = period.CurrentPeriod.ToString();
                                        eitem.Id = ObjectID.NewObjectID().ToString();
                                        objects.Add(eitem);
                                    }
                                }
                            }
                            periodCombo.EnumItems = objects;
                            periodCombo.EnumName = dto.KeyName;
                            periodCombo.AutoLoadData = false;

                            // The default period depends on the login year. If it is before the
                            // computed year, the computed period is used. In the same year, the
                            // later of the two periods is used; for example, computed 3 and login
                            // 5 gives "5". In a later year, the login period is used.
                            if (periodService.GetYear(this.CurrentUser.LoginDate) < currentyear)
                            {
                                periodCombo.Text = currentuum.ToString();
                            }
                            else
                            {
                                if (periodService.GetYear(this.CurrentUser.LoginDate) == currentyear)
                                {
                                    if (currentuum < periodService.GetPeriod(this.CurrentUser.LoginDate))
                                        periodCombo.Text = periodService.GetPeriod(this.CurrentUser.LoginDate).ToString();
                                    else
                                        periodCombo.Text = currentuum.ToString();
                                }
                                else
                                    periodCombo.Text = periodService.GetPeriod(this.CurrentUser.LoginDate).ToString();
                            }
                        }
                        break;

                    // The company name comes from the first row of GetModifyAccount. The first
                    // panel shows it, and searchctr2 is left blank.
                    case "keydeptname":
                        //会计主体默认取值
                        string accountName = "";

                        UFTable modify = _IAccount.GetModifyAccount();

                        if (modify.DataTable != null && modify.DataTable.Rows.Count > 0)
                        {
                            accountName = modify.DataTable.Rows[0]["CompanyName"].ToString();
                            // The table is cleared once the name has been read from it.
                            modify.Clear();
                        }
                        System.Web.UI.WebControls.TextBox textBox = searchControl.FilterControls[dto.KeyName].SearcherControl1 as System.Web.UI.WebControls.TextBox;

                        if (textBox != null)
                        {
                            if (searchControl.ID.ToLower() == "searchctr2")
                            {
                                textBox.Text = "";
                            }
                            else
                            {
                                textBox.Text = accountName;
                            }
                        }
                        break;
                }
            }
        }
    }
    #endregion

    #region 生成查询条件
    /// <summary>
    /// Builds one plan item per Datalist entry, in Datalist order, with OrderNum starting at 1.
    /// keydeptname becomes a text box limited to 30 characters, keyproof a check box, and every
    /// other key a drop-down list filled later in InitSearchCtrl. FieldName is the key name, which
    /// InitSearchCtrl uses to look up FilterControls. The title is the KeyList text, or empty when
    /// no definition matches.
    /// </summary>
    private void InitSearchControl1()
    {
        SearchPlanInfo planInfo = new SearchPlanInfo();
        planInfo.ID = ObjectID.NewObjectID();
        planInfo.PlanName = "FormReportPlan";

        SearchInfo searchInfo = new SearchInfo();
        searchInfo.ID = ObjectID.NewObjectID();
        searchInfo.Name = "FormReportSI";

        planInfo.SearchInfo = searchInfo;

        int order = 1;

        foreach (ReportKeyWordsDataDTO dto in Datalist)
        {
            SearchPlanItem item = new SearchPlanItem();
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
                item.SearchItem.CtrlInfo.ControlType = Ufida.T.EAP.QueryExt.DTO.ControlType.TextBox;

                item.OrderNum = order;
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
                item.SearchItem.CtrlInfo.ControlType = Ufida.T.EAP.QueryExt.DTO.ControlType.CheckBox;

                item.OrderNum = order;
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
                item.SearchItem.CtrlInfo.CanSQL = true;
                item.SearchItem.CtrlInfo.ShowRefButton = false;
                item.SearchItem.CtrlInfo.ShowComboButton = true;
                item.SearchItem.CtrlInfo.AllowAdd = false;
                item.SearchItem.CtrlInfo.AllowEdit = false;
                item.SearchItem.CtrlInfo.ShowComboButton = true;
                item.SearchItem.CtrlInfo.ShowRefButton = false;
                item.SearchItem.CtrlInfo.RefWhere = "";
                item.SearchItem.CtrlInfo.DropDownStyle = "dropdownlist";
                item.SearchItem.CtrlInfo.DropDownPanelID = "";
                item.SearchItem.CtrlInfo.ValueType = "Name";
                item.SearchItem.CtrlInfo.EnumName = "";
                item.OrderNum = order;

                item.SearchItem.CtrlInfo.ControlType = Ufida.T.EAP.QueryExt.DTO.ControlType.ComboBoxList;
            }

            planInfo.SearchPlanItems.Add(item);
            order += 1;
        }

        // The plan is set before DataBind. The pre-render handler then finds filters by the same
        // field names.
        this.searchctrl.SearchPlan = planInfo;
        this.searchctrl.DataBind();
    }



    /// <summary>
    /// Presets the fixed fields of searchctr2. When templateId is a GUID naming a template whose
    /// name is longer than one character, both the class and name fields are preset from that
    /// template and its type. Otherwise, if the ID names a type whose name is longer than one
    /// character and whose TypeID differs from the fixed ID in the condition, only the class field
    /// is preset.
    /// </summary>
    private void InitSearchControl2FirmInfo()
    {
        MultiRefTextBox templateClassTextBox = searchctr2.FilterControls["templateClass"].SearcherControl1 as MultiRefTextBox;
        MultiRefTextBox templateNameTextBox = searchctr2.FilterControls["templateName"].SearcherControl1 as MultiRefTextBox;
        if (PageCommon.IsGuidValidate(templateId))
        {
  
            ITemplateInterface templateBll = ServiceFactory.getService(typeof(ITemplateInterface)) as ITemplateInterface;
            IReportType IReportTypeBLL = ServiceFactory.getService(typeof(IReportType)) as IReportType;
            ReportTemplateBasicDTO template = templateBll.GetTemplateBasicByID(new Guid(templateId));
            // The same ID is also looked up as a type. In the template branch this result is
            // replaced by the template's own type.
            ReportTypeDTO bastType = IReportTypeBLL.GetReportTypeByID(new Guid(templateId));
            if (template != null && template.TemplateName.Length > 1)
            {
                //具体的报告模板
                bastType = IReportTypeBLL.GetReportTypeByID(new Guid(template.TypeID));
                List<ReportTypeDTO> typeList = new List<ReportTypeDTO>();
                typeList.Add(bastType);
                IList typeIlist = typeList;
                // MultiRefTextBox takes its selection as an IList, so the single DTO is wrapped in
                // a one-element list, and its visible text is set separately.
                templateClassTextBox.Value = typeIlist;
                templateClassTextBox.TextBox.Text = bastType.TypeName;

                List<ReportTemplateBasicDTO> templateBasicList = new List<ReportTemplateBasicDTO>();
                templateBasicList.Add(template);
                IList templateBasicIlist = templateBasicList;
                templateNameTextBox.Value = templateBasicIlist;
                templateNameTextBox.TextBox.Text = template.TemplateName;
            }
            else if(bastType != null && bastType.TypeName.Length > 1 && bastType.TypeID !="4db629a1-fb06-4c5f-b48a-eaa404d0f888")
            {
                List<ReportTypeDTO> typeList = new List<ReportTypeDTO>();
                typeList.Add(bastType);
                IList typeIlist = typeList;
                templateClassTextBox.Value = typeIlist;
                templateClassTextBox.TextBox.Text = bastType.TypeName;

            }
        }



        DateDropDown fromDate = searchctr2.FilterControls["createDate"].SearcherControl1 as DateDropDown;
        DateDropDown toDate = searchctr2.FilterControls["createDate"].SearcherControl2 as DateDropDown;

        // The creator combo gets a reference query that returns person names, and its text is
        // cleared.
        TextComboBox creater = searchctr2.FilterControls["createor"].SearcherControl1 as TextComboBox;
        creater.RefSql = "Select PersonName from Eap_User";
        creater.Text = "";

        FilterControl flagComb = searchctr2.FilterControls["ReportFlag"];
        // The ReportFlag combo gets three fixed items: a blank entry, then codes 5 and 2 labeled 是
        // and 否. Automatic loading is turned off so only these items appear.
        RefComboBox flag = searchctr2.FilterControls["ReportFlag"].SearcherControl1 as RefComboBox;
        flag.ShowRefButton = false;
        flag.ShowComboButton = true;
        IList<EnumItem> flagList = new List<EnumItem>();
        EnumItem FLagItem = new EnumItem();
        FLagItem.EnumId = ObjectID.NewObjectID().ToString();
        FLagItem.Code = "";
        FLagItem.Name = "";
        FLagItem.Id = ObjectID.NewObjectID().ToString();
        flagList.Add(FLagItem);
        FLagItem = new EnumItem();
        FLagItem.EnumId = ObjectID.NewObjectID().ToString();
        FLagItem.Code = "5";
        FLagItem.Name = "是";
        FLagItem.Id = ObjectID.NewObjectID().ToString();
        flagList.Add(FLagItem);
        FLagItem = new EnumItem();
        FLagItem.EnumId = ObjectID.NewObjectID().ToString();
        FLagItem.Code = "2";
        FLagItem.Name = "否";
        FLagItem.Id = ObjectID.NewObjectID().ToString();
        flagList.Add(FLagItem);
        flag.EnumItems = flagList;
        flag.EnumName = "ReportFlag";
        flag.AutoLoadData = false;
        flag.Text = "";
    }

    /// <summary>
    /// Called from client script when a year is chosen. It recomputes the computed year and period
    /// as InitSearchCtrl does, except that when the enable year is after the start year, the period
    /// stays the enable period. It calls GetAccountYear itself because InitForm does not run for
    /// Ajax calls.
    /// </summary>
    [AjaxMethod]
    public IList<PeriodDTO> GetPeriodList(string year)
    {
        string enableyears = this.periodService.GetEnableYearAndPeriod();
        string[] enablearray = enableyears.Split('.');
        int currentyear = -1;
        int currentuum = -1;
        if (enablearray.Length > 0)
        {
            currentyear = Convert.ToInt32(enablearray[0]);
            currentuum = Convert.ToInt32(enablearray[1]);
        }

        GetAccountYear();
        if (currentyear <= startPeriod.CurrentYear)
        {
            currentyear = startPeriod.CurrentYear;
            currentuum = startPeriod.CurrentPeriod;
        }
        List<PeriodDTO> listused = new List<PeriodDTO>();
        // Convert.ToInt32 throws FormatException when year is not a number.
        IList<PeriodDTO> periodlist = periodService.GetPeriodOnlyList(Convert.ToInt32(year));
        // The year is compared as text. With a computed year of 7 and period 3, "7" returns
        // periods 3 and later, while "8" returns the full list. A value such as "07" does not
        // match.
        if (year == currentyear.ToString() || currentyear == -1)
        {
            foreach (PeriodDTO period in periodlist)
            {
                if (period.CurrentPeriod >= currentuum)
                {
                    listused.Add(period);
                }
            }
            return listused;
        }
        else
            return periodlist;
    }

    /// <summary>
    /// Builds the second plan in a fixed order: five template fields (OrderNum 1 to 5), then the
    /// Datalist keywords with the same control rules as InitSearchControl1, then ReportFlag last.
    /// The field names must match the lookups in InitSearchControl2FirmInfo and the names written
    /// into the keys script array.
    /// </summary>
    private void InitSearchControl2()
    {
        SearchPlanInfo planInfo = new SearchPlanInfo();
        planInfo.ID = ObjectID.NewObjectID();
        planInfo.PlanName = "FormReportPlan";

        SearchInfo searchInfo = new SearchInfo();
        searchInfo.ID = ObjectID.NewObjectID();
        searchInfo.Name = "FormReportSI";

        planInfo.SearchInfo = searchInfo;

        SearchPlanItem item = new SearchPlanItem();
        int order = 1;

        
        item = new SearchPlanItem();
        item.SearchItem = new SearchItem();
        item.SearchItem.ID = ObjectID.NewObjectID();
        item.SearchItem.IsSystem = false;
        item.SearchItem.CanFilterSearch = true;
        item.SearchItem.FieldName ="templateClass";
        item.SearchItem.FieldTitle = this.GetResourceName("FPTitle002");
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
        item.SearchItem.CtrlInfo.ControlType = Ufida.T.EAP.QueryExt.DTO.ControlType.MultiRefTextBox;
        item.SearchItem.CtrlInfo.RefDataSource = "ReportTypeDTO";
        item.SearchItem.CtrlInfo.DtoName = "ReportTypeDTO";
        // RefWhere is set again here, replacing the empty value assigned above for this item.
        item.SearchItem.CtrlInfo.RefWhere = "1=1";

        item.OrderNum = order;
        planInfo.SearchPlanItems.Add(item);

        order+=1;

        item = new SearchPlanItem();
        item.SearchItem = new SearchItem();
        item.SearchItem.ID = ObjectID.NewObjectID();
        item.SearchItem.IsSystem = false;
        item.SearchItem.CanFilterSearch = true;
        item.SearchItem.FieldName ="templateName";
        item.SearchItem.FieldTitle = this.GetResourceName("FPTitle001");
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
        item.SearchItem.CtrlInfo.ControlType = Ufida.T.EAP.QueryExt.DTO.ControlType.MultiRefTextBox;
        item.SearchItem.CtrlInfo.RefDataSource = "ReportTemplateBasicDTO";
        item.SearchItem.CtrlInfo.DtoName = "ReportTemplateBasicDTO";

        item.OrderNum = order;
        planInfo.SearchPlanItems.Add(item);
        order+=1;


        item = new SearchPlanItem();
        item.SearchItem = new SearchItem();
        item.SearchItem.ID = ObjectID.NewObjectID();
        item.SearchItem.IsSystem = false;
        item.SearchItem.CanFilterSearch = true;
        item.SearchItem.FieldName = "reportName";
        item.SearchItem.FieldTitle = this.GetResourceName("FPTitle008");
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
        item.SearchItem.CtrlInfo.ControlType = Ufida.T.EAP.QueryExt.DTO.ControlType.TextBox;

        item.OrderNum = order;
        planInfo.SearchPlanItems.Add(item);

        order += 1;
        item = new SearchPlanItem();
        item.SearchItem = new SearchItem();
        item.SearchItem.ID = ObjectID.NewObjectID();
        item.SearchItem.IsSystem = false;
        item.SearchItem.CanFilterSearch = true;
        item.SearchItem.FieldName ="createDate";
        item.SearchItem.FieldTitle = this.GetResourceName("FPTitle043");
        // IsBetween makes this a range field; InitSearchControl2FirmInfo reads its
        // SearcherControl1 and SearcherControl2 as the from and to dates.
        item.SearchItem.IsBetween = true;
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
        item.SearchItem.CtrlInfo.ControlType = Ufida.T.EAP.QueryExt.DTO.ControlType.DateRangeDropDown;

        item.OrderNum = order;
        planInfo.SearchPlanItems.Add(item);

        order += 1;
        item = new SearchPlanItem();
        item.SearchItem = new SearchItem();
        item.SearchItem.ID = ObjectID.NewObjectID();
        item.SearchItem.IsSystem = false;
        item.SearchItem.CanFilterSearch = true;
        item.SearchItem.FieldName ="createor";
        item.SearchItem.FieldTitle = this.GetResourceName("FPTitle044");
        item.SearchItem.CtrlInfo = new SearchItemCtrlInfo();
        item.SearchItem.CtrlInfo.ID = ObjectID.NewObjectID();
        item.SearchItem.CtrlInfo.CanSQL = true;
        item.SearchItem.CtrlInfo.ShowComboButton = true;
        item.SearchItem.CtrlInfo.ShowRefButton = true;
        item.SearchItem.CtrlInfo.RefWhere = "";
        item.SearchItem.CtrlInfo.DropDownStyle = "";
        item.SearchItem.CtrlInfo.DropDownPanelID = "";
        item.SearchItem.CtrlInfo.ValueType = "Name";
        item.SearchItem.CtrlInfo.EnumName = "";
        item.SearchItem.CtrlInfo.MaxLength = 30;
        // Unlike the other fixed fields, this one shows both the reference and combo buttons.
        item.SearchItem.CtrlInfo.ControlType = Ufida.T.EAP.QueryExt.DTO.ControlType.PersonNameTextBox;

        item.OrderNum = order;
        planInfo.SearchPlanItems.Add(item);
        order += 1;

        // Keyword items continue the numbering after the fixed fields. For example, two keywords
        // get OrderNum 6 and 7, and ReportFlag gets 8.
        foreach (ReportKeyWordsDataDTO dto in Datalist)
        {
            item = new SearchPlanItem();
            if (dto.KeyName.ToLower()== "keydeptname")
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
                item.SearchItem.CtrlInfo.ControlType = Ufida.T.EAP.QueryExt.DTO.ControlType.TextBox;

                item.OrderNum = order;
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
                item.SearchItem.CtrlInfo.ControlType = Ufida.T.EAP.QueryExt.DTO.ControlType.CheckBox;

                item.OrderNum = order;
            }
            else
            {
                item = new SearchPlanItem();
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
                item.SearchItem.CtrlInfo.DropDownStyle = "dropdownlist";
                item.SearchItem.CtrlInfo.DropDownPanelID = "";
                item.SearchItem.CtrlInfo.ValueType = "Name";
                item.SearchItem.CtrlInfo.EnumName = "";
                item.OrderNum = order;

                item.SearchItem.CtrlInfo.ControlType = Ufida.T.EAP.QueryExt.DTO.ControlType.ComboBoxList;
            }

            // OrderNum has already been assigned, so incrementing before Add has the same effect
            // as in the fixed items.
            order += 1;
            planInfo.SearchPlanItems.Add(item);
        }

        //是否汇总控件下拉框
        item = new SearchPlanItem();
        // This title is a literal string rather than a resource lookup. Its items are filled in
        // InitSearchControl2FirmInfo.
        item.SearchItem = new SearchItem();
        item.SearchItem.ID = ObjectID.NewObjectID();
        item.SearchItem.IsSystem = false;
        item.SearchItem.CanFilterSearch = true;
        item.SearchItem.FieldName = "ReportFlag";
        item.SearchItem.FieldTitle = "是否汇总";

        item.SearchItem.CtrlInfo = new SearchItemCtrlInfo();
        item.SearchItem.CtrlInfo.ID = ObjectID.NewObjectID();
        item.SearchItem.CtrlInfo.CanSQL = true;
        item.SearchItem.CtrlInfo.ShowComboButton = true;
        item.SearchItem.CtrlInfo.ShowRefButton = false;
        item.SearchItem.CtrlInfo.RefWhere = "";
        item.SearchItem.CtrlInfo.DropDownStyle = "dropdownlist";
        item.SearchItem.CtrlInfo.DropDownPanelID = "";
        item.SearchItem.CtrlInfo.ValueType = "Name";
        item.SearchItem.CtrlInfo.EnumName = "";

        item.OrderNum = order;
        item.SearchItem.CtrlInfo.ControlType = Ufida.T.EAP.QueryExt.DTO.ControlType.ComboBoxList;
       
        order += 1;
        planInfo.SearchPlanItems.Add(item);

        // Binding here creates the filters that the pre-render handler fills.
        this.searchctr2.SearchPlan = planInfo;

        this.searchctr2.DataBind();
    }
    #endregion


    /// <summary>
    /// Writes two script array declarations as text. keys has Datalist.Count + 7 slots: seven fixed
    /// names, then each keyword starting at slot 7. keysQuery holds only the keywords. For example,
    /// keywords [keyyear, keymonth] give keys of length 9 with keys[7] = "keyyear", and keysQuery
    /// of length 2.
    /// </summary>
    private void GetKeyWords()
    {
        int nCount = 0;
        int nIndex = -1;

        StringBuilder sb2 = new StringBuilder();
        StringBuilder sb = new StringBuilder();

        nCount = Datalist.Count+7;
        nIndex = 7;

        sb.Append("var keys = new Array(" + nCount + ");").Append("\r\n"); ;
        sb.Append("keys[0] = \"templateClass\";").Append("\r\n");
        sb.Append("keys[1] = \"templateName\";").Append("\r\n");
        sb.Append("keys[2] = \"reportName\";").Append("\r\n");
        sb.Append("keys[3] = \"createDate\";").Append("\r\n");
        sb.Append("keys[4] = \"createToDate\";").Append("\r\n");
        sb.Append("keys[5] = \"createor\";").Append("\r\n");
        sb.Append("keys[6] = \"ReportFlag\";").Append("\r\n");
        sb2.Append("var keysQuery = new Array(" + Datalist.Count + ");").Append("\r\n");
        int k = 0;
        foreach (ReportKeyWordsDataDTO dto in Datalist)
        {
            // Key names are placed inside double-quoted script literals as they are, so the order
            // and names follow Datalist exactly.
            sb.Append("keys[" + nIndex + "] = \"" + dto.KeyName + "\";").Append("\r\n");
            sb2.Append("keysQuery[" + k + "] = \"" + dto.KeyName + "\";").Append("\r\n");
            nIndex += 1;
            k += 1;
        }

        // With no keywords, the hint row is set and the keyword-only panel is hidden. The hint is
        // written only if KeyWordsTable is still empty.
        if (Datalist.Count < 1)
        {
            if (KeyWordsTable.Length < 1)
                KeyWordsTable= @"<tr><td class=""alert"" height=""60""  style=""margin-top: 10px; padding-left:20px;font-size:12px;"">  还没设置查询条件<br><br> &nbsp;&nbsp;&nbsp;&nbsp;1.你可以在T-UFO报表中心设置查询条件<br><br> &nbsp;&nbsp;&nbsp;&nbsp;2.可以不设置查询条件，直接进入报表<br><br></td></tr>";

            searchctrl.Visible = false;
        }
        this.keyStr = sb2.ToString();
        this.findkeyStr = sb.ToString();
    }

    /// <summary>
    /// Returns the KeyText of the first definition whose name matches after trimming and
    /// lowercasing both sides, or an empty string when none matches.
    /// </summary>
    private string GetKeyName(List<ReportKeyWordsDTO> list,string keyName)
    {
        foreach (ReportKeyWordsDTO dto in list)
        {
            if (dto.KeyName.ToLower().Trim() == keyName.ToLower().Trim())
                return dto.KeyText;
        }
        return "";
    }

    protected void btnBack_Click(object sender, System.EventArgs e)
    {
        // The return URL is URL-decoded before it is checked, and nothing happens when the check
        // rejects it.
        string returnUrl = Server.UrlDecode(HttpGetter.GetString("returnUrl"));
        if (!IsLocalUrl(returnUrl))
        {
            return;
        }
        Response.Redirect(returnUrl);
    }

    /// <summary>
    /// Returns false for null, for any control character, and for text that Uri.TryCreate cannot
    /// parse. An absolute URL must use http or https and have the same host as the current request,
    /// ignoring case. A relative URL is accepted unless it starts with two slash or backslash
    /// characters in any mix.
    /// </summary>
    private bool IsLocalUrl(string url)
    {
        if (url == null)
        {
            return false;
        }
        url = url.Trim();
        foreach (char c in url)
        {
            if (char.IsControl(c))
            {
                return false;
            }
        }
        Uri uri;
        if (!Uri.TryCreate(url, UriKind.RelativeOrAbsolute, out uri))
        {
            return false;
        }
        if (uri.IsAbsoluteUri)
        {
            // Only the scheme and host are compared; the port and path are not part of this test.
            return (uri.Scheme == Uri.UriSchemeHttp || uri.Scheme == Uri.UriSchemeHttps)
                && string.Equals(uri.Host, Request.Url.Host, StringComparison.OrdinalIgnoreCase);
        }
        // For example, "/page.aspx" and "page.aspx" pass, while "//host", "\\host" and "/\host"
        // return false.
        return !(url.Length > 1 && (url[0] == '/' || url[0] == '\\') && (url[1] == '/' || url[1] == '\\'));
    }
}
