/*
 * Serves the report page in two modes, chosen by CurrentOperatorType: editing a report template,
 * or viewing and filling a report's data. Page_Load reads the query values and checks the id. It
 * then builds toolbar HTML, right-click menu calls and client script strings, which the markup
 * writes out for the cell control. AjaxPro methods on the same class answer later client calls:
 * they compute formulas per sheet, resolve keyword values, look for duplicate reports and save
 * DTOs staged in Session. Requests share state through Session keys: keyword lists under updateId
 * or a client-given sessionId, formula value maps under the template id, and save data under the
 * _saveTUFOData_ keys. Within one calculation, CalculateReport and DigAssistFormula must fill
 * dicFormulaValue and assistFormulaString before ReplaceFormulaValue and CalcAssistFormula rewrite
 * them.
 */
using System;
using System.Data;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml;
using System.Collections.Generic;
using AjaxPro;

using Ufida.T.EAP.SystemObject;
using Ufida.T.EAP.FormReport.DTO;
using Ufida.T.EAP.FormReport.Interface;
using Ufida.T.EAP.FormReport.UI;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.LANVAVIA.Base.ExceptionHandler;
using Ufida.T.SM.PeriodSetting.Interface;
using Ufida.T.SM.PeriodSetting.DTO;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.EAP.CommonInterface.SystemManagement;
using Ufida.T.BAP.Web.Base.ObjectInfo;
using Ufida.T.EAP.Aop;
using Ufida.T.BAP.Web;
using Ufida.T.EAP.UFWeb.UI;
using Ufida.T.EAP.Domains;
using System.Text;
using Ufida.T.EAP.Mutex.Interface;


[AjaxPro.AjaxNamespace("ReportPage")]
public partial class FormReport_ReportPage : FormReportControlerBase
{
    /// <summary>
    /// Copy of PageId taken in Page_Load right after InitParameter, so the markup can hand the page
    /// id to client script.
    /// </summary>
    protected string clientPageId = "";
    /// <summary>
    /// Element id of the cell control, read from PageCommon.GetCellName at the start of Page_Load;
    /// every script built afterwards addresses the control by this same name.
    /// </summary>
    protected string cellName = "";
    protected string templateId = "";
    protected string reportName = "";
    protected string offset = "38";
    /// <summary>
    /// CreateEvent appends to this string instead of replacing it, so each call adds another full
    /// set of event script blocks.
    /// </summary>
    protected string eventRegString = ""; //客户器端事件
    protected string ActionEventString = "";//页面请求反馈事件，交由AJAX去处理
    protected string eventString = "";
    /// <summary>
    /// GetTemplateData and LoadReport both append to this string when it already holds text, so the
    /// client runs their parts in the order they were built.
    /// </summary>
    protected string clientScript = ""; //拼接客户端脚本
    /// <summary>
    /// 自定义表格右键菜单
    /// </summary>
    protected string tablePopMenuString = "";
    /// <summary>
    /// AddPopMenu calls for the row header menu, produced by CreateRowPopMenu.
    /// </summary>
    protected string rowPopMenuString = "";
    /// <summary>
    /// AddPopMenu calls for the column header menu, produced by CreateColPopMenu.
    /// </summary>
    protected string colPopMenuString = "";

    /// <summary>
    /// Holds the infoId query value. Whether it is a template id or a report id depends on
    /// CurrentOperatorType and on action being queryCreate. GetReportFormulaXml overwrites it with
    /// its argument before loading.
    /// </summary>
    string PageId = "";
    /// <summary>
    /// Page_Load turns an empty action into Modify. Only queryCreate, compared without case,
    /// changes the data path: PageId is then read as a template id even in report-data mode.
    /// </summary>
    protected string action = "";
    /// <summary>
    /// Compared without case to "print"; only then does Page_Load build printString.
    /// </summary>
    string printFlag = "";
    string printIds = "";//打印的报表Id集合，分号隔开
    /// <summary>
    /// Compared without case to "save". Page_Load then sets mergersave, and LoadReport appends
    /// MergerSaving() inside its data script.
    /// </summary>
    string operation = "";
    /// <summary>
    /// Filled from the opFlag query value by InitParameter.
    /// </summary>
    protected string exptFlag = "";

    protected string formulsTextVisible = ""; //公式文本框隐藏
    protected string formulaDisabled = ""; //公式框只读
    /// <summary>
    /// Holds "MergerSaving();" once CreateMergerSave has run, and stays empty otherwise.
    /// </summary>
    protected string mergersave = "";

    /// <summary>
    /// A new object id on every request, set in Page_Load. It is the Session key for the keyword
    /// list and the sessionId given to CalcReport, so later AJAX calls from the same page can reach
    /// those Session entries.
    /// </summary>
    protected string updateId = "";
    /// <summary>
    /// Script block built by GetReportData for queryCreate or by LoadReport for stored reports. It
    /// wraps the per-sheet ShowReportData calls in one try/catch and ends with recalculation calls.
    /// </summary>
    protected string calcReportjs = "";
    /// <summary>
    /// Text of a client CheckFormulas function, written by CreateCheckFormulaJs.
    /// </summary>
    protected string checkFormulaJs = "";
    protected string ReportFormulaXml = "";
    /// <summary>
    /// InitReportDataToolBar overwrites this with the stored report's flag before it decides which
    /// menu entries to remove.
    /// </summary>
    protected ReportFlagDTO reportFlag = ReportFlagDTO.WorkList; //默认生成常规查询方案表

    /// <summary>
    /// HTML of li buttons, grouped by CreatePageToolBar according to the words general, design and
    /// format in each button's tooltip.
    /// </summary>
    protected string generalToolBar = "";
    protected string designToolBar = "";
    protected string formatToolBar = "";
    /// <summary>
    /// Taken from the taskId query value, or a new object id when that is empty; RegTask registers
    /// the page with the mutex service under this id.
    /// </summary>
    protected string taskId = "";
    /// <summary>
    /// XML of the form &lt;k&gt;&lt;KeyName&gt;value&lt;/KeyName&gt;...&lt;/k&gt;.
    /// GetReportKeyWordsData and GetExistReportKeyWordsData rebuild it, and each resets it to empty
    /// first.
    /// </summary>
    protected string keyWordsString = "";
    protected string keyWordsStringLinkQuery = ""; //联查专用的关键字仓
    /// <summary>
    /// A Printing("...") call holding the printIds text escaped for a JavaScript string; set only
    /// when printFlag is print.
    /// </summary>
    protected string printString = "";

    /// <summary>
    /// Inner XML of the assist formulas. DigAssistFormula sets it and ReplaceFormulaValue
    /// substitutes computed values into it. CalcAssistFormula rebuilds it, HTML-encodes it and
    /// stores it in Session, and GetReportFormulaXml decodes it again for its reply.
    /// </summary>
    protected string assistFormulaString = "";

    /// <summary>
    /// When true, both menu-bar builders hide every submenu item except a short list of export,
    /// print preview, print, exit and find entries.
    /// </summary>
    protected bool IsCarryPerioded;

    /// <summary>
    /// Filled by reference from reportFormulaEngine.CalculateReport in CalcReport and also stored
    /// in Session for UpdateReportData. GetReportData reads it as a cache keyed by the text of each
    /// fetch call.
    /// </summary>
    private Dictionary<string, string> dicFormulaValue;

    /// <summary>
    /// Written only by GetAccountState.
    /// </summary>
    AccountType accountType = AccountType.Unknown;
    /// <summary>
    /// The services are resolved once per page instance when the fields initialise; several methods
    /// resolve _IReportInterface and reportFormulaEngine again if the as cast left them null.
    /// </summary>
    IReportInterface _IReportInterface = ServiceFactory.getService(typeof(IReportInterface)) as IReportInterface;
    IReportFormulaEngine reportFormulaEngine = ServiceFactory.getService(typeof(IReportFormulaEngine)) as IReportFormulaEngine;
    ITemplateInterface templateService = ServiceFactory.getService(typeof(ITemplateInterface)) as ITemplateInterface;
    IKeyWords keyWordsService = ServiceFactory.getService(typeof(IKeyWords)) as IKeyWords;
    IPeriodService periodService = ServiceFactory.getService(typeof(IPeriodService)) as IPeriodService;
    IAccountOptionService accountOptionService = ServiceFactory.getService(typeof(IAccountOptionService)) as IAccountOptionService;
    IOperationService _IOperationService = ServiceFactory.getService(typeof(IOperationService)) as IOperationService;
    IReportType reportType = ServiceFactory.getService(typeof(IReportType)) as IReportType;
    IAccount _IAccount = ServiceFactory.getService(typeof(IAccount)) as IAccount;
    IReportServiceExtend reportServiceExtend = ServiceFactory.getService(typeof(IReportServiceExtend)) as IReportServiceExtend;
    /// <summary>
    /// Numeric values resolved by GetReportData, keeping the first value per call text.
    /// GetAssistData stores it in Session under templateId + "_DetailGetdata_Get_FormulaValueList",
    /// where UpdateReportData reads it back when saving.
    /// </summary>
    Dictionary<string, string> dicGetdata_Get_FormulaValue = new Dictionary<string, string>();
    /// <summary>
    /// 扩展接口返回脚本（联查）
    /// </summary>
    public string extendJs_linkQuery = "";

    /// <summary>
    /// Lowercase column labels "a" to "iu" separated by semicolons: 26 single letters, 208
    /// two-letter labels from "aa" to "hz" and 21 from "ia" to "iu", 255 labels in all.
    /// </summary>
    private static string colsTitle = "A;B;C;D;E;F;G;H;I;J;K;L;M;N;O;P;Q;R;S;T;U;V;W;X;Y;Z;AA;AB;AC;AD;AE;AF;AG;AH;AI;AJ;AK;AL;AM;AN;AO;AP;AQ;AR;AS;AT;AU;AV;AW;AX;AY;AZ;BA;BB;BC;BD;BE;BF;BG;BH;BI;BJ;BK;BL;BM;BN;BO;BP;BQ;BR;BS;BT;BU;BV;BW;BX;BY;BZ;CA;CB;CC;CD;CE;CF;CG;CH;CI;CJ;CK;CL;CM;CN;CO;CP;CQ;CR;CS;CT;CU;CV;CW;CX;CY;CZ;DA;DB;DC;DD;DE;DF;DG;DH;DI;DJ;DK;DL;DM;DN;DO;DP;DQ;DR;DS;DT;DU;DV;DW;DX;DY;DZ;EA;EB;EC;ED;EE;EF;EG;EH;EI;EJ;EK;EL;EM;EN;EO;EP;EQ;ER;ES;ET;EU;EV;EW;EX;EY;EZ;FA;FB;FC;FD;FE;FF;FG;FH;FI;FJ;FK;FL;FM;FN;FO;FP;FQ;FR;FS;FT;FU;FV;FW;FX;FY;FZ;GA;GB;GC;GD;GE;GF;GG;GH;GI;GJ;GK;GL;GM;GN;GO;GP;GQ;GR;GS;GT;GU;GV;GW;GX;GY;GZ;HA;HB;HC;HD;HE;HF;HG;HH;HI;HJ;HK;HL;HM;HN;HO;HP;HQ;HR;HS;HT;HU;HV;HW;HX;HY;HZ;IA;IB;IC;ID;IE;IF;IG;IH;II;IJ;IK;IL;IM;IN;IO;IP;IQ;IR;IS;IT;IU".ToLower();

    /// <summary>
    /// 菜单按钮的Template
    /// </summary>
    private const string cmdBtnTemplate = "<li>" +
                                              "<DIV style=\"TEXT-ALIGN: center; WIDTH: 100px; OVERFLOW: hidden\" " +
                                                    "id=\"$cmdid$\" class=default_radbutton_normal title=\"$title$\" " +
                                                    "onmouseout=\"this.className='pagebtn_mouseout'\" " +
                                                    "onmouseover=\"this.className='pagebtn_mouseover'\" >" +
                                                    "<a class=\"rptButton\" id=\"$cmdid$\" title=\"$title$\" href=\"#\" name=\"cbButton\">" +
                                                    "<img src=\"$img$\" width=\"16\" height=\"16\">" +
                                                "</a></div></li>";


    #region    页面参数
    /// <summary>
    /// 验证参数
    /// </summary>
    void ValidateParameter(string infoId)
    {
        // Only template mode looks the id up here; report-data ids are not checked in this method.
        if (this.CurrentOperatorType == OperatorType.Template)
        {
            // infoId must be a Guid string here; Page_Load checks that before it calls this
            // method.
            ReportTemplateBasicDTO templateBasicDTO = templateService.GetTemplateBasicByID(new Guid(infoId));

            // A missing template, or one with an empty name, registers an alert script and ends
            // the response, so the page is never rendered for it.
            if (templateBasicDTO == null || templateBasicDTO.TemplateName.Length < 1)
            {

                this.Page.ClientScript.RegisterClientScriptBlock(GetType(), "", "<script language=\"javascript\" type=\"text/javascript\" > Talert('模版不存在!',5);</script>");
                Response.End();
                return;
            }

            // Sets the current subsystem from the template's report type. GetListToolBar and the
            // menu-code builders read CurrentSubSys, so this must run before InitForm.
            ReportTypeDTO reportTypeDTO = reportType.GetReportTypeByID(new Guid(templateBasicDTO.TypeID));
            SetSubSys(reportTypeDTO.SubSysId);
        }
    }

    #endregion

    #region 页面初始化



    /// <summary>
    /// Returns the toolbar buttons granted for a menu code; callers use this list as the user's
    /// rights (export, import, send email, edit). Template mode uses FIR01, prefixed with the
    /// subsystem name unless the subsystem is SYSTEM: a subsystem named N gives "NFIR01".
    /// Report-data mode reads the MenuCode of the report's template, and queryCreate reads it from
    /// the template that PageId names.
    /// </summary>
    private List<ToolButtonInfo> GetListToolBar()
    {
        string menuCode = "";
        if (this.CurrentOperatorType == OperatorType.Template)
        {
            if (CurrentSubSys == ReportSubSysDTO.SYSTEM)
            {
                menuCode = "FIR01";
            }
            else
            {
                menuCode = CurrentSubSys.ToString() + "FIR01";
            }

        }
        else if (PageCommon.IsGuidValidate(PageId) && action.ToLower() != "querycreate")
        {
            // PageId is a report id in this branch. Its stored template id is preferred, and the
            // templateId field is the fallback.
            ReportBasicDTO reportBasicDTO = _IReportInterface.GetReportBasicByID(new Guid(PageId));

            // Starts from an empty DTO, so when neither id is a valid Guid the menu code is
            // whatever that empty DTO holds.
            ReportTemplateBasicDTO reportTemplateBasicDTO = new ReportTemplateBasicDTO();
            if (PageCommon.IsGuidValidate(reportBasicDTO.TemplateId))
            {
                reportTemplateBasicDTO = templateService.GetTemplateBasicByID(new Guid(reportBasicDTO.TemplateId));
            }
            else if (PageCommon.IsGuidValidate(templateId))
            {
                reportTemplateBasicDTO = templateService.GetTemplateBasicByID(new Guid(templateId));
            }
            menuCode = reportTemplateBasicDTO.MenuCode;

        }
        else if (PageCommon.IsGuidValidate(PageId))
        {
            ReportTemplateBasicDTO reportTemplateBasicDTO = new ReportTemplateBasicDTO();
            reportTemplateBasicDTO = templateService.GetTemplateBasicByID(new Guid(PageId));
            menuCode = reportTemplateBasicDTO.MenuCode;
        }
        // The as cast yields null if the service returns any collection type other than
        // List<ToolButtonInfo>.
        List<ToolButtonInfo> _ToolButtonList = _IOperationService.GetButtons(menuCode, MenuPosition.Toolbar) as List<ToolButtonInfo>;

        return _ToolButtonList;

    }
     

    ///<summary>页面重载方法
    /// Page_Load
    ///</summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        // Read first because every script built later in this request refers to the cell name.
        cellName = PageCommon.GetCellName();

        // Execution in this method continues after HandleException unless that call itself ends
        // the request.
        if (CurrentUser == null)
        {
            HandleException();
        }

        //获取页面参数
        InitParameter();
        // InitParameter has just filled PageId, action, operation, taskId and the other query
        // fields; everything below reads these fields and not the request.
        clientPageId = PageId;
        
        // A PageId that is not a Guid registers an alert and ends the response, so the later steps
        // can call new Guid(PageId) on it.
        if (!PageCommon.IsGuidValidate(PageId))
        {
            this.Page.ClientScript.RegisterClientScriptBlock(GetType(), "", "<script language=\"javascript\" type=\"text/javascript\" > Talert('参数错误!',5);</script>");
            Response.End();
        }

        // Generated on every request, postbacks included, so the Session entries keyed by it
        // belong to this one page instance.
        updateId = ObjectID.NewObjectID().ToString();
        if (action.Length < 1)
	{
        // Only queryCreate changes the data path later on; any other non-empty value behaves like
        // this default.
        action = "Modify";
	}
        // Must come before CreateEvent and InitForm because it sets CurrentSubSys, which the menu
        // codes depend on.
        ValidateParameter(PageId);

        //创建默认事件
        CreateEvent();

        //创建页面交互事件
        ActionEvent();
        // 初始化公式框显示
        InitFormulaBox();
        // Registers this class with AjaxPro so the client can call the AjaxMethod members by the
        // namespace ReportPage.
        InitAjax();

        //初始化加载报表格式
        InitHelp();

        // On postback the toolbars, pop-up menus and data scripts are not rebuilt, because only
        // this branch fills them.
        if (!Page.IsPostBack)
        {
            //初始化页面的表单
            InitForm();
            InitPageData();
        }

        if (printFlag.ToLower() == "print")
        {
            // printIds is escaped for a JavaScript string literal before it is placed inside the
            // Printing call.
            printString = "Printing(\"" + HttpUtility.JavaScriptStringEncode(printIds) + "\");";
        }

        if (operation.ToLower() == "save")
        {
            CreateMergerSave();
        }
        // Runs on every request and registers this page's URL under taskId with the mutex service.
        RegTask();
        // Has an effect only in report-data mode, where it picks the link-query extension file.
        InitExtendJs();
    }

    /// <summary>
    /// Picks the extension script type by mode and hides the help panel that mode does not use:
    /// report data hides DivHelp, and template editing hides DivHelp2.
    /// </summary>
    private void InitHelp()
    {
        //插件扩展统一类型
        if (this.CurrentOperatorType == OperatorType.ReportData)
        {
            base.GetExtendScript(CurrentSubSys, PageId, Report_ClientExtendDTO.ReportExtendType.告警服务在报表页面装载完成之后执行);
            DivHelp.Style.Add("display", "none"); //帮助层隐藏
        }
        else
        {
            base.GetExtendScript(CurrentSubSys, PageId, Report_ClientExtendDTO.ReportExtendType.公式帮助);
            DivHelp2.Style.Add("display", "none");  //公式帮助层隐藏
        }
    }
    /// <summary>
    /// 初始化公式框显示
    /// </summary>
    void InitFormulaBox()
    {
        // In report-data mode the markup gets attribute strings that hide and disable the formula
        // box; in template mode both stay empty, so the box shows and can be edited.
        if (this.CurrentOperatorType == OperatorType.ReportData)
        {
            formulsTextVisible = "style=\"display:none\"";
            formulaDisabled = "disabled=\"true\" ";
        }
    }
    /// <summary>
    /// Ajax注册
    /// </summary>
    void InitAjax()
    {
        try
        {
            // Any exception during registration goes to the platform exception handler for this
            // page instead of rising to Page_Load.
            Utility.RegisterTypeForAjax(typeof(FormReport_ReportPage));
        }
        catch (Exception ee)
        {
            Ufida.T.LANVAVIA.Base.ExceptionHandler.ExceptionHandlerFactory.GetExceptionHandler(ee).Handle(this.Page);
        }
    }

    ///<summary>
    ///创建合并
    ///</summary>
    void CreateMergerSave()
    {
        // The markup emits this call only when operation is save.
        mergersave = "MergerSaving();";
    }

    #endregion
    #region 页面初始化
    /// <summary>
    /// 初始化页面参数
    /// </summary>
    protected void InitParameter()
    {
        action = HttpGetter.GetString("action");
        PageId = HttpGetter.GetString("infoId");
        printFlag = HttpGetter.GetString("printFlag");
        exptFlag = HttpGetter.GetString("opFlag");
        reportName = HttpGetter.GetString("reportName");
        printIds = HttpGetter.GetString("printIds");
        operation = HttpGetter.GetString("operation");
        taskId = HttpGetter.GetString("taskId");
        // A request without a task id gets a fresh one, so RegTask always registers under some id.
        if (taskId.Length < 1)
        {
            taskId = ObjectID.NewObjectID().ToString();
        }
    }
    /// <summary>
    /// 初始化页面表单
    /// </summary>
    protected override void InitForm()
    {
       
        // InitMenu registers the menu-bar script and the three pop-up menus; CreatePageToolBar
        // then builds the HTML for the button strip.
        InitMenu();
        CreatePageToolBar();
        
    }

    /// <summary>
    /// 初始化菜单栏
    /// </summary>
    void InitMenu()
    {
        InitReportMenu();
    }
    private void CreatePageToolBar()
    {
        // The page-level code is the menu-bar code with "01" appended, such as FIR0301 or FIR0401,
        // with the subsystem prefix.
        string menuCode = CreateMenuCodeForPage();

        // The toolbar rights list is read here only to learn whether any export right exists, and
        // it is cleared afterwards.
        List<ToolButtonInfo> _ToolButtonList_old = GetListToolBar();

        List<ToolButtonInfo> _ToolButtonList  = _IOperationService.GetButtons(menuCode, MenuPosition.MenuBar) as List<ToolButtonInfo>;
        StringBuilder _generalButtons = new StringBuilder();
        StringBuilder _formatButtons = new StringBuilder();
        StringBuilder _designButtons = new StringBuilder();

        string btnHtml = "";
        int n = 0;
        bool IsExport = false;
        foreach (ToolButtonInfo button in _ToolButtonList_old)
        {
            //导出权限也要控制问题
            if (button.Name.ToLower().IndexOf("export") > -1 || button.Name.ToLower() == "export")
            {
                IsExport = true;
            }
        }
        _ToolButtonList_old.Clear();

        foreach (ToolButtonInfo button in _ToolButtonList)
        {
            // Buttons with "export" in their name are kept only when an export right was found;
            // all other buttons pass.
            if (IsExport == true || (IsExport == false && button.Name.ToLower().IndexOf("export") == -1))
            {
                // ToolTip carries either an image path or a control descriptor, plus the group
                // words. An image path ending in gif or jpg fills cmdBtnTemplate with the button's
                // name, title and image.
                if (button.ToolTip.ToLower().EndsWith("gif") || button.ToolTip.ToLower().EndsWith("jpg"))
                {
                    btnHtml = cmdBtnTemplate.Replace("$cmdid$", button.Name);
                    btnHtml = btnHtml.Replace("$title$", button.Title);
                    btnHtml = btnHtml.Replace("$img$", button.ToolTip);
                }
                else if (button.ToolTip.ToLower().IndexOf("select") > 0)
                {
                    // A tooltip with "select" after its first character names a select control by
                    // the text after its last slash: ".../format/select06" gives "select06".
                    n = button.ToolTip.ToLower().LastIndexOf("/");
                    btnHtml = CreateSelectControl(button.ToolTip.ToLower().Substring(n + 1), button.Name, button.Name, button.Title);
                }
                //判断类型
                if (button.ToolTip.ToLower().Contains("general"))
                {
                    _generalButtons.Append(btnHtml);
                }
                if (button.ToolTip.ToLower().Contains("format"))
                {
                    _formatButtons.Append(btnHtml);
                }
                if (button.ToolTip.ToLower().Contains("design"))
                {
                    _designButtons.Append(btnHtml);
                }
            }
        
        }
        generalToolBar = _generalButtons.ToString();
        designToolBar = _designButtons.ToString();
        formatToolBar = _formatButtons.ToString();
    }

    /// <summary>
    /// Returns a list item holding a select element for the control names select01 to select09, and
    /// an empty string for any other name. select01 to select07 call handlers that read fixed
    /// element names such as viewScaleSelect or FillTypeSelect, so they work only when the button
    /// name equals that name. select08 and select09 read the select through the button name itself.
    /// </summary>
    private string CreateSelectControl(string controlName, string id, string name, string title)
    {
        string html = "";
        switch (controlName.ToLower())
        {
            case "select01":
                // Zoom choices from 500 down to 30 percent, with 100 preselected.
                html = @" <li> <select name=""" + name + @""" id=""" + name + @""" title=""" + title + @""" style=""width: 60px; height: 23px"" onchange=""changeViewScale(viewScaleSelect.value)""  onclick=""changeViewScale(viewScaleSelect.value)"" accesskey=""v"" size=""1""><option value=""500"">500%</option><option value=""450"">450%</option><option value=""400"">400%</option><option value=""350"">350%</option><option value=""250"">250%</option><option value=""200"">200%</option><option value=""150"">150%</option><option selected value=""100"">100%</option><option value=""90"">90%</option><option value=""70"">70%</option><option value=""50"">50%</option><option value=""30"">30%</option></select></li>";
                break;
            case "select02":
                // Fill type choices with values 1, 2, 4 and 8; the texts come from resource names.
                html = @"<li> <select  name=""" + name + @""" id=""" + name + @""" title=""" + title + @""" style=""width: 80px; height: 23px"" onchange=""changeFillType(FillTypeSelect.value)"" onclick=""changeFillType(FillTypeSelect.value)"" accesskey=""v"" size=""1""><option value=""1"" selected>" + GetResourceName("FPTool0017") + @"</option><option value=""2"">" + GetResourceName("FPTool0018") + @"</option><option value=""4"">" + GetResourceName("FPTool0019") + @"</option><option value=""8"">" + GetResourceName("FPTool0020") + @"</option> </select> </li>";
                break;
            case "select03":
                // Date format choices numbered 1 to 22 with no 16; the labels are literal samples
                // or resource texts.
                html = @"<li><select  name=""" + name + @""" id=""" + name + @""" title=""" + title + @""" onchange=""changeDateType(DateTypeSelect.value)"" onclick=""changeDateType(DateTypeSelect.value)""  accesskey=""v"" size=""1""><option value=""1"" selected>1997-3-4</option><option value=""2"">1997-03-04 13:30:12</option><option value=""3"">1997-3-4 1:30 PM</option><option value=""4"">1997-3-4 13:30</option><option value=""5"">97-3-4</option><option value=""6"">3-4-97</option><option value=""7"">03-04-97</option><option value=""8"">3-4</option><option value=""9"">" + GetResourceName("FPTool0021") + @"</option><option value=""10"">" + GetResourceName("FPTool0022") + @"</option><option value=""11"">" + GetResourceName("FPTool0023") + @"</option><option value=""12"">" + GetResourceName("FPTool0024") + @"</option><option value=""13"">" + GetResourceName("FPTool0025") + @"</option><option value=""14"">" + GetResourceName("FPTool00231") + @"</option><option value=""15"">" + GetResourceName("FPTool0026") + @"</option><option value=""17"">4-Mar</option><option value=""18"">4-Mar-97</option><option value=""19"">04-Mar-97</option><option value=""20"">Mar-97</option><option value=""21"">March-97</option><option value=""22"">1997-03-04</option></select> </li>";
                break;
            case "select04":
                // Time format choices numbered 1 to 10, the last six labelled from resources.
                html = @"<li> <select  name=""" + name + @""" id=""" + name + @""" title=""" + title + @""" style=""width: 90px; height: 23px"" onchange=""changeTimeType(TimeTypeSelect.value)"" onclick=""changeTimeType(TimeTypeSelect.value)"" accesskey=""v"" size=""1""><option value=""1"" selected>1:30</option><option value=""2"">1:30 PM</option><option value=""3"">13:30:00</option><option value=""4"">1:30:00 PM</option><option value=""5"">" + GetResourceName("FPTool0027") + @"</option><option value=""6"">" + GetResourceName("FPTool0028") + @"</option><option value=""7"">" + GetResourceName("FPTool0029") + @"</option><option value=""8"">" + GetResourceName("FPTool0030") + @"</option><option value=""9"">" + GetResourceName("FPTool0031") + @"</option><option value=""10"">" + GetResourceName("FPTool0032") + @"</option></select></li>";
                break;
            case "select05":
                // Font name list that has no options in this markup.
                html = @"<li><select  name=""" + name + @""" id=""" + name + @""" title=""" + title + @"""  style=""width: 100px"" onchange=""changeFontName(FontNameSelect.value)"" onclick=""changeFontName(FontNameSelect.value)"" accesskey=""v"" size=""1"">&nbsp;</select></li>";
                break;
            case "select06":
                // Font sizes from 5 up to 2000, with 10 preselected.
                html = @"<li><select name=""" + name + @""" id=""" + name + @""" title=""" + title + @"""  style=""width: 50px""   onchange=""changeFontSize(FontSizeSelect.value)"" onclick=""changeFontSize(FontSizeSelect.value)"" accesskey=""v"" size=""1""><option value=""5"">5</option><option value=""6"">6</option><option value=""7"">7</option><option value=""8"">8</option><option value=""9"">9</option><option selected value=""10"">10</option><option value=""11"">11</option><option value=""12"">12</option><option value=""14"">14</option><option value=""16"">16</option><option value=""18"">18</option><option value=""20"">20</option><option value=""22"">22</option><option value=""24"">24</option><option value=""26"">26</option><option value=""28"">28</option><option value=""30"">30</option><option value=""36"">36</option><option value=""42"">42</option><option value=""48"">48</option><option value=""72"">72</option><option value=""100"">100</option><option value=""150"">150</option><option value=""300"">300</option><option value=""500"">500</option><option value=""800"">800</option><option value=""1200"">1200</option><option value=""2000"">2000</option></select></li>";
                break;
            case "select07":
                // Border choices numbered 2 to 12, each labelled from a resource name.
                html = @" <li><select  name=""" + name + @""" id=""" + name + @""" title=""" + title + @"""  style=""width: 90px"" accesskey=""v"" size=""1"" onchange=""cmdDrawBorder_click()"" onclick=""cmdDrawBorder_click()"" ><option value=""2"" selected>" + GetResourceName("FPTool0033") + @"</option><option value=""3"">" + GetResourceName("FPTool0034") + @"</option><option value=""4"">" + GetResourceName("FPTool0035") + @"</option><option value=""5"">" + GetResourceName("FPTool0036") + @"</option><option value=""6"">" + GetResourceName("FPTool0037") + @"</option><option value=""7"">" + GetResourceName("FPTool0038") + @"</option><option value=""8"">" + GetResourceName("FPTool0039") + @"</option><option value=""9"">" + GetResourceName("FPTool0040") + @"</option><option value=""10"">" + GetResourceName("FPTool0041") + @"</option><option value=""11"">" + GetResourceName("FPTool0042") + @"</option><option value=""12"">" + GetResourceName("FPTool0043") + @"</option></select></li>";
                break;
            case "select08":
                // Currency choices numbered 2 to 4; the handler reads the select's value through
                // its own name.
                html = @" <li><select  name=""" + name + @""" id=""" + name + @""" title=""" + title + @"""  style=""width: 66px"" accesskey=""v"" size=""1"" onchange=""SetCurrency(" + name + @".value)"" onclick=""SetCurrency(" + name + @".value)"" ><option value=""2"" selected>" + GetResourceName("FP0161") + @"</option><option value=""3"">" + GetResourceName("FP0162") + @"</option><option value=""4"">" + GetResourceName("FP0163") + @"</option></select></li>";
                break;
            case "select09":
                // Merge-cell choices numbered 2 to 4; the handler reads the select's value through
                // its own name.
                html = @" <li><select  name=""" + name + @""" id=""" + name + @""" title=""" + title + @"""  style=""width: 90px"" accesskey=""v"" size=""1"" onchange=""SetMergeCell(" + name + @".value)"" onclick=""SetMergeCell(" + name + @".value)"" ><option value=""2"" selected>" + GetResourceName("FP0183") + @"</option><option value=""3"">" + GetResourceName("FP0184") + @"</option><option value=""4"">" + GetResourceName("FP0185") + @"</option></select></li>";
                break;
        }
        return html;
    }



    /// <summary>
    /// 报表类型菜单
    /// </summary>
    void InitReportMenu()
    {
        // Template mode and report-data mode each get their own menu bar; any other mode gets
        // none.
        if (this.CurrentOperatorType == OperatorType.Template)
        {
            InitTemplateToolBar(); //报表模版
        }
        if (this.CurrentOperatorType == OperatorType.ReportData)
        {
            InitReportDataToolBar(); //报表
        }
    }

    /// <summary>
    /// 扩展插件
    /// </summary>
    private void InitExtendJs()
    {
        //linkQuery 联查专用插件
        if (this.CurrentOperatorType == OperatorType.ReportData)
        {
            // Only the first registered link-query extension is used, and its file name is handed
            // to the markup.
            List<ReportServiceExtendDTO> list = reportServiceExtend.GetByReportServiceExtendType((int)Report_ClientExtendDTO.ReportExtendType.联查专用);
            if (list.Count > 0)
            {
                extendJs_linkQuery = list[0].FileName;
            }
        }
    }

    /// <summary>
    /// 报表菜单项目
    /// </summary>
    void InitTemplateToolBar()
    {
        // A local variable that resolves the service again and hides the field of the same name.
        IOperationService _IOperationService = ServiceFactory.getService(typeof(IOperationService)) as IOperationService;
        // Menu-bar code FIR03, prefixed with the subsystem name unless the subsystem is SYSTEM.
        string menuCode = CreateMenuCodeForMenu();
        // The operation table lists every menu entry with OperationName, Title, ParentId and
        // Visibility columns; it feeds both the button tree and the pop-up menus.
        UFTable _UFTable = _IOperationService.GetOperation(menuCode, MenuPosition.MenuBar);
        // Tree of visible root buttons and their descendants, filtered by the send-email, import
        // and export rights.
        List<ToolButtonInfo> _ToolButtonList = ConvertTableToList(_UFTable);

        // The pop-up menus are built from the whole table, so the rights filter of
        // ConvertTableToList does not reach them.
        CreatePopMenu(_UFTable, ReportFlagDTO.ReportTemplate);
        if (_ToolButtonList != null && _ToolButtonList.Count > 0)
        {
            CustomItemUiFunction customItemUiFunction = new CustomItemUiFunction();
            foreach (ToolButtonInfo btnInfo in _ToolButtonList)
            {

                ToolbarItemInfo _InfoItem = new ToolbarItemInfo();
                _InfoItem.Enable = true;
                _InfoItem.HasEvent = true;
                _InfoItem.Text = btnInfo.Title;
                _InfoItem.Id = btnInfo.Name;
                
                _InfoItem.Visible = true;
                // Three levels are copied: the top button, its children and their children. Deeper
                // levels are not copied.
                if (btnInfo.Items.Count > 0)
                {
                    _InfoItem.Items = new List<ToolbarItemInfo>();
                    // n tracks the position of subInfo inside btnInfo.Items, so its own children
                    // can be read through btnInfo.Items[n].
                    int n = 0;
                    foreach (ToolButtonInfo subInfo in btnInfo.Items)
                    {
                        ToolbarItemInfo _subInfo = new ToolbarItemInfo();
                        _subInfo.Enable = true;
                        _subInfo.HasEvent = true;
                        _subInfo.Text = subInfo.Title;
                        _subInfo.Id = subInfo.Name;
                        _subInfo.Visible = true;
                        // After carry-forward only ExportToCell, PrintView, Print, Exit and Find
                        // stay visible; the names are compared with case.
                        if (IsCarryPerioded)
                        {
                            _subInfo.Visible = false;

                            //结转之后也可以查看！
                            if (subInfo.Name == "ExportToCell"
                                || subInfo.Name == "PrintView"
                                || subInfo.Name == "Print"
                                || subInfo.Name == "Exit"
                                || subInfo.Name == "Find"
                                )
                            {
                                _subInfo.Visible = true;
                            }

                        }
                        // The child is added before its own children are attached; the list holds
                        // the same object, so the later additions still appear.
                        _InfoItem.Items.Add(_subInfo);
                        if (btnInfo.Items[n].Items.Count > 0 && n < btnInfo.Items.Count)
                        {
                            _subInfo.Items = new List<ToolbarItemInfo>();
                            foreach (ToolButtonInfo subsubInfo in btnInfo.Items[n].Items)
                            {
                                ToolbarItemInfo _subsubInfo = new ToolbarItemInfo();
                                _subsubInfo.Enable = true;
                                _subsubInfo.HasEvent = true;
                                _subsubInfo.Text = subsubInfo.Title;
                                _subsubInfo.Id = subsubInfo.Name;
                                _subsubInfo.Visible = true;
                                _subInfo.Items.Add(_subsubInfo);
                            }

                        }
                        n++;
                    }
                }
                customItemUiFunction.AddItem(_InfoItem);
            }
            // GetScript's output becomes the third argument of Toolbar.Create, which builds the
            // bar inside toolbarContainer and routes clicks to MenuBar_Click_Handler.
            string menuFunction = customItemUiFunction.GetScript();
            string initMenuScirpt = "$T.Bap.UI.Toolbar.Create('toolbarContainer','MenuBar_Click_Handler',{0});";
            initMenuScirpt = string.Format(initMenuScirpt, menuFunction);
            // Registered under the key "__toolbar". ASP.NET keeps only the first startup script
            // for a given type and key, and only one of the two menu-bar builders runs per
            // request.
            this.Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "__toolbar", initMenuScirpt, true);
        }
    }
    /// <summary>
    /// 创建右键菜单项
    /// </summary>
    /// <param name="_UFTable"></param>
    /// <param name="reportFlag"></param>
    void CreatePopMenu(UFTable _UFTable, ReportFlagDTO reportFlag)
    {
        //按表格、行和列分别实现右键菜单
        CreateTablePopMenu(_UFTable, ReportFlagDTO.ReportTemplate);
        // Each builder receives ReportTemplate whatever reportFlag holds; the builders branch on
        // CurrentOperatorType instead.
        CreateRowPopMenu(_UFTable, ReportFlagDTO.ReportTemplate);
        CreateColPopMenu(_UFTable, ReportFlagDTO.ReportTemplate);
    }

    /// <summary>
    /// 创建表格右键菜单
    /// </summary>
    void CreateTablePopMenu(UFTable _UFTable, ReportFlagDTO reportFlag)
    {        
        //不同权限菜单
        int tag_id = 1001;
        // Keys are the item codes the client receives: 10xx for the table menu, 11xx for rows,
        // 12xx for columns and 1315/1316 for link entries. tag_id survives from row to row, so a
        // separator with an empty title follows paste (1004), clear all (1012), delete formula in
        // template mode (1018) or format paint otherwise (1014).
        Dictionary<int, string> dicItems = new Dictionary<int, string>();
        // Each operation name may occur only once in the table. A second "copy" row, for example,
        // makes Dictionary.Add throw ArgumentException for key 1002.
        foreach (DataRow dr in _UFTable.DataTable.Rows)
        {
            // All name tests ignore case, so "Cut" and "cut" both match.
            if (string.Compare(dr["OperationName"].ToString(), "cut", StringComparison.OrdinalIgnoreCase) == 0)
            {
                tag_id = 1001;
                dicItems.Add(tag_id, dr["Title"].ToString());
            }
            if (string.Compare(dr["OperationName"].ToString(), "copy", StringComparison.OrdinalIgnoreCase) == 0)
            {
                tag_id = 1002;
                dicItems.Add(tag_id, dr["Title"].ToString());
            }
            if (string.Compare(dr["OperationName"].ToString(), "past", StringComparison.OrdinalIgnoreCase) == 0)
            {
                tag_id = 1003;
                dicItems.Add(tag_id, dr["Title"].ToString());
            }
            // Tested in the same pass as the paste match, so the separator is added on that row.
            // tag_id then becomes 1004, and the test stays false until another paste match.
            if (tag_id == 1003)
            {
                tag_id = 1004;
                dicItems.Add(tag_id, "");
            }
            if (string.Compare(dr["OperationName"].ToString(), "ClearText", StringComparison.OrdinalIgnoreCase) == 0)
            {
                tag_id = 1005;
                dicItems.Add(tag_id, dr["Title"].ToString());
            }
            if (string.Compare(dr["OperationName"].ToString(), "ClearFormat", StringComparison.OrdinalIgnoreCase) == 0)
            {
                tag_id = 1010;
                dicItems.Add(tag_id, dr["Title"].ToString());
            }
            if (string.Compare(dr["OperationName"].ToString(), "ClearAll", StringComparison.OrdinalIgnoreCase) == 0)
            {
                tag_id = 1011;
                dicItems.Add(tag_id, dr["Title"].ToString());
            }
            if (tag_id == 1011)
            {
                tag_id = 1012;
                dicItems.Add(tag_id, "");
            }

            if (string.Compare(dr["OperationName"].ToString(), "FormatPaint", StringComparison.OrdinalIgnoreCase) == 0)
            {
                tag_id = 1013;
                dicItems.Add(tag_id, dr["Title"].ToString());
            }

            // Formula and delete-formula entries exist only while editing a template.
            if (this.CurrentOperatorType == OperatorType.Template)
            {
                if (string.Compare(dr["OperationName"].ToString(), "Formula", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    tag_id = 1016;
                    dicItems.Add(tag_id, dr["Title"].ToString());
                }

                if (string.Compare(dr["OperationName"].ToString(), "DelFormula", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    tag_id = 1017;
                    dicItems.Add(tag_id, dr["Title"].ToString());
                }
                if (tag_id == 1017)
                {

                    tag_id = 1018;
                    dicItems.Add(tag_id, "");
                }
            }
            else if (tag_id == 1013)
            {
                // In report-data mode the separator follows format paint, where template mode puts
                // the formula entries.
                tag_id = 1014;
                dicItems.Add(tag_id, "");

            }
            if (string.Compare(dr["OperationName"].ToString(), "CellProperty", StringComparison.OrdinalIgnoreCase) == 0)
            {
                tag_id = 1020;
                dicItems.Add(tag_id, dr["Title"].ToString());
            }

            // Link query and link detail get their own codes; CreateAMenu marks them with the
            // flags linkmore and linkDetail.
            if (string.Compare(dr["OperationName"].ToString(), "LinkQuery", StringComparison.OrdinalIgnoreCase) == 0)
            {
                tag_id = 1315;
                dicItems.Add(tag_id, dr["Title"].ToString());
            }
            if (string.Compare(dr["OperationName"].ToString(), "LinkDetail", StringComparison.OrdinalIgnoreCase) == 0)
            {
                tag_id = 1316;
                dicItems.Add(tag_id, dr["Title"].ToString());
            }
            
        }
        
        // Sorting by code makes the client menu follow the codes and not the table's row order.
        // Example: rows in the order copy, cut, past give 1001, 1002, 1003, 1004.
        tablePopMenuString = CreateAMenu(SortMenu(dicItems));
    }

    /// <summary>
    /// 创建行右键菜单
    /// </summary>
    void CreateRowPopMenu(UFTable _UFTable, ReportFlagDTO reportFlag)
    {
        //不同权限菜单
        int tag_id = 1100;
        // Same scheme with 11xx codes. Separators go to 1104 after paste, 1108 after append row in
        // template mode, 1111 after fit row height and 1114 after show row.
        Dictionary<int, string> dicItems = new Dictionary<int, string>();
        foreach (DataRow dr in _UFTable.DataTable.Rows)
        {
            if (string.Compare(dr["OperationName"].ToString(), "cut", StringComparison.OrdinalIgnoreCase) == 0)
            {
                tag_id = 1101;
                dicItems.Add(tag_id, dr["Title"].ToString());
            }
            if (string.Compare(dr["OperationName"].ToString(), "copy", StringComparison.OrdinalIgnoreCase) == 0)
            {
                tag_id = 1102;
                dicItems.Add(tag_id, dr["Title"].ToString());
            }
            if (string.Compare(dr["OperationName"].ToString(), "past", StringComparison.OrdinalIgnoreCase) == 0)
            {
                tag_id = 1103;
                dicItems.Add(tag_id, dr["Title"].ToString());
            }
            if (tag_id == 1103)
            {
                tag_id = 1104;
                dicItems.Add(tag_id, "");
            }
            // Holds only the parent id used in the DataTable.Select filter below.
            string sql = "";
            if (this.CurrentOperatorType == OperatorType.Template)
            {
                if (string.Compare(dr["OperationName"].ToString(), "InsertRow", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    tag_id = 1105;
                    sql = dr["parentId"].ToString();
                    // The parent row is found by Id; when it exists, its title is put before the
                    // child's title, so parent "P" and child "C" give "PC".
                    DataRow[] drs=_UFTable.DataTable.Select(" Id='"+sql+"'");
                    if (drs != null && drs.Length > 0)
                    {
                        dicItems.Add(tag_id, drs[0]["Title"] + dr["Title"].ToString());
                    }
                    else
                    {
                        dicItems.Add(tag_id, dr["Title"].ToString());
                    }
                }
                if (string.Compare(dr["OperationName"].ToString(), "DelRow", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    tag_id = 1106;
                    sql = dr["parentId"].ToString();
                    DataRow[] drs = _UFTable.DataTable.Select(" Id='" + sql + "'");
                    if (drs != null && drs.Length > 0)
                    {
                        dicItems.Add(tag_id, drs[0]["Title"] + dr["Title"].ToString());
                    }
                    else
                    {
                        dicItems.Add(tag_id, dr["Title"].ToString());
                    }
                    
                }
                if (string.Compare(dr["OperationName"].ToString(), "AppendRow", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    tag_id = 1107;
                    sql = dr["parentId"].ToString();
                    DataRow[] drs = _UFTable.DataTable.Select(" Id='" + sql + "'");
                    if (drs != null && drs.Length > 0)
                    {
                        dicItems.Add(tag_id, drs[0]["Title"] + dr["Title"].ToString());
                    }
                    else
                    {
                        dicItems.Add(tag_id, dr["Title"].ToString());
                    }
                   
                }
                if (tag_id == 1107)
                {
                    tag_id = 1108;
                    dicItems.Add(tag_id, "");
                }
            }
            // Row height, fit and hide/show entries appear in both modes; insert, delete and
            // append appear only in template mode.
            if (string.Compare(dr["OperationName"].ToString(), "RowHeight", StringComparison.OrdinalIgnoreCase) == 0)
            {
                tag_id = 1109;
                dicItems.Add(tag_id, dr["Title"].ToString());
            }
            if (string.Compare(dr["OperationName"].ToString(), "FitRowHeight", StringComparison.OrdinalIgnoreCase) == 0)
            {
                tag_id = 1110;
                dicItems.Add(tag_id, dr["Title"].ToString());
            }
            if (tag_id == 1110)
            {
                tag_id = 1111;
                dicItems.Add(tag_id, "");
            }
            // CreateAMenu emits 1112 with the hidden flag and 1113 with the unhidden flag.
            if (string.Compare(dr["OperationName"].ToString(), "SetRowHidden", StringComparison.OrdinalIgnoreCase) == 0)
            {
                tag_id = 1112;
                dicItems.Add(tag_id, dr["Title"].ToString());
            }
            if (string.Compare(dr["OperationName"].ToString(), "SetRowVisible", StringComparison.OrdinalIgnoreCase) == 0)
            {
                tag_id = 1113;
                dicItems.Add(tag_id, dr["Title"].ToString());
            }
            if (tag_id == 1113)
            {
                tag_id = 1114;
                dicItems.Add(tag_id, "");
            }
            if (string.Compare(dr["OperationName"].ToString(), "CellProperty", StringComparison.OrdinalIgnoreCase) == 0)
            {
                tag_id = 1115;
                dicItems.Add(tag_id, dr["Title"].ToString());
            }
        }
        
        // Same sort and emission as the table menu, stored for the row header.
        rowPopMenuString = CreateAMenu(SortMenu(dicItems));
    }

    /// <summary>
    /// 创建列右键菜单
    /// </summary>
    void CreateColPopMenu(UFTable _UFTable, ReportFlagDTO reportFlag)
    {
        //不同权限菜单
        int tag_id = 1201;
        string strid = "";
        // Same scheme with 12xx codes. Separators go to 1204 after paste, 1208 after append column
        // in template mode, 1211 after fit width and 1214 after show column.
        Dictionary<int, string> dicItems = new Dictionary<int, string>();
        foreach (DataRow dr in _UFTable.DataTable.Rows)
        {
            if (string.Compare(dr["OperationName"].ToString(), "cut", StringComparison.OrdinalIgnoreCase) == 0)
            {
                tag_id = 1201;
                dicItems.Add(tag_id, dr["Title"].ToString());
            }
            if (string.Compare(dr["OperationName"].ToString(), "copy", StringComparison.OrdinalIgnoreCase) == 0)
            {
                tag_id = 1202;
                dicItems.Add(tag_id, dr["Title"].ToString());
            }
            if (string.Compare(dr["OperationName"].ToString(), "past", StringComparison.OrdinalIgnoreCase) == 0)
            {
                tag_id = 1203;
                dicItems.Add(tag_id, dr["Title"].ToString());
            }
            if (tag_id == 1203)
            {
                tag_id = 1204;
                dicItems.Add(tag_id, "");
            }
            

            if (this.CurrentOperatorType == OperatorType.Template)
            {
                if (string.Compare(dr["OperationName"].ToString(), "InsertCol", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    tag_id = 1205;
                    strid = dr["parentId"].ToString();
                    // As for rows, the parent's title is put before the child's title when the
                    // parent row is found.
                    DataRow[] drs = _UFTable.DataTable.Select(" Id='" + strid + "'");
                    if (drs != null && drs.Length > 0)
                    {
                        dicItems.Add(tag_id, drs[0]["Title"] + dr["Title"].ToString());
                    }
                    else
                    {
                        dicItems.Add(tag_id, dr["Title"].ToString());
                    }
                }
                if (string.Compare(dr["OperationName"].ToString(), "DelCol", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    tag_id = 1206;
                    strid = dr["parentId"].ToString();
                    DataRow[] drs = _UFTable.DataTable.Select(" Id='" + strid + "'");
                    if (drs != null && drs.Length > 0)
                    {
                        dicItems.Add(tag_id, drs[0]["Title"] + dr["Title"].ToString());
                    }
                    else
                    {
                        dicItems.Add(tag_id, dr["Title"].ToString());
                    }
                }
                if (string.Compare(dr["OperationName"].ToString(), "AppendCol", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    tag_id = 1207;
                    strid = dr["parentId"].ToString();
                    DataRow[] drs = _UFTable.DataTable.Select(" Id='" + strid + "'");
                    if (drs != null && drs.Length > 0)
                    {
                        dicItems.Add(tag_id, drs[0]["Title"] + dr["Title"].ToString());
                    }
                    else
                    {
                        dicItems.Add(tag_id, dr["Title"].ToString());
                    }
                }

                if (tag_id == 1207)
                {
                    tag_id = 1208;
                    dicItems.Add(tag_id, "");
                }
            }
            // Width, fit and hide/show entries appear in both modes; CreateAMenu flags 1212 as
            // hidden and 1213 as unhidden.
            if (string.Compare(dr["OperationName"].ToString(), "ColWidth", StringComparison.OrdinalIgnoreCase) == 0)
            {
                tag_id = 1209;
                dicItems.Add(tag_id, dr["Title"].ToString());
            }
            if (string.Compare(dr["OperationName"].ToString(), "FitColWidth", StringComparison.OrdinalIgnoreCase) == 0)
            {
                tag_id = 1210;
                dicItems.Add(tag_id, dr["Title"].ToString());
            }
            if (tag_id == 1210)
            {
                tag_id = 1211;
                dicItems.Add(tag_id, "");
            }
            if (string.Compare(dr["OperationName"].ToString(), "SetColHidden", StringComparison.OrdinalIgnoreCase) == 0)
            {
                tag_id = 1212;
                dicItems.Add(tag_id, dr["Title"].ToString());
            }
            if (string.Compare(dr["OperationName"].ToString(), "SetColVisible", StringComparison.OrdinalIgnoreCase) == 0)
            {
                tag_id = 1213;
                dicItems.Add(tag_id, dr["Title"].ToString());
            }
            if (tag_id == 1213)
            {
                tag_id = 1214;
                dicItems.Add(tag_id, "");
            }
            if (string.Compare(dr["OperationName"].ToString(), "CellProperty", StringComparison.OrdinalIgnoreCase) == 0)
            {
                tag_id = 1215;
                dicItems.Add(tag_id, dr["Title"].ToString());
            }
        }
        
        colPopMenuString = CreateAMenu(SortMenu(dicItems));
    }
    /// <summary>
    /// 菜单排序
    /// </summary>
    /// <param name="dicItems"></param>
    /// <returns></returns>
    private Dictionary<int, string> SortMenu(Dictionary<int, string> dicItems)
    {
        // Copies the keys and values into parallel arrays and sorts by key. Each value is read
        // again from dicItems by its key, so the sorted values array matters only for its length.
        // Example: {1003:"Paste", 1001:"Cut"} gives ids [1001, 1003].
        string[] strs = new string[dicItems.Count];
        int[] ids = new int[dicItems.Count];
        dicItems.Keys.CopyTo(ids, 0);
        dicItems.Values.CopyTo(strs, 0);

        Array.Sort(ids, strs);
        // The new dictionary receives the entries in ascending key order, and CreateAMenu emits
        // them in the order it enumerates them.
        Dictionary<int, string> dicResult = new Dictionary<int, string>();
        for (int i = 0; i < strs.Length; i++)
        {
            dicResult.Add(ids[i], dicItems[ids[i]]);
        }
        
        return dicResult;
    }

    /// <summary>
    /// 创建菜单内容
    /// </summary>
    /// <param name="dicItems"></param>
    /// <returns></returns>
    private string CreateAMenu(Dictionary<int, string> dicItems)
    {
        // Each entry becomes AddPopMenu(code, "title", flag). Plain items get 0, 1315 gets
        // linkmore and 1316 linkDetail, 1112 and 1212 get hidden, and 1113 and 1213 get unhidden.
        // Example: key 1212 titled "H" gives AddPopMenu(1212, "H", hidden); the flag is inserted
        // without quotes.
        string sRaw = "AddPopMenu($code$, \"$name$\", 0);";
        string sRaw2 = "AddPopMenu($code$, \"$name$\", $flag$);";
        string menu = "";
        StringBuilder sb = new StringBuilder();

        foreach (KeyValuePair<int, string> item in dicItems)
        {
            if (item.Key != 1112 && item.Key != 1113
                    && item.Key != 1212 && item.Key != 1213
                     && item.Key != 1315 && item.Key != 1316
                )
            {
                menu = sRaw.Replace("$code$", item.Key.ToString());
                menu = menu.Replace("$name$", item.Value);
                sb.Append(menu);
            }
            else if (item.Key == 1315)
            {
                menu = sRaw2.Replace("$code$", item.Key.ToString());
                menu = menu.Replace("$name$", item.Value);
                menu = menu.Replace("$flag$", "linkmore");
                sb.Append(menu);
            }
            else if (item.Key == 1316)
            {
                menu = sRaw2.Replace("$code$", item.Key.ToString());
                menu = menu.Replace("$name$", item.Value);
                menu = menu.Replace("$flag$", "linkDetail");
                sb.Append(menu);
            }
            else if (item.Key == 1112 || item.Key == 1212)
            {
                menu = sRaw2.Replace("$code$", item.Key.ToString());
                menu = menu.Replace("$name$", item.Value);
                menu = menu.Replace("$flag$", "hidden");
                sb.Append(menu);
            }
            else if (item.Key == 1113 || item.Key == 1213)
            {
                menu = sRaw2.Replace("$code$", item.Key.ToString());
                menu = menu.Replace("$name$", item.Value);
                menu = menu.Replace("$flag$", "unhidden");
                sb.Append(menu);
            }

        }
        return sb.ToString();
    }

    /// <summary>
    /// 报表数据菜单项目       
    /// </summary>
    void InitReportDataToolBar()
    {
        if (_IReportInterface == null)
        {
            _IReportInterface = ServiceFactory.getService(typeof(IReportInterface)) as IReportInterface;
        }
        // PageId is a report id in this mode; the report's stored flag decides which entries are
        // removed below.
        ReportBasicDTO reportBasicDTO = _IReportInterface.GetReportBasicByID(new Guid(PageId));
        reportFlag = reportBasicDTO.ReportFlag;

        IOperationService _IOperationService = ServiceFactory.getService(typeof(IOperationService)) as IOperationService;
        // Menu-bar code FIR04, prefixed with the subsystem name unless the subsystem is SYSTEM.
        string menuCode = CreateMenuCodeForMenu();
        UFTable _UFTable = _IOperationService.GetOperation(menuCode, MenuPosition.MenuBar);
        List<ToolButtonInfo> _ToolButtonList = ConvertTableToList(_UFTable);
        
        //比如说常规的报表，没有常规查询方案！
        if (reportFlag == ReportFlagDTO.Report && this.CurrentOperatorType == OperatorType.ReportData)
        {
            ToolButtonInfo reportQuery = new ToolButtonInfo();
            foreach (ToolButtonInfo button in _ToolButtonList)
            {
                // Only the first matching child per top button is taken. It is removed after the
                // inner loop has ended, so no list changes while it is being enumerated.
                foreach (ToolButtonInfo subbutton in button.Items)
                {
                    if (string.Compare(subbutton.Name, "ReportQuery", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        reportQuery = subbutton;
                        break;
                    }
                }
                if (reportQuery != null)
                {
                    button.Items.Remove(reportQuery);
                }
            }
        }


        // The StdAccount option must come back as a boxed bool for this cast. When it is true, the
        // rejctionreport entry is removed the same way, with its name compared in lowercase.
        if ((bool)accountOptionService.GetAccValue(typeof(bool), "StdAccount"))
        {
            #region variables
            ToolButtonInfo rejctionreport = new ToolButtonInfo();
            #endregion

            #region body

            foreach (ToolButtonInfo button in _ToolButtonList)
            {
                foreach (ToolButtonInfo subbutton in button.Items)
                {
                    if (subbutton.Name.ToLower() == "rejctionreport")
                    {
                        rejctionreport = subbutton;
                        break;
                    }
                }
                if (rejctionreport != null)
                {
                    button.Items.Remove(rejctionreport);
                }
            }
            #endregion
        }
        // Builds the same three-level menu as InitTemplateToolBar, except that Export (not
        // ExportToCell) stays visible after carry-forward and each child is added after its own
        // children.
        if (_ToolButtonList != null && _ToolButtonList.Count > 0)
        {
            CustomItemUiFunction customItemUiFunction = new CustomItemUiFunction();
            foreach (ToolButtonInfo btnInfo in _ToolButtonList)
            {

                ToolbarItemInfo _InfoItem = new ToolbarItemInfo();
                _InfoItem.Enable = true;
                _InfoItem.HasEvent = true;
                _InfoItem.Text = btnInfo.Title;
                _InfoItem.Id = btnInfo.Name;
                _InfoItem.Visible = true;
               
                if (btnInfo.Items.Count > 0)
                {
                    _InfoItem.Items = new List<ToolbarItemInfo>();
                    int n = 0;
                    foreach (ToolButtonInfo subInfo in btnInfo.Items)
                    {
                        ToolbarItemInfo _subInfo = new ToolbarItemInfo();
                        _subInfo.Enable = true;
                        _subInfo.HasEvent = true;
                        _subInfo.Text = subInfo.Title;
                        _subInfo.Id = subInfo.Name;
                        _subInfo.Visible = true;
                        if (IsCarryPerioded)
                        {
                            _subInfo.Visible = false;
                            if(subInfo.Name == "Export"
                                || subInfo.Name == "PrintView"
                                || subInfo.Name == "Print"
                                || subInfo.Name == "Exit"
                                || subInfo.Name == "Find"
                                )
                            {
                                _subInfo.Visible = true;
                            }
                           
                        }
                        if (btnInfo.Items[n].Items.Count > 0 && n < btnInfo.Items.Count)
                        {
                            _subInfo.Items = new List<ToolbarItemInfo>();
                            foreach (ToolButtonInfo subsubInfo in btnInfo.Items[n].Items)
                            {
                                ToolbarItemInfo _subsubInfo = new ToolbarItemInfo();
                                _subsubInfo.Enable = true;
                                _subsubInfo.HasEvent = true;
                                _subsubInfo.Text = subsubInfo.Title;
                                _subsubInfo.Id = subsubInfo.Name;
                                _subsubInfo.Visible = true;

                                _subInfo.Items.Add(_subsubInfo);
                            }

                        }
                        n++;
                        _InfoItem.Items.Add(_subInfo);
                    }
                }

                customItemUiFunction.AddItem(_InfoItem);

            }
            string menuFunction = customItemUiFunction.GetScript();
            string initMenuScirpt = "$T.Bap.UI.Toolbar.Create('toolbarContainer','MenuBar_Click_Handler',{0});";
            initMenuScirpt = string.Format(initMenuScirpt, menuFunction);
            this.Page.ClientScript.RegisterStartupScript(this.Page.GetType(), "__toolbar", initMenuScirpt, true);
        }

        // The pop-up menus are built after the menu bar, from the same unfiltered operation table.
        CreatePopMenu(_UFTable, reportFlag);

    }

    /// <summary>
    /// Menu-bar code: FIR04 in report-data mode and FIR03 otherwise, prefixed with the subsystem
    /// name unless the subsystem is SYSTEM.
    /// </summary>
    private string CreateMenuCodeForMenu()
    {
        string menuCode = "";
        if (this.CurrentOperatorType == OperatorType.ReportData)
        {
            if (CurrentSubSys == ReportSubSysDTO.SYSTEM)
            {
                menuCode = "FIR04";
            }
            else
            {
                menuCode = CurrentSubSys.ToString() + "FIR04";
            }
        }
        else
        {
            if (CurrentSubSys == ReportSubSysDTO.SYSTEM)
            {
                menuCode = "FIR03";
            }
            else
            {
                menuCode = CurrentSubSys.ToString() + "FIR03";
            }

        }
        return menuCode;
    }

    /// <summary>
    /// Page toolbar code: the menu-bar code with "01" appended, such as FIR0401 or a prefixed
    /// FIR0301.
    /// </summary>
    private string CreateMenuCodeForPage()
    {
        string menuCode = "";
        if (this.CurrentOperatorType == OperatorType.ReportData)
        {
            if (CurrentSubSys == ReportSubSysDTO.SYSTEM)
            {
                menuCode = "FIR0401";
            }
            else
            {
                menuCode = CurrentSubSys.ToString() + "FIR0401";
            }
        }
        else
        {
            if (CurrentSubSys == ReportSubSysDTO.SYSTEM)
            {
                menuCode = "FIR0301";
            }
            else
            {
                menuCode = CurrentSubSys.ToString() + "FIR0301";
            }

        }
        return menuCode;
    }
    /// <summary>
    /// 保留父子关系
    /// </summary>
    /// <param name="buttonTable"></param>
    /// <returns></returns>
    private List<ToolButtonInfo> ConvertTableToList(UFTable buttonTable)
    {
        // Rights come from the toolbar list. An account manager gets all three. Anyone else gets
        // send email only through a button named exactly sendemail, and import or export through
        // any button name that contains that word.
        List<ToolButtonInfo> _ToolButtonList = GetListToolBar();
        bool hasSendEmail = false;
        bool hasImport = false;
        bool hasExport = false;

        if (IsAccountManager())
        {
            hasSendEmail = true;
            hasImport = true;
            hasExport = true;
        }
        else
        {
            foreach (var v in _ToolButtonList)
            {
                if (v.Name.ToLower() == "sendemail")
                {
                    hasSendEmail = true;
                }
                if (v.Name.ToLower().IndexOf("import") > -1)
                {
                    hasImport = true;
                }
                if (v.Name.ToLower().IndexOf("export") > -1)
                {
                    hasExport = true;
                }
            }
        }
        List<ToolButtonInfo> _reList = new List<ToolButtonInfo>();
        ToolButtonInfo root = new ToolButtonInfo();
        List<ToolButtonInfo> _list = new List<ToolButtonInfo>();
        foreach (DataRow row in buttonTable.DataTable.Rows)
        {
            // Roots are rows whose Visibility reads "true" without case and whose ParentId is
            // empty; StructBtnList then gathers children without testing Visibility.
            if (string.Compare(Convert.ToString(row["Visibility"]), "true", StringComparison.OrdinalIgnoreCase) == 0 && Convert.ToString(row["ParentId"]).Length < 1)
            {
                _list = new List<ToolButtonInfo>();
                root = new ToolButtonInfo();
                root.SetData(row);
                // The name is taken from OperationName after SetData, so this column decides the
                // button id.
                root.Name = row["OperationName"].ToString();
                _list = StructBtnList(buttonTable, root, hasSendEmail, hasImport, hasExport);
                if (_list.Count > 0)
                {
                    root.Items = _list;
                }

                if (IsAccountManager())
                {
                    _reList.Add(root);
                }
                else
                {
                    // && binds tighter than ||, so a root is skipped when it is send email without
                    // that right, an import without the import right, or an export without the
                    // export right.
                    if (!hasSendEmail && root.Name.ToLower() == "sendemail" || (!hasImport && root.Name.ToLower().IndexOf("import") > -1) || (!hasExport && root.Name.ToLower().IndexOf("export") > -1))
                    {
                        continue;
                    }

                    _reList.Add(root);
                }
            }
        }
        return _reList;
    }

    /// <summary>
    /// Collects the children of btn depth first, in table order, with the same rights filter; a
    /// child that is dropped takes its whole subtree with it. The ParentId links must form a tree,
    /// because each child is searched again for its own children.
    /// </summary>
    private List<ToolButtonInfo> StructBtnList(UFTable table, ToolButtonInfo btn, bool hasSendEmail, bool hasImport, bool hasExport)
    {
        List<ToolButtonInfo> _list = new List<ToolButtonInfo>();

        List<ToolButtonInfo> _subList = null;
        ToolButtonInfo _btnInfo = new ToolButtonInfo();
        // An ID whose text is one character or shorter gets no child search.
        if (btn.ID.ToString().Length > 1)
        {
            foreach (DataRow row in table.DataTable.Rows)
            {
                // A child is a row whose ParentId equals the button's ID, compared without case.
                if (Convert.ToString(row["ParentId"]).Length > 1 && string.Compare(btn.ID.ToString(), row["ParentId"].ToString(), StringComparison.OrdinalIgnoreCase) == 0)
                {
                    _subList = new List<ToolButtonInfo>();
                    _btnInfo = new ToolButtonInfo();
                    _btnInfo.SetData(row);
                    _btnInfo.Name = row["OperationName"].ToString();

                    if (!hasSendEmail && _btnInfo.Name.ToLower() == "sendemail")
                    {
                        continue;
                    }

                    //导入导出
                    if (!hasImport && _btnInfo.Name.ToLower().IndexOf("import") > -1)
                    {
                        continue;
                    }

                    if (!hasExport && _btnInfo.Name.ToLower().IndexOf("export") > -1)
                    {
                        continue;
                    }

                    _subList = StructBtnList(table, _btnInfo, hasSendEmail, hasImport, hasExport);

                    if (_subList.Count > 0)
                    {
                        _btnInfo.Items = _subList;
                    }

                    _list.Add(_btnInfo);
                }
            }
        }

        return _list;
    }





    #endregion 页面初始化
    #region 页面数据
    /// <summary>
    /// 初始化页面显示数据
    /// </summary>
    void InitPageData()
    {
        // Template mode treats PageId as the template id and loads it at once; report-data mode
        // goes through GetReportData.
        if (this.CurrentOperatorType == OperatorType.Template)
        {
            templateId = PageId;
            GetTemplateData(PageId);
        }
        else
        {
            GetReportData();
        }

    }
    /// <summary>
    /// 获取模板数据
    /// </summary>
    void GetTemplateData(string curPageId)
    {
        ITemplateInterface templateService = ServiceFactory.getService(typeof(ITemplateInterface)) as ITemplateInterface;
        // Any exception below is swallowed, leaving clientScript as it was, so the page opens
        // without the template script.
        try
        {
            List<ReportTemplateModelDTO> list = templateService.GetTemplateModelByID(new Guid(curPageId));
            templateId = curPageId;
            //拼合清空数据命令
            string sRows = "";
            string sCols = "";
            string sScript = "";
            // Declares obj as the cell control, the same name CellScriptCreator is given on the
            // next line.
            string replaceReference = "var obj = document.getElementById(\"" + PageCommon.GetCellName() + "\");";
            CellScriptCreator _CellScriptCreator = new CellScriptCreator("obj");
            IReportServiceOutExtend outExtendService = ServiceFactory.getService(typeof(IReportServiceOutExtend)) as IReportServiceOutExtend;
            List<ReportTemplateModelDTO> newResult = new List<ReportTemplateModelDTO>();
            bool isChanged = false;
            // An extension may supply a new model list; it is used only when the extension sets
            // isChanged.
            newResult = outExtendService.ProcessTemplateModel(CurrentSubSys, list, ref isChanged);
            if (isChanged)
            {
                list = newResult;
            }
            foreach (ReportTemplateModelDTO dto in list)
            {
                // Null entries are skipped; each model adds the row and column count script for
                // its own sheet.
                if (dto != null)
                {
                    sRows += _CellScriptCreator.SetRows(dto.Rows, dto.Sheet);
                    sCols += _CellScriptCreator.SetCols(dto.Cols, dto.Sheet);
                }
            }
            sScript = _CellScriptCreator.Login();
            // The control loads the template through InvokeData.ashx, passing the id and the
            // Template operator type under OperateTypeParaName.
            string openFile = "obj.OpenFile(\"InvokeData.ashx?ID=" + curPageId + "&" + OperateTypeParaName + "=" + ((OperatorType.Template)).ToString() + "\",\"\");";
            // Sets a white background, calls Clear(2) and marks the control as unmodified once
            // loading is done.
            string bkinfo = "obj.WndBkColor=\"" + PageCommon.GetRgb("FF", "FF", "FF") + "\";obj.Clear(2);obj.SetModified(0);";
            // Script order: control reference, login, open file, row counts, column counts, then
            // background and state.
            clientScript = clientScript.Length>0 ? clientScript + replaceReference + sScript + openFile + sRows + sCols + bkinfo
                : replaceReference + sScript + openFile + sRows + sCols + bkinfo; ;

        }
        catch (Exception)
        {
        }

    }


    #region 拼接关键字
    private List<ReportKeyWordsDataDTO> GetReportKeyWordsData()
    {
        // Builds the <k> keyword XML and returns the keyword list. Template mode and queryCreate
        // read the template's keywords; report mode reads the stored values of the report.
        string keyWordsStringRoot = "<k>";

        StringBuilder queryString = new StringBuilder();
        keyWordsString = "";
        List<ReportKeyWordsDataDTO> list = new List<ReportKeyWordsDataDTO>();

        IKeyWords _keyWordsService = ServiceFactory.getService(typeof(IKeyWords)) as IKeyWords;

        //不同报表的关键字写入不同的表！


        if (this.CurrentOperatorType == OperatorType.Template || "queryCreate".Equals(action,StringComparison.CurrentCultureIgnoreCase))
        {        
            list = _keyWordsService.GetTemplateKeyWords(new Guid(PageId));
        }
        else
        {
            list = _keyWordsService.GetReportKeyValue(new Guid(PageId));
        }


        queryString.Append(keyWordsStringRoot);
        foreach (ReportKeyWordsDataDTO v in list)
        {
            // A query value named after the keyword overrides the stored value, and an empty one
            // leaves it. Example: ?KeyMonth=3 sets that keyword to 3 in the list and in the XML.
            string value = HttpGetter.GetString(v.KeyName);
            if (!string.IsNullOrEmpty(value))
            {
                v.KeyValue = value;
            }
            queryString.Append("<").Append(v.KeyName).Append(">");
            // Values are HTML-encoded so that they can sit as text inside the XML.
            queryString.Append(HttpUtility.HtmlEncode(v.KeyValue));
            queryString.Append("</").Append(v.KeyName).Append(">");

          
        }
        queryString.Append("</k>");
        keyWordsString = queryString.ToString();
        // The link-query copy starts out equal and then receives current period values where its
        // year or month is empty.
        keyWordsStringLinkQuery = keyWordsString;
        {
            PeriodDTO period = periodService.GetPeriodInfo(CurrentUser.LoginDate);
            //填充联查关键字
            #region
            if (keyWordsStringLinkQuery.IndexOf("<KeyYear>") != -1)
            {
                // An empty KeyYear element is filled with the current year of the login date's
                // period. The search is case-sensitive, so the key must be spelled KeyYear.
                // Example: <KeyYear></KeyYear> gets the year inserted between its tags.
                int index = keyWordsStringLinkQuery.IndexOf("<KeyYear>") + "<KeyYear>".Length;
                string tmpStr = keyWordsStringLinkQuery.Substring(index);
                // The text between the tags; whitespace alone counts as empty.
                tmpStr = tmpStr.Substring(0, tmpStr.IndexOf("</KeyYear>"));
                if (string.IsNullOrEmpty(tmpStr.Trim()))
                {
                    keyWordsStringLinkQuery = keyWordsStringLinkQuery.Insert(index, period.CurrentYear.ToString());
                }
            }


            if (keyWordsStringLinkQuery.IndexOf("<KeyMonth>") != -1)
            {
                int index = keyWordsStringLinkQuery.IndexOf("<KeyMonth>") + "<KeyMonth>".Length;
                string tmpStr = keyWordsStringLinkQuery.Substring(index);
                tmpStr = tmpStr.Substring(0, tmpStr.IndexOf("</KeyMonth>"));
                if (string.IsNullOrEmpty(tmpStr.Trim()))
                {
                    // The month is filled the same way, from the current period of the login date.
                    keyWordsStringLinkQuery = keyWordsStringLinkQuery.Insert(index, period.CurrentPeriod.ToString());
                }
            }
            #endregion
            // The returned list keeps the original values; only keyWordsStringLinkQuery receives
            // the period.
            return list;
        }


    }
    /// <summary>
    /// 获取报表id 对应的关键字    用于 ParaHandler 切换账套的时候同步切换关键字
    /// </summary>
    /// <returns></returns>
    private List<ReportKeyWordsDataDTO> GetExistReportKeyWordsData(Guid reportId)
    {
        // Builds the same <k> XML from the stored report values alone: no query override, no HTML
        // encoding and no period filling.
        string keyWordsStringRoot = "<k>";

        StringBuilder queryString = new StringBuilder();
        keyWordsString = "";
        List<ReportKeyWordsDataDTO> list = new List<ReportKeyWordsDataDTO>();

        IKeyWords _keyWordsService = ServiceFactory.getService(typeof(IKeyWords)) as IKeyWords;
        list = _keyWordsService.GetReportKeyValue(reportId);

        queryString.Append(keyWordsStringRoot);
        foreach (ReportKeyWordsDataDTO v in list)
        {
            queryString.Append("<").Append(v.KeyName).Append(">");
            queryString.Append(v.KeyValue);
            queryString.Append("</").Append(v.KeyName).Append(">");

            
        }

        queryString.Append("</k>");
        keyWordsString = queryString.ToString();
        keyWordsStringLinkQuery = keyWordsString;


        return list;
    }
    #endregion



    #endregion
    #region 页面初始化其它功能
    /// <summary>
    /// 获取公式格式
    /// </summary>
    /// <returns></returns>
    [AjaxPro.AjaxMethod]
    public string GetReportFormulaXml(string reportData_ID)
    {

        // AJAX entry that recomputes every sheet of a stored report. It returns three parts joined
        // by "_____|||||": the per-sheet JSON, the link-query keyword XML and the decoded assist
        // formulas.
        PageId = reportData_ID;

        // LoadReport sets templateId from the report, and the template calls below depend on it.
        LoadReport(PageId);

        // GetReportKeyWordsData on the next line rebuilds keyWordsString and
        // keyWordsStringLinkQuery, so the string built here is replaced.
        GetExistReportKeyWordsData(new Guid(PageId));
        List<ReportKeyWordsDataDTO> keywordsList = GetReportKeyWordsData();


        Session[updateId] = keywordsList;

        ITemplateInterface _ITemplateInterface = ServiceFactory.getService(typeof(ITemplateInterface)) as ITemplateInterface;

        List<ReportTemplateFormulasDTO> formulasList = _ITemplateInterface.GetTemplateFormulasByID(new Guid(templateId));
        List<ReportTemplateModelDTO> list = _ITemplateInterface.GetTemplateModelByID(new Guid(templateId));

        string pageData = "";
        StringBuilder builder = new StringBuilder();
        int i = 0;  //取得表格列的属性价值
        foreach (ReportTemplateFormulasDTO dto in formulasList)
        {
            // More formula sheets than models reuse the last model's size. Example: three formula
            // records and two models use models 0, 1 and 1. An empty model list gives index -1,
            // which throws.
            if (i >= list.Count)
            {
                i = list.Count - 1;
            }
            pageData = CalcReport(templateId, keywordsList,dto.Sheet, dto, updateId, list[i].Rows, list[i].Cols);
            builder.AppendFormat("{0}", pageData);
            i++;
        }

        // The assist text is decoded here because CalcAssistFormula HTML-encoded it.
        return builder.ToString() + "_____|||||" + keyWordsStringLinkQuery + "_____|||||" + System.Web.HttpUtility.HtmlDecode(assistFormulaString);

    }

    void GetReportData()
    {
        // For queryCreate, PageId names a template: it is opened and every sheet is computed now
        // into calcReportjs. Otherwise a stored report is loaded in report-data mode.
        if (string.Compare(action, "queryCreate",StringComparison.OrdinalIgnoreCase) == 0)
        {
            // An id of one character or less stops here without any script.
            if (PageId.Length > 1)
            {
                GetTemplateData(PageId);
                templateId = PageId;
            }
            else
            {
                return;
            }
            List<ReportKeyWordsDataDTO> keywordsList = GetReportKeyWordsData();
            // The list is stored under updateId so that later AJAX calls from this page can reach
            // it.
            Session[updateId] = keywordsList;

            ITemplateInterface _ITemplateInterface = ServiceFactory.getService(typeof(ITemplateInterface)) as ITemplateInterface;

            List<ReportTemplateFormulasDTO> formulasList = _ITemplateInterface.GetTemplateFormulasByID(new Guid(PageId));
            List<ReportTemplateModelDTO> list = _ITemplateInterface.GetTemplateModelByID(new Guid(PageId));


            string pageData = "";
            StringBuilder builder = new StringBuilder();
            // All sheet updates sit inside one try, so an error in one sheet silently stops the
            // rest.
            builder.Append("<script language=\"javascript\">try{ var xmlData='';");



            int i = 0;  //取得表格列的属性价值

            foreach (ReportTemplateFormulasDTO dto in formulasList)
            {
                if (i >= list.Count)
                {
                    i = list.Count - 1;
                }
                pageData = CalcReport(PageId, keywordsList, dto.Sheet, dto, updateId,list[i].Rows,list[i].Cols);
                int sheetIndex = dto.Sheet;
                builder.Append("xmlData='" + pageData + "';");
                // Each sheet's JSON is shown on its own sheet index, and the table layout is then
                // reset.
                builder.Append("ShowReportData(xmlData,"+sheetIndex+");ResetTable();");

                i++;

            }
            // After all sheets the control is redrawn and recalculated, and the assist formulas
            // are computed again on the client.
            builder.Append("}catch(ex){} objCell.ReDraw();objCell.CalculateAll();ReCalcAssistFormula();/*objCell.CalculateAll();ResetTable();*/</script>");
            calcReportjs = builder.ToString();

        }
        else
        {
            if (PageId.Length > 0)
            {
                if (this.CurrentOperatorType == OperatorType.ReportData)
                {
                    LoadReport(PageId);

                    GetExistReportKeyWordsData(new Guid(PageId));
                }
            }

        }

    }

    private void LoadReport(string reportId)
    {
        if (_IReportInterface == null)
        {
            _IReportInterface = ServiceFactory.getService(typeof(IReportInterface)) as IReportInterface;
        }
        // Builds the scripts that open a stored report and push its changed sheets. If the report
        // is missing, the method returns before it touches clientScript or calcReportjs.
        List<ReportDataDTO> list = _IReportInterface.GetReportDataByID(new Guid(reportId));
        string sRows = "";
        string sCols = "";
        string sScript = "";
        string replaceReference = "var obj = document.getElementById(\"" + PageCommon.GetCellName() + "\");";
        StringBuilder builder = new StringBuilder();
        string sData = "";
        ReportBasicDTO reportBasicDTO = _IReportInterface.GetReportBasicByID(new Guid(reportId));
        List<ReportKeyWordsDataDTO> keywordsList = keyWordsService.GetReportKeyValue(new Guid(reportId));
        // The stored keywords go into Session under updateId before the null check below.
        Session[updateId] = keywordsList;
        if (reportBasicDTO != null)
        {
            templateId = reportBasicDTO.TemplateId;
        }
        else
        {
            return;
        }



        // The control variable is named objCell here, and the data script calls functions on
        // objCell as well.
        CellScriptCreator _CellScriptCreator = new CellScriptCreator("objCell");
        sScript = _CellScriptCreator.Login();

        // Only the ReportModel and Report flags get a data script; a WorkList report is only
        // opened.
        if (reportBasicDTO.ReportFlag == ReportFlagDTO.ReportModel || reportBasicDTO.ReportFlag == ReportFlagDTO.Report)
        {
            builder.Append("<script language=\"javascript\">try{ var xmlData='';");

            if (list.Count > 0)
            {
                IReportServiceOutExtend outExtendService = ServiceFactory.getService(typeof(IReportServiceOutExtend)) as IReportServiceOutExtend;
                List<ReportDataDTO> newResult = new List<ReportDataDTO>();
                bool isChanged = false;
                // An extension may replace the stored data list; the new list is used only when it
                // sets isChanged.
                newResult = outExtendService.ProcessReportModel(CurrentSubSys, list, ref isChanged);
                if (isChanged)
                {
                    list = newResult;
                }
                
                foreach (ReportDataDTO dto in list)
                {
                    sRows += _CellScriptCreator.SetRows(dto.Rows, dto.Sheet);
                    sCols += _CellScriptCreator.SetCols(dto.Cols, dto.Sheet);
                    // Only sheets marked ReportContentChanged get their stored data pushed after a
                    // ClearReport of that sheet; the others show what OpenFile loads.
                    if (dto.TemplateChanged == TemplateChangeFlagDTO.ReportContentChanged)
                    {
                        // The stored XML is converted by AdaptJsonXml first and then turned into
                        // the JSON form ShowReportData expects.
                        sData = FormReportCommon.CreateReportJson(AdaptJsonXml(dto.ReportData), false);

                    //先清除原来的报表！
                    builder.Append("ClearReport(" + dto.Sheet + ");");
                        builder.Append("xmlData='" + sData + "';");
                        builder.Append("ShowReportData(xmlData," + dto.Sheet + ");");

                    }
                }
                sScript = _CellScriptCreator.Login();

            }
            // With operation save, the merge save runs inside the same try after the data has been
            // shown.
            if (operation.ToLower() == "save")
            {
                builder.Append("MergerSaving();");
            }
            builder.Append("}catch(ex){}objCell.CalculateAll();</script>");
        }

        // Opens the report through InvokeData.ashx with the ReportData operator type.
        string openFile = "objCell.OpenFile(\"InvokeData.ashx?ID=" + reportId + "&" + OperateTypeParaName + "=" + ((OperatorType.ReportData)).ToString() + "\",\"\");";
        string bkinfo = "objCell.WndBkColor=\"" + PageCommon.GetRgb("FF", "FF", "FF") + "\";objCell.SetModified(0);";//打开之后状态为不修改，否则保存发现没有地方拉！
        // Appends when another script is already present, so both run in order.
        if (clientScript.Length>0)
        {
            clientScript = clientScript + replaceReference + sScript + openFile + sRows + sCols + bkinfo;
        }
        else
        {
            clientScript = replaceReference + sScript + openFile + sRows + sCols + bkinfo;
        }

        calcReportjs = builder.ToString();

    }
    /// <summary>
    /// ADO.NET的xml转化为自定义的JSON的xml
    /// </summary>
    /// <param name="xmlData"></param>
    /// <returns></returns>
    private string AdaptJsonXml(string xmlData)
    {
        // Passes the XML straight to FormReportCommon.ConvertFormReportXml.
        return FormReportCommon.ConvertFormReportXml(xmlData);
    }
    /// <summary>
    /// 前台表格中显示数据
    /// </summary>
    /// <param name="result"></param>
    void ShowReportData(string result)
    {
        // Turns XML of cell elements into one S(col, row, text) call per cell and registers them
        // as one script block. Empty input, a root without children or malformed XML register
        // nothing.
        XmlDocument xmlDoc;
        XmlElement xmlRoot;

        if (result == "")
        {
            return;
        }

        try
        {

            xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(result);
            xmlRoot = xmlDoc.DocumentElement;
            if (xmlRoot.ChildNodes.Count < 1)
            {
                return;
            }
            CellScriptCreator _CellScriptCreator = new CellScriptCreator(PageCommon.GetCellName());
            StringBuilder scriptString = new StringBuilder();
            scriptString.Append(" <script lanuage=\"javascript\" type=\"text/javascript\" >\r\n");

            foreach (XmlNode item in xmlRoot.ChildNodes)
            {
                // A cell needs both attributes and non-empty text; the text is trimmed before use.
                if (item.Attributes["row"] != null && item.Attributes["col"] != null && item.InnerText.Length > 0)
                {
                    // Column comes before row in the generated call.
                    scriptString.Append(_CellScriptCreator.S(Convert.ToInt32(item.Attributes["col"].Value), Convert.ToInt32(item.Attributes["row"].Value), item.InnerText.Trim())).Append("\r\n");
                }

            }
            scriptString.Append("</script>").Append("\r\n");

            // Registered with an empty key under the same type as the alert blocks; ASP.NET keeps
            // only the first block per type and key.
            this.Page.ClientScript.RegisterClientScriptBlock(GetType(), "", scriptString.ToString());
        }
        catch (XmlException)
        {
        }

    }
    /// <summary>
    /// 创建客户端事件
    /// </summary>
    void CreateEvent()
    {
        // Emits one script element per event of the cell control and binds it through the
        // element's for and event attributes. Click, menu and formula events go to functions named
        // after the cell name, such as name_MouseLClick. Change, double click, key and right click
        // go to fixed Report_ functions.
        StringBuilder eventName = new StringBuilder();

        eventName.Append("<script language=\"javascript\" for=\"" + PageCommon.GetCellName() + "\" event=\"MouseLClick(col,row,updn)\">\r\n");
        eventName.Append(PageCommon.GetCellName() + "_MouseLClick(col, row, updn)\r\n");
        eventName.Append("</script>\r\n");

        eventName.Append("<script language=\"javascript\" for=\"" + PageCommon.GetCellName() + "\" event=\"MenuStart(col, row,section)\">\r\n");
        eventName.Append(PageCommon.GetCellName() + "_MenuStart(col, row,section)\r\n");
        eventName.Append("</script>\r\n");

        eventName.Append("<script language=\"javascript\" for=\"" + PageCommon.GetCellName() + "\" event=\"MenuCommand(col, row,itemid)\">\r\n");
        eventName.Append(PageCommon.GetCellName() + "_MenuCommand(col, row,itemid)\r\n");
        eventName.Append("</script>\r\n");

        eventName.Append("<script language=\"javascript\" for=\"" + PageCommon.GetCellName() + "\" event=\"InputFormula(col, row, processed)\">\r\n");
        eventName.Append(PageCommon.GetCellName() + "_InputFormula(col,row,processed)\r\n");
        eventName.Append("</script>\r\n");

        eventName.Append("<script language=\"javascript\" for=\"" + PageCommon.GetCellName() + "\" event=\"ChangeCell(col,row,text)\">\r\n");
        eventName.Append("Report_ChangeCell(col, row, text);\r\n");
        eventName.Append("</script>\r\n");

        eventName.Append("<script language=\"javascript\" for=\"" + PageCommon.GetCellName() + "\" event=\"MouseDClick(col,row)\">\r\n");
        eventName.Append("Report_MouseDClick(col, row);\r\n");
        eventName.Append("</script>\r\n");

        eventName.Append("<script language=\"javascript\" for=\"" + PageCommon.GetCellName() + "\" event=\"KeyDown(KeyCode,Shift)\">\r\n");
        eventName.Append("Report_KeyDown(KeyCode,Shift);\r\n");
        eventName.Append("</script>\r\n");

        eventName.Append("<script language=\"javascript\" for=\"" + PageCommon.GetCellName() + "\" event=\"MouseRClick(col,row,updn)\">\r\n");
        eventName.Append("Report_MouseRClick(col, row, updn);\r\n");
        eventName.Append("</script>\r\n");

        eventRegString = eventRegString + eventName.ToString();
    }
    /// <summary>
    /// Ajax的后台事件方法
    /// </summary>
    void ActionEvent()
    {

    }
    #endregion 页面初始化其它功能
    #region 保存
    /// <summary>
    /// 创建报表
    /// </summary>
    /// <param name="reportName"></param>
    /// <param name="templateId"></param>
    /// <returns></returns>
    [AjaxPro.AjaxMethod]
    public string CreateReport(string reportName, string templateId, int rows, int cols, int sheet)
    {
        if (_IReportInterface == null)
        {
            _IReportInterface = ServiceFactory.getService(typeof(IReportInterface)) as IReportInterface;
        }
        // The new report id is created before saving and returned on success.
        string id = ObjectID.NewObjectID().ToString();
        try
        {


            ReportBasicDTO reportBasicDTO = new ReportBasicDTO();
            // Only the date part is stored, for both the creation and the update date.
            reportBasicDTO.CreateDate = System.DateTime.Now.Date;
            reportBasicDTO.Createor = this.CurrentUser.PersonName;
            reportBasicDTO.Memo = "";
            reportBasicDTO.ReportFlag = ReportFlagDTO.WorkList;
            reportBasicDTO.ReportID = id;
            reportBasicDTO.ReportName = reportName;
            reportBasicDTO.TemplateId = templateId;
            reportBasicDTO.TypeID = "";
            reportBasicDTO.UpdateDate = System.DateTime.Now.Date;
            reportBasicDTO.Updater = "";
            // One empty data DTO is saved as the report's data.
            ReportDataDTO dataDTO = new ReportDataDTO();
            List<ReportDataDTO> dataList = new List<ReportDataDTO>();
            dataList.Add(dataDTO);

            List<ReportKeyWordsDataDTO> list = new List<ReportKeyWordsDataDTO>();

            // SetKeyList receives the empty list and the new id before the report is created.
            SetKeyList(list, id);

            bool status = _IReportInterface.CreateReport(
                reportBasicDTO,
                new ReportFormatDTO(),
                dataList,
                list,
                 ReportFlagDTO.WorkList);  //list会自动根据模板创建，但如果创建报表默认会有一些系统的关键字。 
            // A false status or any exception ends with an empty string.
            if (status)
            {
                return id;
            }

        }
        catch (Exception)
        {

        }
        return "";
    }
    /// <summary>
    /// 检查报表重复关键字
    /// </summary>
    /// <returns></returns>
    [AjaxPro.AjaxMethod]
    public string CheckReport(string reportId)
    {
        
        // Joins the service's messages, each followed by "\r\n;", then drops a final ";". Example:
        // ["a", "b"] gives "a\r\n;b\r\n"; no messages give "".
        StringBuilder keyNames = new StringBuilder();
        if (_IReportInterface == null)
        {
            _IReportInterface = ServiceFactory.getService(typeof(IReportInterface)) as IReportInterface;
        }
        List<string> result = _IReportInterface.CheckReportData(new Guid(reportId));
        foreach (string msg in result)
        {
            keyNames.Append(msg).Append("\r\n;");
        }
        string res = "";
        res = keyNames.ToString();
        if (res.EndsWith(";"))
        {
            res = res.Substring(0, res.Length - 1);
        }

        return res;

    }
    /// <summary>
    /// 检查报表关键字重复
    /// </summary>
    /// <param name="dtoList"></param>
    /// <param name="keyValue"></param>
    /// <returns></returns>
    private List<string> CheckData(List<ReportFormulaCheckDTO> dtoList, Dictionary<int, DataTable> keyValue)
    {
        Dictionary<string, string> dictionary = new Dictionary<string, string>();
        foreach (ReportFormulaCheckDTO dto in dtoList)
        {
            if (!dictionary.ContainsKey(dto.Formulas))
            {
                dictionary.Add(dto.Formulas, dto.ErrDescript);
            }
        }
        List<string> list = new List<string>();
        foreach (KeyValuePair<int, DataTable> pair in keyValue)
        {
        }
        return list;
    }
    #endregion 保存
    /// <summary>
    /// 查看报表是否存在
    /// </summary>
    /// <param name="reportId"></param>
    /// <param name="currentOperate">操作类型</param>
    /// <returns></returns>
    [AjaxPro.AjaxMethod]
    public bool ExistReport(string reportId, string currentOperate)
    {
        // The type argument is compared without case against the enum names. Existence means a
        // non-empty name on the returned DTO, and any other type gives false.
        if (_IReportInterface == null)
        {
            _IReportInterface = ServiceFactory.getService(typeof(IReportInterface)) as IReportInterface;
        }
        if (string.Compare(currentOperate, (OperatorType.ReportData).ToString(),StringComparison.OrdinalIgnoreCase) == 0)
        {
            ReportBasicDTO dto = _IReportInterface.GetReportBasicByID(new Guid(reportId));
            if (dto.ReportName.Length > 0)
            {
                return true;
            }
            return false;
        }
        else if (string.Compare(currentOperate, (OperatorType.Template).ToString(),StringComparison.OrdinalIgnoreCase) == 0)
        {
            ReportTemplateBasicDTO tildto = templateService.GetTemplateBasicByID(new Guid(reportId));
            if (tildto.TemplateName.Length > 0)
            {
                return true;
            }
            return false;
        }
        else
        {
            return false;
        }

    }


    /// <summary>
    /// 是否已经更新
    /// </summary>
    /// <param name="thisUpdateId"></param>
    /// <param name="pageId"></param>
    /// <param name="operateType"></param>
    /// <returns></returns>
    [AjaxPro.AjaxMethod]
    public bool HasUpdated(string thisUpdateId, string pageId, string operateType)
    {
        // Both ids must be Guid strings. For report data, true means the stored format carries
        // exactly this update id.
        if (!PageCommon.IsGuidValidate(pageId) || !PageCommon.IsGuidValidate(thisUpdateId))
        {
            return false;
        }
        if (string.Compare(operateType, "ReportData",StringComparison.OrdinalIgnoreCase) == 0)
        {
            if (_IReportInterface == null)
            {
                _IReportInterface = ServiceFactory.getService(typeof(IReportInterface)) as IReportInterface;
            }
            ReportFormatDTO dto = _IReportInterface.GetReportFormatByID(new Guid(pageId));
            if (dto.UpdateID == thisUpdateId)
            {
                return true;
            }
            return false;
        }
        else if (string.Compare(operateType, "ReportTemplate",StringComparison.OrdinalIgnoreCase) == 0)
        {
            // For templates, true means a staged template save is still in Session; UpdateAll
            // removes that key.
            if (Session["_saveTUFOData_basicDTO"] != null)
            {
                return true;
            }
            return false;
        }

        return false;
    }

    /// <summary>
    /// Returns a new object id, which the client uses for reports it creates.
    /// </summary>
    [AjaxPro.AjaxMethod]
    public string GetReportId()
    {

        return ObjectID.NewObjectID().ToString();
    }








    #region 公式计算

    /// <summary>
    /// 计算报表
    /// </summary>
    /// <param name="templateId">模板Id</param>
    /// <param name="sheetIndex">当前sheet</param>
    /// <param name="sessionId">报表标识</param>
    /// <returns></returns>
    public string CalcReport(string templateId, List<ReportKeyWordsDataDTO> keywordsList, int sheetIndex, string sessionId,int rows,int cols)
    {
        //获取公式
        ITemplateInterface _ITemplateInterface = ServiceFactory.getService(typeof(ITemplateInterface)) as ITemplateInterface;
        // Picks the first formula record of the requested sheet; when there is none, an empty
        // record is passed on.
        List<ReportTemplateFormulasDTO> formulasList = _ITemplateInterface.GetTemplateFormulasByID(new Guid(templateId));
        ReportTemplateFormulasDTO templateFormulasDTO = new ReportTemplateFormulasDTO();
        foreach (ReportTemplateFormulasDTO item in formulasList)
        {
            if (item.Sheet == sheetIndex)
            {
                templateFormulasDTO = item;
                break;
            }
        }
        return CalcReport(templateId, keywordsList, sheetIndex, templateFormulasDTO, sessionId,rows,cols);

    }

    /// <summary>
    /// Finds the first formula element of type assist in the first sheet element and keeps its
    /// inner XML in assistFormulaString. The text is lowercased first, so names and values are
    /// compared in lowercase. A parse error, a missing type attribute or no match leaves
    /// assistFormulaString as it was.
    /// </summary>
    void DigAssistFormula(ReportTemplateFormulasDTO formulaDTO)
    {
        //挖掘出辅助格式公式

        if (formulaDTO.FormulaText.Length>0)
        {
            try
            {

            string formulaRoot = formulaDTO.FormulaText.ToLower().Trim();
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(formulaRoot);
            XmlElement xmlRoot = xmlDoc.DocumentElement;
            // Expected shape: a root, a sheet element as its first child, then formula elements
            // that each carry a type attribute.
            if (xmlRoot.ChildNodes.Count > 0 && xmlRoot.ChildNodes[0].Name.ToLower() == "sheet" && xmlRoot.ChildNodes[0].ChildNodes.Count > 0)
            {
                foreach (XmlNode v in xmlRoot.ChildNodes[0].ChildNodes)
                {
                    if (v.Name.ToLower() == "formula")
                    {
                        if (v.Attributes["type"].Value == "assist")
                        {
                            assistFormulaString = v.InnerXml;
                            break;
                        }
                    }
                }
            }
            }
            catch (Exception)
            { }
        }
        

    }

    /// <summary>
    /// 计算报表
    /// </summary>
    /// <param name="templateId">模板Id</param>
    /// <param name="sheetIndex">当前sheet</param>
    /// <param name="sessionId">报表标识</param>
    /// <returns></returns>
    public string CalcReport(string templateId, List<ReportKeyWordsDataDTO> keywordsList, int sheetIndex, ReportTemplateFormulasDTO formulasDTO, string sessionId,int rows,int cols)
    {

        // A template id that is not a Guid gives an empty result before any work is done.
        if (!PageCommon.IsGuidValidate(templateId))
        {
            return "";
        }

        // A null list is treated as no keywords.
        if (keywordsList == null)
        {
            keywordsList = new List<ReportKeyWordsDataDTO>();
        }

        //批量设置关键字和表格为一体！
        if (!string.IsNullOrEmpty(PageId)&&this.CurrentOperatorType==OperatorType.ReportData )
        {
            List<ReportKeyWordsDataDTO> ToReceive = keyWordsService.GetReportKeyValue(Guid.Parse(PageId));
            if (ToReceive.Count > 0)
            {
                keywordsList = ToReceive;
            }
        }

        Dictionary<int, string> resultDict = new Dictionary<int, string>();

        if (reportFormulaEngine == null)
        {
            reportFormulaEngine = ServiceFactory.getService(typeof(IReportFormulaEngine)) as IReportFormulaEngine;
        }
        // The engine returns the sheet's formula XML and fills dicFormulaValue with the value of
        // each evaluated call.
        string calcResult = reportFormulaEngine.CalculateReport(new Guid(templateId), keywordsList, sheetIndex, ref dicFormulaValue);
        // Stored under templateId + "_DetailFormulaValueList"; UpdateReportData writes these
        // values when the report is saved.
        Session[templateId+"_DetailFormulaValueList"] = dicFormulaValue; //将公式详情保存到 Session中

        resultDict.Add(sheetIndex, calcResult);

        List<ReportTemplateFormulasDTO> formulasDTOList = new List<ReportTemplateFormulasDTO>();
        formulasDTOList.Add(formulasDTO);
        // The assist text is read before ReplaceFormulaValue runs, so the same substitutions reach
        // it.
        DigAssistFormula(formulasDTO);

        //前台需要显示的公式！

        ReplaceFormulaValue(formulasDTOList, FormulaTypeFlag.Date, ref resultDict, keywordsList);
        // Date, keyword and assist values are substituted in turn. Each pass edits resultDict and
        // assistFormulaString, and the assist pass reuses values cached in dicFormulaValue.
        ReplaceFormulaValue(formulasDTOList, FormulaTypeFlag.GetReportData, ref resultDict, keywordsList);
        ReplaceFormulaValue(formulasDTOList, FormulaTypeFlag.AssistFormula, ref resultDict, keywordsList);
        //将结果返回给前台的页面，以Xml的方式返回给前台界面

        XmlDocument xmlDoc = new XmlDocument();
        string xmlString = "";
        string tmp = "";
        foreach (KeyValuePair<int, string> item in resultDict)
        {
             // Quote entities are removed together with the plus signs that join them. Example:
             // a+&quot;b&quot; becomes ab&quot; and then ab.
             tmp = item.Value;
             tmp = tmp.Replace("+&quot;", "");
             tmp = tmp.Replace("&quot;+", "");
             tmp = tmp.Replace("&quot;", "");
             tmp = tmp.Replace("\"\"", "");
             DealPageInfo(ref tmp , rows,cols);
            try
            {
                // Every typed formula element under the first sheet adds its inner XML on a new
                // line.
                xmlDoc.LoadXml(tmp);
                XmlElement xmlRoot = xmlDoc.DocumentElement;
                if (xmlRoot.ChildNodes.Count > 0 && xmlRoot.ChildNodes[0].Name.ToLower() == "sheet")
                {
                    foreach (XmlNode v in xmlRoot.ChildNodes[0])
                    {
                        if (v.Name.ToLower() == "formula")
                        {
                            if (v.Attributes["type"] != null)
                            {
                                xmlString = xmlString + "\r\n" + v.InnerXml;
                            }

                        }
                    }
                }

            }
            catch (Exception)
            {
                // Any parse failure empties the collected XML and stops the loop.
                xmlString = "";
                break;
            }

        }


        // "/0" becomes "*0" here, as in CreateItem and CreateItemNonCalc. Example: a1/0 becomes
        // a1*0.
        xmlString = xmlString.Replace("/0", "*0");


        // Wrapped in one formula element for CreateReportJson.
        xmlString = "<formula>" + xmlString + "</formula>";

        //存储keywordslist

        Session[sessionId] = keywordsList;

        #region 辅助计算

        // Rebuilds assistFormulaString and stores it in Session under "Assist" + sessionId.
        CalcAssistFormula(sessionId); //计算辅助公式

        #endregion



        // Returns the JSON that the client passes to ShowReportData.
        return FormReportCommon.CreateReportJson(xmlString, false);
    }

    /// <summary>
    /// Reads the cell elements of a formula XML into DataItems: R and C from the row and col
    /// attributes, F from formulatext, and T from the text. Cells with row 0 are skipped, and so
    /// are cells whose formula text is a plain integer, so only real formulas reach the client.
    /// </summary>
    private List<FormReportCommon.DataItem> CreateItem(string formula)
    {
        string row = "";
        string col = "";
        string formulaText = "";
        string result = "";
        int i = 0;

        List<FormReportCommon.DataItem> itemList = new List<FormReportCommon.DataItem>();

        XmlDocument xmlDoc;
        XmlElement xmlRoot;
        FormReportCommon.DataItem dataItem;

        
        //样式表达式中做了替代处理，导致无法解析！
         formula = formula.Replace("/0", "*0");
        // An empty formula gives an empty list without parsing.
        if (string.IsNullOrEmpty(formula))
        {
            return itemList;
        }
        xmlDoc = new XmlDocument();
        // A null resolver keeps external references in the XML from being fetched.
        xmlDoc.XmlResolver = null;
        xmlDoc.LoadXml(formula);
        xmlRoot = xmlDoc.DocumentElement;
        if (xmlRoot.ChildNodes.Count > 0)
        {
            foreach (XmlNode item in xmlRoot.ChildNodes)
            {

                dataItem = new FormReportCommon.DataItem();


                if (item.Attributes["row"] != null)
                {
                    row = item.Attributes["row"].Value.ToString();
                    dataItem.R = row;
                }

                if ((Convert.ToInt32(row) != 0))
                {
                    if (item.Attributes["col"] != null)
                    {
                        col = item.Attributes["col"].Value.ToString();
                        dataItem.C = col;
                    }

                    if (item.Attributes["formulatext"] != null)
                    {
                        formulaText = item.Attributes["formulatext"].Value.ToString();
                        // Commas are removed before the tests, so "1,200" counts as the integer
                        // 1200.
                        formulaText = formulaText.Replace(",", "");

                        // Text with an operator is computed by the engine. It is skipped only when
                        // that result is neither empty nor "0" and the text still parses as an
                        // integer, such as "-5".
                        if (formulaText.IndexOf("+") >= 0 || formulaText.IndexOf("-") >= 0 || formulaText.IndexOf("*") >= 0 || formulaText.IndexOf("/") >= 0)
                        {
                            result = reportFormulaEngine.CalculateFormula(formulaText);

                            if (!(result == "0") && !(result == "") && int.TryParse(formulaText, out i))
                            {
                                continue;
                            }
                        }
                        // Example: "12" is skipped, while "a1+b1" is kept as F.
                        if (int.TryParse(formulaText, out i))
                        {
                            continue;
                        }
                        dataItem.F = formulaText;

                    }



                    dataItem.T = item.InnerText;
                    itemList.Add(dataItem);
                }

            }

        }
        return itemList;
    }

    /// <summary>
    /// Same reading as CreateItem, but every formula text is kept as written: no computation, no
    /// integer test and no empty-input check.
    /// </summary>
    private List<FormReportCommon.DataItem> CreateItemNonCalc(string formula)
    {
        string row = "";
        string col = "";
        string formulaText = "";

        List<FormReportCommon.DataItem> itemList = new List<FormReportCommon.DataItem>();

        XmlDocument xmlDoc;
        XmlElement xmlRoot;
        FormReportCommon.DataItem dataItem;
        //样式表达式中做了替代处理，导致无法解析！
        formula = formula.Replace("/0", "*0");       
        xmlDoc = new XmlDocument();
        xmlDoc.LoadXml(formula);
        xmlRoot = xmlDoc.DocumentElement;
        if (xmlRoot.ChildNodes.Count > 0)
        {
            foreach (XmlNode item in xmlRoot.ChildNodes)
            {

                dataItem = new FormReportCommon.DataItem();


                if (item.Attributes["row"] != null)
                {
                    row = item.Attributes["row"].Value.ToString();
                    dataItem.R = row;
                }

                if ((Convert.ToInt32(row) != 0))
                {
                    if (item.Attributes["col"] != null)
                    {
                        col = item.Attributes["col"].Value.ToString();
                        dataItem.C = col;
                    }

                    if (item.Attributes["formulatext"] != null)
                    {
                        formulaText = item.Attributes["formulatext"].Value.ToString();
                        dataItem.F = formulaText;
                    }
                    dataItem.T = item.InnerText;
                    itemList.Add(dataItem);
                }

            }

        }
        return itemList;
    
    }

    /// <summary>
    /// 计算辅助公式
    /// </summary>
    void CalcAssistFormula(string sessionId)
    {
        //提取assit 属性构建公式列表
        string formulaRoot = "<formula>"+assistFormulaString+"</formula>";
        // Template for one rebuilt cell element; values are inserted into it as given.
        string formulaRawXml = " <cell row=\"$row$\"  col=\"$col$\" formulatext=\"$formula$\" >$title$</cell>";
        List<FormReportCommon.DataItem> itemList = new List<FormReportCommon.DataItem>();
        try
        {
            // CreateItem drops cells that hold only an integer; malformed XML leaves the list
            // empty.
            itemList = CreateItem(formulaRoot);
        }
        catch (XmlException)
        {            
        
        
        }
        StringBuilder sbX = new StringBuilder();
        // With items, assistFormulaString becomes a fresh formula element; without items, it keeps
        // its previous text.
        if (itemList.Count > 0)
        {
            string tmp = "";
            foreach (FormReportCommon.DataItem v in itemList)
            {
                tmp = formulaRawXml.Replace("$row$",v.R);
                tmp = tmp.Replace("$col$", v.C);
                tmp = tmp.Replace("$formula$", v.F);
                tmp = tmp.Replace("$title$", v.T);
                sbX.Append(tmp);
            }
            assistFormulaString = "<formula>"+sbX.ToString()+"</formula>";
        }
        // HTML-encoded for the page and for Session; CreateJson and GetReportFormulaXml decode it.
        // Example: sessionId "u1" stores under "Assistu1".
        assistFormulaString = HttpUtility.HtmlEncode(assistFormulaString);
        Session["Assist" + sessionId] = assistFormulaString;
    }

    /// <summary>
    /// 根据传进来的公式，生成可以Json 的字符串
    /// </summary>
    /// <param name="formula"></param>
    /// <returns></returns>
    [AjaxPro.AjaxMethod]
    public string CreateJson(string formula, string sessionId)
    {
        // An empty formula falls back to the encoded assist text stored for sessionId.
        if (formula.Length < 1 && Session["Assist" + sessionId] != null)
        {
            formula = HttpUtility.HtmlDecode(Session["Assist" + sessionId].ToString());
        }
        if (string.IsNullOrEmpty(formula))
        {
            return "";
        }
        List<FormReportCommon.DataItem> itemList = new List<FormReportCommon.DataItem>();
        itemList = CreateItem(formula);
        // The items are serialized as a JSON array for the client.
        return JavaScriptSerializer.Serialize(itemList);

    }

    private void DealPageInfo(ref string  pageData,int rows,int cols)
    {
    }
    /// <summary>
    /// 替换公式
    /// </summary>
    private void ReplaceFormulaValue(List<ReportTemplateFormulasDTO> formulasDTOList, FormulaTypeFlag typeFlag, ref Dictionary<int, string> resultDict, List<ReportKeyWordsDataDTO> keywordsList)
    {
        //所有格式，包括关键字　getreportdata 等格式
        Dictionary<int, Dictionary<string, string>> re = GetUIFormulaResult(formulasDTOList, typeFlag, keywordsList);

        // For each sheet present in both maps, every call text and its HTML-encoded form are
        // replaced by their value, both in the sheet text and in assistFormulaString.
        Dictionary<string, string> reDict = new Dictionary<string, string>();

        //初始化格式源文本，进行反馈替换！

        string source = "";
        Dictionary<int, string> result = new Dictionary<int, string>();
        string formulaKey = "";
        string encodedFormulaKey = "";
        //替换实际显示的公式！
        foreach (KeyValuePair<int, string> keyValuePair in resultDict)
        {
            if (re.ContainsKey(keyValuePair.Key))
            {
                source = keyValuePair.Value;
                reDict = re[keyValuePair.Key];
                string[] sKey2 = new String[reDict.Keys.Count];
                reDict.Keys.CopyTo(sKey2, 0);
                // Keys are sorted and replaced from the last one down, so a key that another key
                // starts with is replaced later. Example: with "k" and "k2", "k2" goes first and
                // is not broken by the replacement of "k".
                Array.Sort(sKey2);
                for (int k = sKey2.Length - 1; k >= 0; k--) //从下标最大的字符串开始替换！
                {
                    formulaKey = sKey2[k].ToString();                    
                    // The encoded form matters because the XML holds some call texts with
                    // entities.
                    encodedFormulaKey = Server.HtmlEncode(formulaKey);
                    source = source.Replace(formulaKey, reDict[formulaKey]);
                    source = source.Replace(encodedFormulaKey, reDict[formulaKey]);
                    assistFormulaString = assistFormulaString.Replace(formulaKey, reDict[formulaKey]);
                    assistFormulaString = assistFormulaString.Replace(encodedFormulaKey, reDict[formulaKey]);
                    
                }
                
                if (!result.ContainsKey(keyValuePair.Key))
                {
                    result.Add(keyValuePair.Key, source);
                }
                else
                {
                    result[keyValuePair.Key] = source;
                }

            }
        }

        //某一种类型的格式替换
        foreach (KeyValuePair<int, string> keyValuePair in result)
        {
            // Only sheets already in resultDict are written back; none are added.
            if (resultDict.ContainsKey(keyValuePair.Key))
            {
                resultDict[keyValuePair.Key] = keyValuePair.Value;
            }
        }

    }

    /// <summary>
    /// 计算某个报表（适用于报表创建时！）(构造ajax方法给前台调用！)
    /// 第一种情况
    /// </summary>
    /// <param name="templateId"></param>
    /// <param name="sheetIndex"></param>
    /// <param name="queryString">为了扩展方便影响因子字段，写成动态的字符串</param>
    /// <param name="sessionId"></param>
    /// <returns></returns>
    [AjaxPro.AjaxMethod]
    public string CalcReport(string templateId, int sheetIndex, string queryString, string sessionId,int rows,int cols)
    {
        // Keywords come from XML in queryString, matched against the template's keywords; an empty
        // string computes with no keywords.
        List<ReportKeyWordsDataDTO> keywordsList = new List<ReportKeyWordsDataDTO>();
        if (queryString.Length > 0)
        {
            keywordsList = GetReportKeyWordsDataForAjax(templateId, queryString);

        }
        return CalcReport(templateId, keywordsList, sheetIndex, sessionId,rows,cols);
    }
    /// <summary>
    /// 发送关键字数据
    /// </summary>
    /// <param name="reportId">报表Id</param>
    /// <param name="keyWords">关键字字符串</param>
    /// <returns>bool值</returns>
    [AjaxPro.AjaxMethod]
    public bool SendKeyWordsData(string reportId, string keyWords, string sessionId)
    {
        if (_IReportInterface == null)
        {
            _IReportInterface = ServiceFactory.getService(typeof(IReportInterface)) as IReportInterface;
        }
        // Saves keyword values from the client for a report. They are matched against the report's
        // template keywords and tagged with the report id.
        ReportBasicDTO dto = _IReportInterface.GetReportBasicByID(new Guid(reportId));

        List<ReportKeyWordsDataDTO> list = GetReportKeyWordsDataForAjax(dto.TemplateId, keyWords);
        for (int i = 0; i < list.Count; i++)
        {
            list[i].ID = reportId;
            list[i].KeyDataType = ReportKeyWordsDataTypeDTO.Report;
        }

        //list为空是因为初始化的时候！
        if (list.Count == 0 && Session[sessionId] != null)
        {
            // Falls back to the list in Session when the client sent no matching keywords.
            list = (List<ReportKeyWordsDataDTO>)Session[sessionId];
        }
        // SetKeyList receives the final list and the report id.
        SetKeyList(list, reportId);
        //整理关键字属性行，和数据行（公式计算）
        foreach (ReportKeyWordsDataDTO item2 in list)
        {
            //如果报表 (只有报表页面！)
            if (dto.ReportFlag == ReportFlagDTO.Report)
            {
                // For plain reports only, the first KeyDeptName entry gets the resource text
                // FPTool0063.
                if (string.Compare(item2.KeyName.ToLower(), "KeyDeptName",StringComparison.OrdinalIgnoreCase) == 0)
                {
                    item2.KeyValue = GetResourceName("FPTool0063");
                    break;
                }
            }
        }
        // The stored keywords are deleted and then created again; with no keywords nothing is
        // deleted and false is returned.
        if (list.Count > 0)
        {
            keyWordsService.DelReportKeyWords(new Guid(reportId));
            return keyWordsService.CreateReportKeyValue(list);
        }
        return false;

    }
    /// <summary>
    ///  计算报表或者载入报表 关键字获取方法
    /// </summary>
    /// <param name="queryString">关键字</param>
    /// <returns>返回关键字集合</returns>
    private List<ReportKeyWordsDataDTO> GetReportKeyWordsDataForAjax(string templateId, string queryString)
    {

        //报表Id模板Id
        //ps:ReportId 等于templateId 即为报表模板
        List<ReportKeyWordsDataDTO> keyList = keyWordsService.GetTemplateKeyWords(new Guid(templateId));
        // Each child element whose name matches a template keyword, without case, yields a new DTO
        // with the template's key name and the URL-decoded element text. Example:
        // <k><keymonth>3</keymonth></k> against the key KeyMonth gives KeyMonth = 3. Unknown
        // elements are dropped, and malformed XML gives an empty list.
        List<ReportKeyWordsDataDTO> reList = new List<ReportKeyWordsDataDTO>();

        try
        {
            //获取解析
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            xmlDoc.LoadXml(queryString);
            if (xmlDoc.DocumentElement != null)
            {
                foreach (XmlNode _XmlNode in xmlDoc.DocumentElement.ChildNodes)
                {
                    //获取指定的关键字名的关键值
                    foreach (ReportKeyWordsDataDTO dto in keyList)
                    {
                        if (string.Compare(_XmlNode.Name, dto.KeyName, StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            ReportKeyWordsDataDTO _rdto = new ReportKeyWordsDataDTO();
                            _rdto.KeyName = dto.KeyName;
                            _rdto.KeyValue = Server.UrlDecode(_XmlNode.InnerText);
                            reList.Add(_rdto);
                        }
                    }
                }
            }
        }
        catch (XmlException)
        {
        }
        return reList;
    }
    /// <summary>
    /// 获取关键字信息(弃用)
    /// </summary>
    /// <param name="queryString">queryString</param>
    /// <returns>关键字集合</returns>
    private List<ReportKeyWordsDataDTO> GetReportKeyWordsDataDDDD(string queryString)
    {
        keyWordsString = "";
        List<ReportKeyWordsDataDTO> list = new List<ReportKeyWordsDataDTO>();
        queryString = queryString.ToLower();
        if (!queryString.StartsWith("&infoid"))
        {
            //第一个?
            int pos = 0;
            int startIndex = 0;
            string tmpStr = "";
            pos = queryString.IndexOf("&infoid");
            startIndex = queryString.IndexOf("?");
            if (pos > startIndex)
            {
                tmpStr = queryString.Substring(startIndex + 1, pos - startIndex - 1);
                //程序解析问题 , 或者 & 字符解析导致ajax出现问题！
                char ch;
                int flag = 0;
                startIndex = 0;
                int preIndex = 0;
                string value = "";
                for (int i = 0, j = tmpStr.Length; i < j; i++)
                {
                    value = "";
                    ch = tmpStr[i];
                    if ((int)ch == (int)'&')
                    {
                        flag = 0;
                        if (i > startIndex)
                        {
                            value = tmpStr.Substring(startIndex, i - startIndex);
                            ReportKeyWordsDataDTO dto = CreateDTO(value);
                            if (dto != null)
                            {
                                list.Add(dto);
                            }
                            startIndex = i + 1;
                            preIndex = i + 1;
                        }
                        flag = 1; //上次包含&
                    }
                }
                if (flag == 1)
                {
                    startIndex = preIndex;
                    int j = tmpStr.Length;
                    value = tmpStr.Substring(startIndex, j - startIndex);
                    ReportKeyWordsDataDTO dto = CreateDTO(value);
                    if (dto != null)
                    {
                        list.Add(dto);
                    }
                    startIndex = j + 1;
                    preIndex = j + 1;
                }
            }

            foreach (ReportKeyWordsDataDTO v in list)
            {
                v.KeyValue = HttpGetter.GetString(v.KeyName);
                if (keyWordsString.Length > 0)
                {
                    keyWordsString = keyWordsString + "&" + v.KeyName + "=" + v.KeyValue;
                }
                else
                {
                    keyWordsString = v.KeyName + "=" + v.KeyValue;
                }
            }
        }

        return list;
    }
    /// <summary>
    /// 创建关键键值字
    /// </summary>
    /// <param name="query">query</param>
    /// <returns>关键字集合</returns>
    private ReportKeyWordsDataDTO CreateDTO(string query)
    {
        // Splits "name=value" at the first "=". Example: "a=b" gives a and b, "a=" gives a with an
        // empty value, and a leading "=" gives null.
        int index = query.IndexOf("=");
        if (index == 0)
        {
            return null;
        }
        string key = query.Substring(0, index);
        string value = "";
        if (query.Length > index + 1)
        {
            value = query.Substring(index + 1);
        }

        ReportKeyWordsDataDTO dto = new ReportKeyWordsDataDTO();
        if (key.Length > 0)
        {
            dto.KeyName = key;
            dto.KeyValue = value;

            return dto;
        }
        return null;
    }

    /// <summary>
    /// 判断是否有审核公式
    /// </summary>
    /// <param name="reportId"></param>
    /// <returns></returns>
    [AjaxPro.AjaxMethod]
    public bool HasCheck(string reportId)
    {
        if (_IReportInterface == null)
        {
            _IReportInterface = ServiceFactory.getService(typeof(IReportInterface)) as IReportInterface;
        }
        // True when the report's template has at least one check formula.
        ReportBasicDTO dTO = _IReportInterface.GetReportBasicByID(new Guid(reportId));
        List<ReportFormulaCheckDTO> list = templateService.GetReportCheckFormula(new Guid(dTO.TemplateId));
        if (list.Count > 0)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 从更加深层次获取　getreportdata　等值！
    /// </summary>
    /// <param name="list"></param>
    /// <returns></returns>
    private Dictionary<string, string> GetAssistData(
        List<string> list,
        string templateId,
        List<ReportKeyWordsDataDTO> keywordsList
        )
    {
        // Computes each distinct formula string through GetReportData; a duplicate string keeps
        // its first result.
        string pageData = "";
        Dictionary<string, string> dictionary = new Dictionary<string, string>();
        foreach (string item in list)
        {
            pageData = GetReportData(item, templateId, keywordsList);
            if (!dictionary.ContainsKey(item))
            {
                dictionary.Add(item, pageData);
            }
        }
        // The map of single fetch values built along the way is stored for UpdateReportData.
        Session[templateId + "_DetailGetdata_Get_FormulaValueList"] = dicGetdata_Get_FormulaValue;
        return dictionary;
    }
    /// <summary>
    /// Replaces each fetch call in a formula with its fetched number and returns the resulting
    /// expression text. AnalyseFormula yields dictionaries whose keys are replaced in the formula
    /// text, so each key is the text of one call; in its parameter array, counted from the end,
    /// [-2] is the function name.
    /// </summary>
    private string GetReportData(
        string formula,
        string templateId,
        List<ReportKeyWordsDataDTO> keywordsList
        )
    {
        string result = "";

        List<Dictionary<string, string[]>> resultList = new List<Dictionary<string, string[]>>();

        // Lowercased and HTML-decoded so the call texts found by AnalyseFormula match the text
        // that is replaced below.
        formula = formula.ToLower();
        formula = Server.HtmlDecode(formula);
        if (reportFormulaEngine == null)
        {
            reportFormulaEngine = ServiceFactory.getService(typeof(IReportFormulaEngine)) as IReportFormulaEngine;
        }
        resultList = reportFormulaEngine.AnalyseFormula(formula); //分析报表

        if (_IReportInterface == null)
        {
            _IReportInterface = ServiceFactory.getService(typeof(IReportInterface)) as IReportInterface;
        }

        string curYear = "";              //年
        string curMonth = "";             //月
        string comCode = "";              //单位代号
        string reportCode = "";           //报表代号
        string[] parameter = new string[0];
        string cell = "";                  //单元名
        string integKey = "";              //综合取数公式名
        string yearExpr = "";             //取数年
        string monthExpr = "";            //取数月

        foreach (Dictionary<string, string[]> dict in resultList)
        {
            foreach (KeyValuePair<string, string[]> linkPair in dict)
            {
                parameter = linkPair.Value;
                //已经进行过语句解析直接返回结果1值
                if (dicFormulaValue != null && dicFormulaValue.ContainsKey(linkPair.Key))
                {
                    result = dicFormulaValue[linkPair.Key];
                }
                else
                {
                    //判断是GetData或Get，然后再根据参数数量，来取特定的值
                    integKey = parameter[parameter.Length - 2];

                    // getdata reads a whole report value: [-4] is the report code and [-3] the
                    // unit code, and fewer than four parameters give "".
                    if (integKey.ToLower() == "getdata")          //单表取数
                    {
                        if (parameter.Length < 4)
                        {
                            result = "";
                        }
                        else
                        {
                            reportCode = parameter[parameter.Length - 4];       //报表代号
                            comCode = parameter[parameter.Length - 3];          //单位代号
                            try
                            {
                                result = _IReportInterface.GetReportDataByCode(reportCode, comCode);
                            }
                            catch (Exception)
                            {
                                result = "";
                            }
                        }
                    }
                    else if (integKey.ToLower() == "get")          //报表数据取数
                    {
                        // get needs seven parameters: [-7] report code, [-6] cell, [-5] year
                        // expression, [-4] month expression and [-3] unit code.
                        if (parameter.Length < 7)
                        {
                            result = "";
                        }
                        else
                        {
                            reportCode = parameter[parameter.Length - 7];

                            // An empty report code means the current template's own code.
                            if (reportCode.Length < 1)
                            {
                                //没有输入报表代号，采用当前默认的模板面
                                ReportTemplateBasicDTO templateBasicDTO = templateService.GetTemplateBasicByID(new Guid(templateId));
                                reportCode = templateBasicDTO.Code;
                            }

                            yearExpr = parameter[parameter.Length - 5];   //年份取数方式！

                            // Year and month come from the KeyYear and KeyMonth keywords, or else
                            // from the login date's year and period.
                            foreach (ReportKeyWordsDataDTO item in keywordsList)
                            {
                                if (item.KeyName.ToLower() == "keyyear")      //年
                                {
                                    curYear = item.KeyValue;
                                }
                                if (item.KeyName.ToLower() == "keymonth")     //月
                                {
                                    curMonth = item.KeyValue;
                                }
                            }
                            //如果没有获得就用平台系统日期
                            if (curYear.Length < 1)
                            {
                                curYear = CurrentUser.LoginDate.Year.ToString();
                            }
                            // The year placeholder 年 is replaced by the current year and the
                            // expression is evaluated; month works the same with 月. Example: month
                            // 5 and the expression 月-1 give "5-1", which evaluates to 4.
                            yearExpr = yearExpr.Replace("年", curYear);
                            yearExpr = reportFormulaEngine.CalculateFormula(yearExpr);

                            monthExpr = parameter[parameter.Length - 4];   //月份取数方式！

                            if (curMonth.Length < 1)
                            {
                                curMonth = periodService.GetPeriod(CurrentUser.LoginDate).ToString();
                            }

                            monthExpr = monthExpr.Replace("月", curMonth);
                            monthExpr = reportFormulaEngine.CalculateFormula(monthExpr);

                            // An expression that evaluates to empty falls back to the current
                            // value.
                            if (monthExpr == "")
                            {
                                monthExpr = curMonth;
                            }

                            if (yearExpr == "")
                            {
                                yearExpr = curYear;
                            }

                            // A zero year or month puts "0" in place of the last parameter's text
                            // and skips the lookup and caching for this call.
                            if (monthExpr == "0" || yearExpr == "0")
                            {
                                formula = formula.Replace(parameter[parameter.Length - 1], "0");   //将期间替换为0即可。
                                continue;
                            }

                            cell = parameter[parameter.Length - 6];
                            // An empty cell name returns "0" for the whole formula at once.
                            if (cell.Length < 1)
                            {
                                return "0";
                            }

                            comCode = parameter[parameter.Length - 3];
                            // An empty unit code is replaced by the company name.
                            if (comCode.Length < 1)
                            {
                                //空的就更新为当前单位代号！
                                comCode = FormReportCommon.GetCompanyName();
                            }

                            try
                            {
                                result = _IReportInterface.GetReportDataByTemplateCode(reportCode, yearExpr, monthExpr, cell, comCode);
                            }
                            catch (Exception)
                            {
                                result = "";
                            }
                            result = result.Replace(",","");
                        }
                    }
                    else
                    {
                        result = "";
                    }
                }


                // Normalisation: commas are removed, empty becomes "0", a percent is divided by
                // 100 ("12.5%" becomes "0.125"), and anything that is not a number becomes "0".
                result = result.Replace(",", "");
                if (result.Length < 1)
                {
                    result = "0";
                }
                double res = 0;
                if (result.EndsWith("%"))
                {
                    result = result.Replace("%", "");
                    if (double.TryParse(result, out res))
                    {
                        result = (res / 100).ToString();
                    }
                    else
                    {
                        result = "0";
                    }
                }
                else
                {
                    if (!double.TryParse(result, out res))
                    {
                        result = "0";
                    }
                
                }

                // Negative values are wrapped in parentheses so the expression stays valid: a-x
                // with x = -3 becomes a-(-3).
                if (result.StartsWith("-"))
                {
                    formula = formula.Replace(linkPair.Key.ToLower(), string.Format("({0})", result));
                }
                else
                {
                    formula = formula.Replace(linkPair.Key.ToLower(), result);
                }
                // The first value per call text is kept for saving.
                if (!dicGetdata_Get_FormulaValue.ContainsKey(linkPair.Key))
                {
                    dicGetdata_Get_FormulaValue.Add(linkPair.Key, result);
                }
            }
        }
        try
        {
            // A leading +, * or / is dropped, so "+5" becomes "5".
            if (formula.StartsWith("+") || formula.StartsWith("*") || formula.StartsWith("/"))
            {
                formula = formula.Substring(1, formula.Length - 1);
            }
            // The result is the substituted expression text, with commas removed; it is not
            // evaluated here.
            if (formula.IndexOf("+") >= 0 || formula.IndexOf("-") >= 0 || formula.IndexOf("*") >= 0 || formula.IndexOf("/") >= 0)
            {
                formula = formula.Replace(",", "");
                result = formula;
            }
            else
            {
                result = formula;
            }
        }
        catch (Exception)
        {
            result = "";
        }
        //返回最终数值
        return result;
    }
    /// <summary>
    /// 日期公式取值
    /// </summary>
    /// <param name="orientFormula"></param>
    /// <returns></returns>
    private string GetFormulaResult(FormulaTypeFlag _FormulaTypeFlag, string orientFormula)
    {
        // Handles date formulas only. The name before "(" selects the login date's year, month,
        // day, short date or weekday, and the call text is then replaced, with or without an empty
        // string argument. Quotes and plus signs are removed afterwards. Example: login month 7
        // turns tmonth() into {ufo}$T7.
        string result = "";
        string method = "";
        string val = "";
        if (_FormulaTypeFlag == FormulaTypeFlag.Date)
        {
            int position = orientFormula.IndexOf("(");

            method = orientFormula.Substring(0, position);
            switch (method.ToLower())  //统一小写
            {
                case "tyear":
                    result = "{ufo}$T" + CurrentUser.LoginDate.Year;
                    break;
                case "tmonth":
                    result = "{ufo}$T" + CurrentUser.LoginDate.Month;
                    break;
                case "tday":
                    result = "{ufo}$T" + CurrentUser.LoginDate.Day;
                    break;
                case "tdate":
                    result = "{ufo}$T" + CurrentUser.LoginDate.ToShortDateString();
                    break;
                case "tweek":
                    string[] week = new string[7]{            
                       "星期日",            
                       "星期一",            
                       "星期二",            
                        "星期三",            
                        "星期四",            
                        "星期五",            
                        "星期六"   
                  
                    };
                    // DayOfWeek formatted with "d" gives 0 for Sunday through 6 for Saturday,
                    // which indexes the weekday names; unlike the other cases this one gets no
                    // {ufo}$T prefix.
                    result = week[Convert.ToInt32(CurrentUser.LoginDate.DayOfWeek.ToString("d"))].ToString();
                    break;
                default:
                    break;
            }



        }
        // Unknown names and non-date types return "".
        if (result.Length > 0)
        {
            val = orientFormula.Replace(method + "()", result);
            val = val.Replace(method + "(\"\")", result);
            result = val.Replace("\"", "");

            result = result.Replace("+", "");
        }
        return result;
    }

    private Dictionary<string, string> GetDateData(List<string> list)
    {
        // Maps each distinct date call to its value.
        Dictionary<string, string> reDict = new Dictionary<string, string>();
        foreach (string item in list)
        {
            if (!reDict.ContainsKey(item))
            {
                reDict.Add(item, GetFormulaResult(FormulaTypeFlag.Date, item));
            }
        }
        return reDict;
    }
    /// <summary>
    /// 替换界面上需要的公式（只有 Date,GetReportData,AssistFormula 三个类型）
    /// </summary>
    /// <param name="formulasDTOList"></param>
    /// <param name="typeFlag"></param>
    /// <param name="keywordsList"></param>
    /// <returns></returns>
    public Dictionary<int, Dictionary<string, string>> GetUIFormulaResult(List<ReportTemplateFormulasDTO> formulasDTOList, FormulaTypeFlag typeFlag, List<ReportKeyWordsDataDTO> keywordsList)
    {
        // Returns, per sheet, a map from call text to display value for one formula type. reList
        // is shared by all records in the list; CalcReport passes a single record.
        List<string> reList = new List<string>();
        string formulaStr = "";
        string cellFunc = "";
        Dictionary<string, string> tmpDict = new Dictionary<string, string>();

        Dictionary<int, Dictionary<string, string>> reDict = new Dictionary<int, Dictionary<string, string>>();
        foreach (ReportTemplateFormulasDTO dto in formulasDTOList)
        {
            // Lowercased so the type attribute can be compared with the lowercase enum name, such
            // as type="getreportdata" for GetReportData.
            formulaStr = dto.FormulaText.ToLower();
             try
              {
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.LoadXml(formulaStr);
            XmlElement xmlRoot = xmlDoc.DocumentElement;
            if (xmlRoot.ChildNodes.Count > 0 && xmlRoot.ChildNodes[0].Name.ToLower() == "sheet")
            {
                foreach (XmlNode item in xmlRoot.ChildNodes[0])
                {
                    if (item.Attributes["type"] != null && item.Attributes["type"].Value.ToLower().Trim() == typeFlag.ToString().ToLower())
                    {
                        foreach (XmlNode curNode in item.ChildNodes)
                        {
                            if (curNode.Attributes["formulatext"] != null && curNode.Attributes["formulatext"].ToString().Length > 0)
                            {
                                cellFunc = curNode.Attributes["formulatext"].Value;
                                // Quotes are stripped for the date and keyword types before the
                                // text is used as a key.
                                cellFunc = FilterFormula(cellFunc, typeFlag);

                                reList.Add(cellFunc);
                            }
                        }
                    }
                }
            }
              }
              catch (Exception)
              { 
              
              }
            if (reList.Count > 0)
            {
                tmpDict = new Dictionary<string, string>();
                // Date calls go to GetDateData, GetReportData calls to GetKeyWordsData (keyword
                // functions such as querycom()), and AssistFormula calls to GetAssistData.
                if (typeFlag == FormulaTypeFlag.Date)
                {
                    tmpDict = GetDateData(reList);
                }
                else if (typeFlag == FormulaTypeFlag.GetReportData)
                {

                    tmpDict = GetKeyWordsData(reList, dto.TemplateID, keywordsList);

                }
                else if (typeFlag == FormulaTypeFlag.AssistFormula)
                {

                    tmpDict = GetAssistData(reList, dto.TemplateID, keywordsList); 

                }
                // Only the first map per sheet is kept.
                if (!reDict.ContainsKey(dto.Sheet))
                {
                    reDict.Add(dto.Sheet, tmpDict);
                }

            }
        }
        return reDict;

    }
    /// <summary>
    /// 过滤格式
    /// </summary>
    /// <param name="formula"></param>
    /// <param name="flag"></param>
    /// <returns></returns>
    private string FilterFormula(string formula, FormulaTypeFlag flag)
    {
        // Strips double quotes for four types; every other type, AssistFormula among them, keeps
        // its text unchanged.
        string str = formula;
        switch (flag)
        {
            case FormulaTypeFlag.Keyword:
                str = formula.Replace("\"", "");
                break;
            case FormulaTypeFlag.ReportData:
                str = formula.Replace("\"", "");
                break;
            case FormulaTypeFlag.Date:
                str = formula.Replace("\"", "");
                break;
            case FormulaTypeFlag.GetReportData:
                str = formula.Replace("\"", "");
                break;
        }
        return str;
    }
    /// <summary>
    /// Returns a fixed map of keyword functions to values, whatever the list holds: company name,
    /// account code, period year and month, login day and posting text. A keyword found by
    /// GetKeyFormulaValue overrides the default.
    /// </summary>
    private Dictionary<string, string> GetKeyWordsData(List<string> list, string pageId, List<ReportKeyWordsDataDTO> keywordsList)
    {
        Dictionary<string, string> dict = new Dictionary<string, string>();

        string comName = "";

        //公司名称
        UFTable account = _IAccount.GetModifyAccount();
        // The company name comes from the first account row and stays empty when there is none.
        if (account.DataTable != null && account.DataTable.Rows.Count > 0)
        {
            comName = account.DataTable.Rows[0]["CompanyName"].ToString();
            account.Clear();
        }
        dict.Add("querycom()", comName);

        dict.Add("querycomcode()", CurrentUser.Account);
        PeriodDTO period = periodService.GetPeriodInfo(CurrentUser.LoginDate);
        dict.Add("queryayear()", period.CurrentYear.ToString());
        dict.Add("queryamonth()", period.CurrentPeriod.ToString());

        dict.Add("getcurday()", CurrentUser.LoginDate.Day.ToString());

        dict.Add("queryposting()", GetResourceName("FP0024"));
        string keyFormulaValue = "";

        Dictionary<string, string> result = new Dictionary<string, string>();

        foreach (KeyValuePair<string, string> pair in dict)        
        {
            keyFormulaValue = GetKeyFormulaValue(pair.Key,keywordsList);
            if (!result.ContainsKey(pair.Key))
            {
                result.Add(pair.Key, pair.Value);
            }
            if (keyFormulaValue.Length > 0)
            {
                result[pair.Key] = keyFormulaValue;
            }
        }

        //获取期间最大值
        int re= periodService.GetPeriodInfo(int.Parse(result["queryayear()"]), int.Parse(result["queryamonth()"]), ref period);
        if (re == 0)
        {
            result["queryaday()"] = period.EndDate.Day.ToString();
        }
        return result;
    }
    /// <summary>
    /// 获取界面关键字的值！与服务器Session仓关键字的匹配！
    /// </summary>
    /// <param name="formula"></param>
    /// <returns></returns>
    private string GetKeyFormulaValue(string formula, List<ReportKeyWordsDataDTO> keywordsList)
    {
        // Maps a function to the keyword that overrides it: querycom to KeyDeptName, queryamonth
        // to KeyMonth, queryayear to KeyYear, and queryposting to KeyProof, with n and y turned
        // into the resource texts FP0024 and FP0023. Other functions return "", keeping the
        // default; the formula must contain "(".
        string str = "";
        int pos = 0;
        pos = formula.IndexOf("(");
        formula = formula.Substring(0, pos);
        if (formula == "querycom")
        {
            foreach (ReportKeyWordsDataDTO dto in keywordsList)
            {
                if (dto.KeyName.ToLower() == "keydeptname")
                {
                    str = dto.KeyValue;
                    break;
                }
            }


        }
        if (formula == "queryamonth")
        {
            foreach (ReportKeyWordsDataDTO dto in keywordsList)
            {
                if (dto.KeyName.ToLower() == "keymonth")
                {
                    str = dto.KeyValue;
                    break;
                }
            }


        }
        if (formula == "queryposting")
        {
            foreach (ReportKeyWordsDataDTO dto in keywordsList)
            {
                if (dto.KeyName.ToLower() == "keyproof")
                {
                    if (dto.KeyValue.ToLower() == ("n"))
                    {
                        str = GetResourceName("FP0024");
                    }
                    else if (dto.KeyValue.ToLower() == ("y"))
                    {
                        str = GetResourceName("FP0023");
                    }
                    else
                    {
                        str = dto.KeyValue;
                    }

                    break;
                }
            }


        }
        if (formula == "queryayear")
        {
            foreach (ReportKeyWordsDataDTO dto in keywordsList)
            {
                if (dto.KeyName.ToLower() == "keyyear")
                {
                    str = dto.KeyValue;
                    break;
                }
            }


        }
        return str;
    }
    // 检查公式JS创建
    private void CreateCheckFormulaJs()
    {
        StringBuilder sbScript = new StringBuilder();
        sbScript.Append("function CheckFormulas(){").Append("\r\n");
        if (this.CurrentOperatorType == OperatorType.ReportData && PageId.Length > 0)
        {
            ReportBasicDTO dto= _IReportInterface.GetReportBasicByID(new Guid(PageId));
            List<ReportFormulaCheckDTO> list = new List<ReportFormulaCheckDTO>();
            if (action.ToLower() == "querycreate")
            {
                list = templateService.GetReportCheckFormula(new Guid(PageId));
            }
            else
            {
                list = templateService.GetReportCheckFormula(new Guid(dto.TemplateId));
            }

            sbScript.Append("var Rows=objCell.GetRows(0);").Append("\r\n");
            sbScript.Append("var Cols=objCell.GetCols(0);").Append("\r\n");
            sbScript.Append("var sheet=objCell.GetCurSheet();").Append("\r\n");

            sbScript.Append("var row = 0, col = 0;").Append("\r\n");
            sbScript.Append("with(objCell)\r\n{\r\n").Append("\r\n");

            //获取新的表格行列！

            sbScript.Append("for(var c=0;c<Cols;c++)").Append("\r\n");
            sbScript.Append("for (var r = 0; r < Rows; r++)").Append("\r\n");
            sbScript.Append("{").Append("\r\n");

            sbScript.Append("if (objCell.IsFormulaCell(c, r, sheet) < 1 " +"&& objCell.GetCellString(c, r, sheet).length < 1)").Append("\r\n");
            sbScript.Append("{").Append("\r\n");

            sbScript.Append("row = r; col = c;break;").Append("\r\n");

            sbScript.Append("}").Append("\r\n");

            sbScript.Append("}").Append("\r\n");

            sbScript.Append("var k=0;");
            foreach (ReportFormulaCheckDTO _Formula in list)
            {
                if (_Formula.Formulas.Length > 0 && _Formula.ErrDescript.Length > 0)
                {
                    sbScript.Append("var formula=\"Check(\\\"" + _Formula.Formulas + "\\\",\\\"" + _Formula.ErrDescript + "\\\")\";alert(k);").Append("\r\n");   //注意加上单引号，防止自动计算
                    sbScript.Append("SetFormula(col,row,sheet,formula);").Append("\r\n");

                    sbScript.Append("CalculateAll();").Append("\r\n");
                    sbScript.Append("var x= GetCellString(col,row,sheet);").Append("\r\n");
                }

            }

            sbScript.Append("}\r\n");
        }
        sbScript.Append("}");
        checkFormulaJs = sbScript.ToString();
    }
    /// <summary>
    /// 根据函数名验证公式是否正确
    /// </summary>
    /// <param name="formulaText">公式</param>
    /// <returns></returns>
    [AjaxPro.AjaxMethod]
    public string VerifyFormula(string formulaText)
    {
        // Passes the text to the base check VeryFormula.
        return VeryFormula(formulaText);
    }
    /// <summary>
    /// rgb
    /// </summary>
    /// <param name="red"></param>
    /// <param name="green"></param>
    /// <param name="blue"></param>
    /// <returns></returns>
    [AjaxPro.AjaxMethod]
    public double RGB(string red, string green, string blue)
    {
        string color = PageCommon.GetRgb(red, green, blue);

        return Convert.ToDouble(color);

    }

    /// <summary>
    /// 是否有编辑权限
    /// </summary>
    /// <returns></returns>
    public bool CheckHasEditRight()
    {
        // The edit right means the toolbar list holds a button named edit, compared without case.
        List<ToolButtonInfo> _ToolButtonList = GetListToolBar();
        foreach (ToolButtonInfo info in _ToolButtonList)
        {
            if (string.Compare(info.Name, "edit",StringComparison.OrdinalIgnoreCase) == 0)
            {
                return true;
            }
        }
        return false;
    }
    /// <summary>
    /// 是否有上下访权限
    /// </summary>
    /// <returns></returns>
    [AjaxPro.AjaxMethod]
    public bool HasExitRight(string templateId, string reportId, string operateType)
    {
        // Finds a menu code and returns true when its toolbar holds an edit button. For report
        // data the code comes from templateId when given, else from the report's template with the
        // templateId field as fallback; no id or any exception gives false.
        string menuCode = "";
        //不能根据templateId判断原因在于 报表导出的时候，不知道“报表ID”
        if (string.Compare(operateType, (OperatorType.ReportData).ToString(), StringComparison.OrdinalIgnoreCase) == 0)
        {                
            GetAccountState();
            try
            {
                if (templateId.Length > 0)
                {
                    // A templateId that is not a Guid leaves the menu code empty.
                    if (PageCommon.IsGuidValidate(templateId))
                    {
                ReportTemplateBasicDTO _ReportTemplateBasicDTO = new ReportTemplateBasicDTO();
                _ReportTemplateBasicDTO = templateService.GetTemplateBasicByID(new Guid(templateId));

                       menuCode  = _ReportTemplateBasicDTO.MenuCode;       
                    }   
                }
                else if (reportId.Length > 0)
                {
                    ReportBasicDTO _ReportBasicDTO = _IReportInterface.GetReportBasicByID(new Guid(reportId));
                    ReportTemplateBasicDTO _ReportTemplateBasicDTO = new ReportTemplateBasicDTO();
                    //可以访问到
                    if (PageCommon.IsGuidValidate(_ReportBasicDTO.TemplateId))
                    {
                        _ReportTemplateBasicDTO = templateService.GetTemplateBasicByID(new Guid(_ReportBasicDTO.TemplateId));
                    }
                    else if (PageCommon.IsGuidValidate(this.templateId))
                    {
                        _ReportTemplateBasicDTO = templateService.GetTemplateBasicByID(new Guid(this.templateId));
                    }
                menuCode = _ReportTemplateBasicDTO.MenuCode;
                }
                else
                {
                    return false;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
        if (string.Compare(operateType, (OperatorType.Template).ToString(), StringComparison.OrdinalIgnoreCase) == 0 && PageCommon.IsGuidValidate(templateId))
        {

            ReportTemplateBasicDTO _ReportTemplateBasicDTO = new ReportTemplateBasicDTO();
            _ReportTemplateBasicDTO = templateService.GetTemplateBasicByID(new Guid(templateId));
            // Template mode sets the subsystem and operator type on this instance before it builds
            // the FIR01 code.
            SetSubSys(_ReportTemplateBasicDTO.SubSysId);
            this.CurrentOperatorType = OperatorType.Template;
            if (CurrentSubSys == ReportSubSysDTO.SYSTEM)
            {
                menuCode = "FIR01";
            }
            else
            {
                menuCode = CurrentSubSys.ToString() + "FIR01";
            }
        }
        // Any other operateType reaches this point with an empty menu code.
        List<ToolButtonInfo> _ToolButtonList = _IOperationService.GetButtons(menuCode, MenuPosition.Toolbar) as List<ToolButtonInfo>;
        //修改权限：默认先把上下访权限关掉，如果“进入”权限开放，可以“编辑”！
        foreach (ToolButtonInfo info in _ToolButtonList)
        {
            if (string.Compare(info.Name, "edit",StringComparison.OrdinalIgnoreCase) == 0)
            {
                return true;
            }

        }
        return false;
    }
    /// <summary>
    /// 是否存在相关联报表
    /// </summary>
    /// <param name="templateId"></param>
    /// <param name="sessionId"></param>
    /// <returns></returns>
    [AjaxPro.AjaxMethod]
    public string HasSameReport(string templateId, string sessionId)
    {
        // Reads the keyword list from Session[sessionId]; a string stored there by SetSession
        // would make this cast throw.
        string result = "false";
        List<ReportKeyWordsDataDTO> keywordsList = new List<ReportKeyWordsDataDTO>();
        if (Session[sessionId] != null)
        {
            keywordsList = (List<ReportKeyWordsDataDTO>)(Session[sessionId]);
        }
        SetKeyList(keywordsList, templateId);

        //避免报表归档的时候产生乱的问题！
        List<ReportKeyWordsDataDTO> tmpList = new List<ReportKeyWordsDataDTO>();
        foreach (ReportKeyWordsDataDTO item in keywordsList)
        {
            // KeyProof is left out of the comparison.
            if (string.Compare(item.KeyName, "KeyProof",StringComparison.OrdinalIgnoreCase) != 0)
            {
                tmpList.Add(item);
            }
        }

        // A match returns a display name built from the keywords; otherwise the string "false" is
        // returned.
        if (_IReportInterface.HasSameReport(templateId,tmpList))
        {
            result = FormReportCommon.CreateKeyReportName(tmpList);
        }
        return result;
    }

    [AjaxPro.AjaxMethod]
    public string HasAnotherSameReport(string templateId, string sessionId, string reportId)
    {

        // Same test as HasSameReport, but excludes the report being edited: when exactly one
        // report matches and it is reportId, "false" is returned.
        string result = "false";
        List<ReportKeyWordsDataDTO> keywordsList = new List<ReportKeyWordsDataDTO>();
        if (Session[sessionId] != null)
        {
            keywordsList = (List<ReportKeyWordsDataDTO>)(Session[sessionId]);
        }
        SetKeyList(keywordsList, templateId);
        //避免报表归档的时候产生乱的问题！
        List<ReportKeyWordsDataDTO> tmpList = new List<ReportKeyWordsDataDTO>();
        foreach (ReportKeyWordsDataDTO item in keywordsList)
        {
            if (string.Compare(item.KeyName, "KeyProof",StringComparison.OrdinalIgnoreCase) != 0)
            {
                tmpList.Add(item);
            }
        }

        if (_IReportInterface.HasSameReport(templateId,tmpList))
        {
            //取得本来报表的子系统， 设置之！
            ReportTemplateBasicDTO reportTemplateDTO = templateService.GetTemplateBasicByID(new Guid(templateId));
            SetSubSys(reportTemplateDTO.SubSysId);

            Dictionary<string, ReportKeyWordsDataDTO> keyValue = new Dictionary<string, ReportKeyWordsDataDTO>();
            foreach (ReportKeyWordsDataDTO item in tmpList)
            {
                // Keyword names must be unique, or Add throws.
                keyValue.Add(item.KeyName, item);
            }

            // Reports are filtered by template id and by a key query built by the service, within
            // the template's subsystem.
            string where = "TemplateId='" + templateId + "'";
            string query = _IReportInterface.CreateKeyQuery(keyValue);

            List<ReportBasicDTO> list = _IReportInterface.GetReportBasicByWhere(where, query, CurrentSubSys);

            if (list == null || (list.Count == 1 && string.Compare(list[0].ReportID,reportId,StringComparison.OrdinalIgnoreCase)==0))
            {
                return result;
            }
            
            result = FormReportCommon.CreateKeyReportName(tmpList);

        }
        return result;
    }












    /// <summary>
    /// 取得相关联报表
    /// </summary>
    /// <param name="templateId"></param>
    /// <param name="sessionId"></param>
    /// <returns></returns>
    [AjaxPro.AjaxMethod]
    public string GetSameReportId(string templateId, string sessionId)
    {
        // Returns the id of the first report of the template whose keywords, KeyProof left out,
        // match the Session list, or "".
        List<ReportKeyWordsDataDTO> keywordsList = new List<ReportKeyWordsDataDTO>();
        if (Session[sessionId] != null)
        {
            keywordsList = (List<ReportKeyWordsDataDTO>)(Session[sessionId]);
        }
        SetKeyList(keywordsList, templateId);

        //避免报表归档的时候产生乱的问题！
        List<ReportKeyWordsDataDTO> tmpList = new List<ReportKeyWordsDataDTO>();
        foreach (ReportKeyWordsDataDTO item in keywordsList)
        {
            if (string.Compare(item.KeyName, "KeyProof",StringComparison.OrdinalIgnoreCase) != 0)
            {
                tmpList.Add(item);
            }
        }
        string reportId = "";

        Dictionary<string, ReportKeyWordsDataDTO> keyValue = new Dictionary<string, ReportKeyWordsDataDTO>();
        foreach (ReportKeyWordsDataDTO item in tmpList)
        {
            keyValue.Add(item.KeyName, item);
        }

        //设置新的报表子系统
        ReportTemplateBasicDTO reportTemplateDTO = templateService.GetTemplateBasicByID(new Guid(templateId));
        SetSubSys(reportTemplateDTO.SubSysId);

        string where = "TemplateId='" + templateId + "'";
        string query = _IReportInterface.CreateKeyQuery(keyValue);

        List<ReportBasicDTO> list = _IReportInterface.GetReportBasicByWhere(where, query, CurrentSubSys);
        if (list.Count > 0)
        {
            reportId = list[0].ReportID;
        }
        return reportId;
    }




    /// <summary>
    /// 获取报表对应的模板ID
    /// </summary>
    /// <param name="reportId"></param>
    /// <returns></returns>
    [AjaxPro.AjaxMethod]
    public string GetTemplateIdByReportId(string reportId)
    {
        // A null DTO gives an empty string.
        ReportBasicDTO dto = _IReportInterface.GetReportBasicByID(new Guid(reportId));
        if (dto != null)
            return dto.TemplateId;
        return "";
    }

    /// <summary>
    /// 更新模板公式
    /// </summary>
    /// <param name="templateId">模板ID</param>
    /// <param name="formulas">公式xml</param>
    /// <param name="cols">列数</param>
    /// <param name="rows">行数</param>
    /// <param name="curSheet">当前sheet</param>
    /// <param name="updateId">原来的id, 用于判断是不是最终版本</param>
    /// <returns>如果成功则返回相应的值</returns>
    [AjaxPro.AjaxMethod]
    public bool UpdateTemplateFormula(string templateId, string formulas, int cols, int rows, int curSheet, string updateId)
    {
        // Passes the work to a new FormReportCommon; updateId lets it decide whether the saved
        // version is the latest.
        return new FormReportCommon().UpdateTemplateFormula(templateId, formulas, cols, rows, curSheet, updateId);

    }
    /// <summary>
    /// 更新模板MODEL
    /// </summary>
    /// <param name="templateId">模板ID</param>
    /// <param name="models">模型xml</param>
    /// <param name="cols">列数</param>
    /// <param name="rows">行数</param>
    /// <param name="curSheet">当前sheet</param>
    /// <param name="updateId">原来的id, 用于判断是不是最终版本</param>
    /// <returns>如果成功则返回相应的值</returns>
    [AjaxPro.AjaxMethod]
    public bool UpdateTemplateModel(string templateId, string models, int cols, int rows, int curSheet, string updateId)
    {
        // Passes the work to a new FormReportCommon with the same update-id rule as
        // UpdateTemplateFormula.
        return new FormReportCommon().UpdateTemplateModel(templateId, models, cols, rows, curSheet, updateId);
    }
    /// <summary>
    /// 更新关键字，schema数据，表属性数据，过程中有关数据
    /// </summary>
    /// <param name="reportId"></param>
    /// <param name="dataSource">数据框架</param>
    /// <param name="cols"></param>
    /// <param name="rows"></param>
    /// <param name="curSheet"></param>
    /// <param name="sheetName"></param>
    /// <param name="updateId"></param>
    /// <returns></returns>
    [AjaxPro.AjaxMethod]
    public bool UpdateReportData(string reportId, object dataSource, int cols, int rows, int curSheet, string sheetName, string updateId)
    {

        // Saves a report from DTOs staged in Session under the _saveTUFOData_d_ keys, then writes
        // its cell data and formula values. If any DTO is missing, false is returned and Session
        // is left as it is.
        ReportBasicDTO reportBasicDTO = Session["_saveTUFOData_d_ReportBasicDTO"] as ReportBasicDTO;
        ReportFormatDTO reportFormatDTO = Session["_saveTUFOData_d_ReportFormatDTO"] as ReportFormatDTO;
        List<ReportDataDTO> dataDTOList = Session["_saveTUFOData_d_dataList"] as List<ReportDataDTO>;
        List<ReportKeyWordsDataDTO> keyWordsDataList = Session["_saveTUFOData_d_keyWordsDataList"] as List<ReportKeyWordsDataDTO>;
        object reportFlag = Session["_saveTUFOData_d_ReportFlag"];
        if (reportBasicDTO == null || reportFormatDTO == null || dataDTOList == null || keyWordsDataList == null)
        {
            return false;
        }
        IReportInterface _IReportInterface = ServiceFactory.getService(typeof(IReportInterface)) as IReportInterface;
        bool result = false;

        ReportBasicDTO reportOldBasicDTO = null;
        // The report is created when no stored report has its id, and updated otherwise.
        if (reportBasicDTO != null && !string.IsNullOrEmpty(reportBasicDTO.ReportID))
        {
            reportOldBasicDTO = _IReportInterface.GetReportBasicByID(Guid.Parse(reportBasicDTO.ReportID));
        }
        if (reportOldBasicDTO == null || string.IsNullOrEmpty(reportOldBasicDTO.ReportID))
        {
            result = _IReportInterface.CreateReport(reportBasicDTO, reportFormatDTO, dataDTOList, keyWordsDataList, reportBasicDTO.ReportFlag);
        }
        else
        {
            result = _IReportInterface.UpdateReport(reportBasicDTO, reportFormatDTO, dataDTOList, keyWordsDataList);
        }

        // The cell data is written only after the database save has succeeded.
        if (result)
        {
            result = new FormReportCommon().UpdateReportData(reportId, dataSource, cols, rows, curSheet, sheetName, updateId); //有主JSONSTORE
        }
        //取得模版id
        string templateId = GetTemplateIdByReportId(reportId);
        //获取序列值对应的值
        Dictionary<string, string> dict = new Dictionary<string, string>();
        Dictionary<string, string> dictGetData_Get = new Dictionary<string, string>();
        // Formula values are written only when CalcReport or GetAssistData left a map for this
        // template.
        if (Session[templateId + "_DetailFormulaValueList"] != null || Session[templateId + "_DetailGetdata_Get_FormulaValueList"] != null)
        {

            if (Session[templateId + "_DetailFormulaValueList"] != null)
            {
                dict = (Dictionary<string, string>)Session[templateId + "_DetailFormulaValueList"];
            }

            if (Session[templateId + "_DetailGetdata_Get_FormulaValueList"] != null)
            {
                dictGetData_Get = (Dictionary<string, string>)Session[templateId + "_DetailGetdata_Get_FormulaValueList"];
            }
            StringBuilder sb = new StringBuilder();
            // XML shape: ReportModel, then a Sheet with Index, then one FormulaValue element per
            // formula with the HTML-encoded formula as its attribute.
            sb.Append("<ReportModel>").Append("\r\n");
            sb.Append("<Sheet Index=\"" + curSheet + "\" >" + "\r\n");
            double temp = 0.00;

            foreach (KeyValuePair<string, string> item in dict)
            {
                temp = 0.00;
                sb.Append("<FormulaValue Formula=\"" + HttpUtility.HtmlEncode(item.Key) + "\" >");
                if (item.Value != "" && item.Value != string.Empty)
                {
                    // Values are rounded to two places and written with "0.00", and empty values
                    // write 0.00. Example: 3.14159 gives 3.14; a non-numeric value makes
                    // double.Parse throw.
                    temp = Math.Round(double.Parse(item.Value), 2);
                }
                sb.Append(temp.ToString("0.00"));
                sb.Append("</FormulaValue>").Append("\r\n");
            }
            foreach (KeyValuePair<string, string> item in dictGetData_Get)
            {
                temp = 0.00;
                sb.Append("<FormulaValue Formula=\"" + HttpUtility.HtmlEncode(item.Key) + "\" >");
                if (item.Value != "" && item.Value != string.Empty)
                {
                    temp = Math.Round(double.Parse(item.Value), 2);
                }
                sb.Append(temp.ToString("0.00"));
                sb.Append("</FormulaValue>").Append("\r\n");
            }
            sb.Append("</Sheet>");
            sb.Append("</ReportModel>");
            string updateFormulaValue = sb.ToString();



            IReportFormulaValue _IReportFormulaValue = ServiceFactory.getService(typeof(IReportFormulaValue)) as IReportFormulaValue;
            // When formula values are written, their result replaces the earlier one as the return
            // value.
            result = _IReportFormulaValue.UpdateReportFormulaValue(reportId, templateId, updateFormulaValue, curSheet);


        }
        // The staging keys are removed on every path that got past the check above.
        Session.Remove("_saveTUFOData_d_ReportBasicDTO");
        Session.Remove("_saveTUFOData_d_ReportFormatDTO");
        Session.Remove("_saveTUFOData_d_dataList");
        Session.Remove("_saveTUFOData_d_keyWordsDataList");
        Session.Remove("_saveTUFOData_d_ReportFlag");
        return result;
    }

    [AjaxPro.AjaxMethod]
    public bool UpdateAll(string templateId, Object[] result, int Cols, int Rows, int CurSheet, string theUpdateId)
    {

        // Template counterpart of UpdateReportData: reads the staged template DTOs, updates the
        // template, then the cell data. Removing the staging keys afterwards makes HasUpdated
        // report false for templates.
        ReportTemplateBasicDTO reportBasicDTO = Session["_saveTUFOData_basicDTO"] as ReportTemplateBasicDTO;
        ReportTemplateFormatDTO reportFormatDTO = Session["_saveTUFOData_ReportTemplateFormatDTO"] as ReportTemplateFormatDTO;
        List<ReportTemplateFormulasDTO> formulasDTOList = Session["_saveTUFOData_formulaList"] as List<ReportTemplateFormulasDTO>;
        List<ReportTemplateModelDTO> modelDTOList = Session["_saveTUFOData_modelList"] as List<ReportTemplateModelDTO>;
        if (reportBasicDTO == null || reportFormatDTO == null || formulasDTOList == null || modelDTOList == null)
        {
            return false;
        }
        ITemplateInterface _ITemplateInterface = ServiceFactory.getService(typeof(ITemplateInterface)) as ITemplateInterface;
        bool res = _ITemplateInterface.UpdateTemplate(reportBasicDTO, reportFormatDTO, formulasDTOList, modelDTOList);
        if (res)
        {
            res = new FormReportCommon().UpdateAll(templateId, result, Cols, Rows, CurSheet, theUpdateId); //有主JSONSTORE
        }
        Session.Remove("_saveTUFOData_basicDTO");
        Session.Remove("_saveTUFOData_ReportTemplateFormatDTO");
        Session.Remove("_saveTUFOData_formulaList");
        Session.Remove("_saveTUFOData_modelList");
        return res;
    }
    #endregion


    void GetAccountState()
    {
        accountType = PageCommon.GetAccountType();
    }
    /// <summary>
    /// 向appTask中添加报表的计算任务
    /// </summary>
    protected void RegTask()
    {



        // The URL is lowercased and cut at "/formreport/", so the page must be served under that
        // path, or Substring receives -1 and throws. Example:
        // ".../app/FormReport/ReportPage.aspx?x=1" gives "/formreport/reportpage.aspx?x=1".
        string url = HttpContext.Current.Request.Url.ToString().ToLower();
        int pos = url.IndexOf("/formreport/");
        url = url.Substring(pos);
        IMutex mutexService = ServiceFactory.getService(typeof(IMutex)) as IMutex;
        string code = GetMutxFunctionCode();
        // Registers the path and the menu code under taskId; UnRegTask clears the same id.
        mutexService.RegisterFunctionByTask(url, code, taskId);
    }
    /// <summary>
    /// 取消任务
    /// </summary>
    /// <param name="taskId">任务Id</param>
    /// <returns></returns>
    [AjaxPro.AjaxMethod]
    public bool UnRegTask(string taskId)
    {
        try
        {
            string url = HttpContext.Current.Request.Url.ToString();
            IMutex mutexService = ServiceFactory.getService(typeof(IMutex)) as IMutex;
            // Clears the mutex entry for the task id; any exception returns false.
            mutexService.ClearMutex(taskId);
            return true;
        }
        catch (Exception)
        {
            return false;
        }
    }
    /// <summary>
    /// 获取菜单编码，用于记录日志
    /// </summary>
    /// <returns></returns>
    public string GetMutxFunctionCode()
    {
        // Menu code logged with the task. Report-data mode uses the template's MenuCode, found
        // through the report when templateId is empty, or "FIR20" if that lookup throws; other
        // modes use "FIR01". No subsystem prefix is added here.
        string code = "";
        if (this.CurrentOperatorType == OperatorType.ReportData)
        {
            if (templateId.Length > 0)
            {
                ReportTemplateBasicDTO t = templateService.GetTemplateBasicByID(new Guid(templateId));
                code = t.MenuCode;
            }
            else
            {
                try
                {
                    ReportBasicDTO _r = _IReportInterface.GetReportBasicByID(new Guid(PageId));
                    ReportTemplateBasicDTO t = templateService.GetTemplateBasicByID(new Guid(_r.TemplateId));
                    code = t.MenuCode;


                }
                catch (Exception)
                {


                    code = "FIR20";

                }


            }

        }
        else
        {
            code = "FIR01";
        }

        return code;
    }
    //界面编辑公式之前先处理公式，生成JSON格式的以array返回给ajax

    [AjaxPro.AjaxMethod]
    public string[] GetReportTemplateFormulas(string infoId)
    {
        //解析Xml的公式模型
        List<ReportTemplateFormulasDTO> dto = templateService.GetTemplateFormulasByID(new Guid(infoId));

        string formulaString = "";
        // The array length equals the number of records and is indexed by Sheet, so sheet numbers
        // must run from 0 to count-1. Only records marked Calc are filled, and the other slots
        // stay null.
        string[] formulaList = new string[dto.Count];
        foreach (ReportTemplateFormulasDTO item in dto)
        {
            {
                if (item.UpdateFlag == ReportTemplateFormulasDTO.FormulaState.Calc)
                {
                    formulaString = item.FormulaText;
                    formulaList[item.Sheet] = CreateDataItem(formulaString);
                }
            }
            //转化到字符串数组中去，通过ajax返回给js脚本！！！

        }

        return formulaList;
    }

    private string CreateDataItem(string formulaString)
    {
        List<FormReportCommon.DataItem> itemList = new List<FormReportCommon.DataItem>();

        //移除立即计算的内容
        try
        {
            XmlDocument xmlDoc = new XmlDocument();

            // Lowercases the formula XML and takes the inner XML of the first formula element of
            // type report in the first sheet. Wrapped in Root and read by CreateItemNonCalc, it is
            // returned as serialized DataItems; malformed XML returns an empty string.
            xmlDoc.LoadXml(formulaString.ToLower());
            //找到cell节点！

            XmlElement xmlRoot = xmlDoc.DocumentElement;
            string tmpFormula = "";



            foreach (XmlNode item in xmlRoot.ChildNodes[0].ChildNodes)
            {
                if (item.Name.ToLower() == "formula")
                {

                    if (item.Attributes["type"].Value.ToLower() == "report")
                    {
                        tmpFormula = item.InnerXml;
                        break;
                    }
                }
            }

            // No report formula gives an empty Root, and so an empty item list.
            tmpFormula = "<Root>" + tmpFormula + "</Root>";


            itemList = CreateItemNonCalc(tmpFormula);
            return JavaScriptSerializer.Serialize(itemList);
        }
        catch (XmlException)
        {
        }

        return string.Empty;
         

    }

    #region 常用工具帮助
    [AjaxPro.AjaxMethod]
    public string GetLinkUrl(string formulaText, string queryString, string templateId)
    {
        // Builds a link URL for a formula's function. It finds a registered formula with a LinkUrl
        // whose name matches the function name, then appends the keywords as KeyItem XML. No
        // match, or any failure during the lookup, returns an empty string.
        string url = "";

        IReportFormulaEngine _ReportFormulaEngine = ServiceFactory.getService(typeof(IReportFormulaEngine)) as IReportFormulaEngine;
        IReportFormula service = ServiceFactory.getService(typeof(IReportFormula)) as IReportFormula;
        List<ReportFormulaDTO> result = service.GetAllFormula();
        try
        {

            List<Dictionary<string, string[]>> list = _ReportFormulaEngine.AnalyseFormula(formulaText);
            if (list.Count > 0)
            {
                // The first analysed dictionary must hold at most two calls, or CopyTo throws and
                // the lookup is abandoned.
                string[][] strArray = new string[2][];
                Dictionary<string, string[]> formulaDict = list[0];
                formulaDict.Values.CopyTo(strArray, 0);
                for (int i = 0; i < strArray.Length; i++)
                {

                    foreach (ReportFormulaDTO _ReportFormulaDTO in result)
                    {

                        // The function name is the element second from the end of the parameter
                        // array.
                        if (string.Compare(_ReportFormulaDTO.FormulaName, strArray[i][strArray[0].Length - 2], StringComparison.OrdinalIgnoreCase) == 0 && _ReportFormulaDTO.LinkUrl.Length > 0)
                        {
                            url = _ReportFormulaDTO.LinkUrl;

                            break;

                        }
                    }
                    if (url.Length > 0)
                    {
                        break;

                    }
                }
            }
        }
        catch { }
        if (url.Length < 1)
        {
            return string.Empty;
        }
        List<ReportKeyWordsDataDTO> keyWordsList = GetReportKeyWordsDataForAjax(templateId, queryString);

        string para = StructPara(keyWordsList);

        // A first dot five characters from the end, as in "Page.aspx", means the URL has no query
        // yet, so "?" is used; otherwise "&". Example: "a/Page.aspx?x=1" gets "&KeyItem=".
        if (url.IndexOf(".") == url.Length - 5)
        {
            url = url + "?KeyItem=" + para;
        }
        else
        {
            url = url + "&KeyItem=" + para;
        }

        return url;
    }
    /// <summary>
    /// 明细查询
    /// </summary>
    /// <param name="formulaText"></param>
    /// <param name="templateId"></param>
    /// <returns></returns>
    [AjaxPro.AjaxMethod]
    public bool GetLinkDetail(string formulaText, string templateId)
    {
        // Stores the analysed calls under templateId + "_DetailFormulaList" and returns true only
        // when the formula holds more than one call; parse failures return false.
        IReportFormulaEngine _ReportFormulaEngine = ServiceFactory.getService(typeof(IReportFormulaEngine)) as IReportFormulaEngine;
        List<Dictionary<string, string[]>> dictList = null;
        try
        {
            dictList = _ReportFormulaEngine.AnalyseFormula(formulaText);
            if (dictList != null && dictList.Count > 1)
            {
                Session[templateId + "_DetailFormulaList"] = dictList;
                return true;
            }
            return false;
        }
        catch
        {
            return false;
        }
    }

    private static string StructPara(List<ReportKeyWordsDataDTO> keyList)
    {
        // Example: KeyMonth = 3 gives <KeyItem name="KeyMonth" value="3" />; values are inserted
        // as given.
        string value = "";
        string tmp = "<KeyItem name=\"$name$\" value=\"$value$\" />";
        foreach (ReportKeyWordsDataDTO _ReportKeyWordsDataDTO in keyList)
        {
            value += tmp.Replace("$name$", _ReportKeyWordsDataDTO.KeyName).Replace("$value$", _ReportKeyWordsDataDTO.KeyValue);
        }
        return value;
    }
    #endregion
    /// <summary>
    /// 创建新的报表的时候，把关键字对应列先设置
    /// </summary>
    /// <param name="sessionId"></param>
    /// <param name="value"></param>
    /// <returns></returns>
    [AjaxPro.AjaxMethod]
    public bool SetSession(string sessionId, string value)
    {
        // Stores a string value. HasSameReport and the methods like it cast Session[sessionId] to
        // a keyword list, so the two must use different keys.
        Session[sessionId] = value;
        return true;
    }

    [AjaxPro.AjaxMethod]
    public bool SetSessionFormulaGuide(string formulaText)
    {
        // Keeps the formula text under "FormReportFormulaGuide" for this session.
        Session["FormReportFormulaGuide"] = formulaText;
        return true;

    }

}
