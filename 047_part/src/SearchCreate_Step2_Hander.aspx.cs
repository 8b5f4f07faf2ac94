/*
 * Renders a report from a template for the "queryCreate" action and serves the Ajax calls that
 * save and check it. On the first load it emits client script that lays out the template's sheets.
 * It reads keyword values from the query string and runs the formula engine once per sheet. It
 * then substitutes login-date values, keyword values, fetched report data and cell
 * cross-references into the engine's output, and emits script that shows each sheet's data.
 * Several comma-separated ids in infoId are handled one per request: `urlquery` is rebuilt for the
 * next round, and `btnExecute_Click` moves the id lists into Session before it redirects.
 * `dicFormulaValue`, `assistFormulaString` and Session entries keyed by `updateId`, by
 * "Assist"+`updateId` and by template id carry results from calculation through to the later Ajax
 * save.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Text;
using System.Web;
using Ufida.T.EAP.UFWeb.UI;
using Ufida.T.EAP.FormReport.UI;
using Ufida.T.LANVAVIA.Base.ExceptionHandler;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.FormReport.Interface;
using Ufida.T.EAP.FormReport.DTO;
using Ufida.T.EAP.Mutex.Interface;
using Ufida.T.SM.PeriodSetting.Interface;
using Ufida.T.SM.PeriodSetting.DTO;
using Ufida.T.SM.DTO;
using Ufida.T.EAP.SystemObject;
using System.Security.Principal;
using AjaxPro;
using Ufida.T.EAP.Data;
using System.Web.SessionState;
using Ufida.T.EAP.Account.Interface;
using Ufida.T.EAP.Aop;
using System.Xml;
using Ufida.T.SM.AccountOption.Interface;

/// <summary>
/// The AjaxNamespace attribute puts every [AjaxMethod] member under the client-side "ReportPage"
/// object once InitAjax has registered the type. IRequiresSessionState gives the page read-write
/// Session access, which both the calculation and the Ajax methods rely on to pass keyword lists
/// and formula values between requests.
/// </summary>
[AjaxNamespace("ReportPage")]
public class FormReport_SearchCreate_Step2_Hander : FormReportControlerBase, IRequiresSessionState
{
    #region 变量声明区
    protected System.Web.UI.HtmlControls.HtmlHead Head1;
    protected System.Web.UI.WebControls.Button btnExecute;
    protected System.Web.UI.HtmlControls.HtmlForm form1;
    /// <summary>
    /// Filled by reference by the formula engine's CalculateReport in CalcReport, one sheet at a
    /// time. It stays null until the first calculation. The GetReportData overload reads it as a
    /// cache of term values, and it is stored under templateId + "_DetailFormulaValueList" for
    /// UpdateReportData.
    /// </summary>
    private Dictionary<string, string> dicFormulaValue;
    /// <summary>
    /// Step counter taken from the "succ" query parameter. InitParameter increments it and writes
    /// it back as the last parameter of `urlquery`.
    /// </summary>
    protected int succ;
    /// <summary>
    /// Set by InitParameter when the next round's infoId would be empty, that is when no further
    /// ids remain to process.
    /// </summary>
    protected bool flaglast;
    protected string clientPageId = "";
    protected string cellName = "";
    protected string templateId = "";
    protected string reportName = "";
    protected string clientScript = "";
    protected string action = "";
    /// <summary>
    /// A new id on every request. It keys the keyword list in Session and, through CalcReport's
    /// sessionId argument, the "Assist" entry that CreateJson reads back.
    /// </summary>
    protected string updateId = "";
    /// <summary>
    /// Script block built by the parameterless GetReportData: for each sheet it shows the computed
    /// data, then redraws and recalculates the cell control.
    /// </summary>
    protected string calcReportjs = "";
    protected ReportFlagDTO reportFlag = ReportFlagDTO.FlagFreeReport;
    // 设计工具栏
    protected string designToolBar = "";
    protected string taskId = "";
    /// <summary>
    /// Keyword values as XML, e.g. a keyword keyMonth with ?keyMonth=5 yields
    /// "&lt;k&gt;&lt;keyMonth&gt;5&lt;/keyMonth&gt;&lt;/k&gt;". It is rebuilt by
    /// GetReportKeyWordsData.
    /// </summary>
    protected string keyWordsString = "";
    private string PageId = "";
    private string printIds = "";
    private string operation = "";
    /// <summary>
    /// Inner XML of the sheet's assist formula. DigAssistFormula sets it, then DealPageInfo and
    /// ReplaceFormulaValue substitute values into it, and CalcAssistFormula rebuilds it and stores
    /// it HTML-encoded in Session.
    /// </summary>
    protected string assistFormulaString = "";
    /// <summary>
    /// Lowercased column names A…Z, AA…HZ, IA…IU (255 entries). DealPageInfo maps a 1-based column
    /// number to a name with arr[col - 1], so col 1 gives "a" and col 28 gives "ab".
    /// </summary>
    private static string colsTitle = "A;B;C;D;E;F;G;H;I;J;K;L;M;N;O;P;Q;R;S;T;U;V;W;X;Y;Z;AA;AB;AC;AD;AE;AF;AG;AH;AI;AJ;AK;AL;AM;AN;AO;AP;AQ;AR;AS;AT;AU;AV;AW;AX;AY;AZ;BA;BB;BC;BD;BE;BF;BG;BH;BI;BJ;BK;BL;BM;BN;BO;BP;BQ;BR;BS;BT;BU;BV;BW;BX;BY;BZ;CA;CB;CC;CD;CE;CF;CG;CH;CI;CJ;CK;CL;CM;CN;CO;CP;CQ;CR;CS;CT;CU;CV;CW;CX;CY;CZ;DA;DB;DC;DD;DE;DF;DG;DH;DI;DJ;DK;DL;DM;DN;DO;DP;DQ;DR;DS;DT;DU;DV;DW;DX;DY;DZ;EA;EB;EC;ED;EE;EF;EG;EH;EI;EJ;EK;EL;EM;EN;EO;EP;EQ;ER;ES;ET;EU;EV;EW;EX;EY;EZ;FA;FB;FC;FD;FE;FF;FG;FH;FI;FJ;FK;FL;FM;FN;FO;FP;FQ;FR;FS;FT;FU;FV;FW;FX;FY;FZ;GA;GB;GC;GD;GE;GF;GG;GH;GI;GJ;GK;GL;GM;GN;GO;GP;GQ;GR;GS;GT;GU;GV;GW;GX;GY;GZ;HA;HB;HC;HD;HE;HF;HG;HH;HI;HJ;HK;HL;HM;HN;HO;HP;HQ;HR;HS;HT;HU;HV;HW;HX;HY;HZ;IA;IB;IC;ID;IE;IF;IG;IH;II;IJ;IK;IL;IM;IN;IO;IP;IQ;IR;IS;IT;IU".ToLower();
        /// <summary>
        /// Default value. It is replaced only by GetAccountState, which only HasExitRight calls.
        /// </summary>
        private FormReportControlerBase.AccountType accountType = FormReportControlerBase.AccountType.TUIIAccount;
        /// <summary>
        /// Starts as "?" so that the `Length &gt; 1` test in InitParameter adds "&amp;" only before
        /// the second and later parameters.
        /// </summary>
        protected string urlquery = "?";
        /// <summary>
        /// Service references are resolved when the page object is created. Several methods below
        /// fetch a service again when its field is null.
        /// </summary>
        private IReportInterface _IReportInterface = ServiceFactory.getService(typeof(IReportInterface)) as IReportInterface;
        private IReportFormulaEngine reportFormulaEngine = ServiceFactory.getService(typeof(IReportFormulaEngine)) as IReportFormulaEngine;
        private ITemplateInterface templateService = ServiceFactory.getService(typeof(ITemplateInterface)) as ITemplateInterface;
        private IKeyWords keyWordsService = ServiceFactory.getService(typeof(IKeyWords)) as IKeyWords;
        private IPeriodService periodService = ServiceFactory.getService(typeof(IPeriodService)) as IPeriodService;
        private Ufida.T.SM.AccountOption.Interface.IAccountOptionService accountOptionService = ServiceFactory.getService(typeof(IAccountOptionService)) as IAccountOptionService;
        private Ufida.T.EAP.Privilege.Interface.IOperationService _IOperationService = ServiceFactory.getService(typeof(Ufida.T.EAP.Privilege.Interface.IOperationService)) as Ufida.T.EAP.Privilege.Interface.IOperationService;
        private Ufida.T.EAP.FormReport.Interface.IReportType reportType = ServiceFactory.getService(typeof(Ufida.T.EAP.FormReport.Interface.IReportType)) as Ufida.T.EAP.FormReport.Interface.IReportType;
        private Ufida.T.EAP.CommonInterface.SystemManagement.IAccount _IAccount = ServiceFactory.getService(typeof(Ufida.T.EAP.CommonInterface.SystemManagement.IAccount)) as Ufida.T.EAP.CommonInterface.SystemManagement.IAccount;

        /// <summary>
        /// Term-to-value cache filled by the GetReportData overload, keeping the first value per
        /// term. GetAssistData stores it under templateId + "_DetailGetdata_Get_FormulaValueList"
        /// for UpdateReportData to save.
        /// </summary>
        private Dictionary<string, string> dicGetdata_Get_FormulaValue = new Dictionary<string, string>();



        /// <summary>
        /// Typed shortcut to the current context's profile object.
        /// </summary>
        protected System.Web.Profile.DefaultProfile Profile
        {
            get
            {
                return (System.Web.Profile.DefaultProfile)this.Context.Profile;
            }
        }
        /// <summary>
        /// Typed shortcut to the HttpApplication that is serving this request.
        /// </summary>
        protected HttpApplication ApplicationInstance
        {

            get
            {
                return this.Context.ApplicationInstance;
            }

        }

        #endregion

        /// <summary>
        /// The order matters here: InitParameter must fill PageId before it is validated, and
        /// validation must pass before anything builds a Guid from PageId. `updateId` is created
        /// before InitPageData, which uses it as a Session key. RegTask runs on every request,
        /// postbacks included.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            cellName = PageCommon.GetCellName();
            if (this.CurrentUser == null)
            {
                this.HandleException();
            }

            InitParameter();
            //如果页面输入的报表id或模板id不合理，则提示信息：“对不起，访问的页面参数错误！”
            clientPageId = PageId;
            // A PageId that is not a valid Guid gets an alert script, and Response.End stops the
            // request before any data is loaded.
            if (!PageCommon.IsGuidValidate(PageId))
            {
                Page.ClientScript.RegisterClientScriptBlock(this.GetType(), "", "<script language=\"javascript\" type=\"text/javascript\" > Talert('参数错误!',5);</script>");
                Response.End();
            }
            // A fresh key per request, so the keyword list and assist formula stored by one load
            // are not overwritten by another load in the same session.
            this.updateId = ObjectID.NewObjectID().ToString();
            if (action.Length < 1)
            {
                action = "Modify";//默认操作是修改
            }
            InitAjax();
            // Report data is built only on the first request. A postback from btnExecute only
            // redirects with the rebuilt `urlquery`.
            if (!Page.IsPostBack)
            {
                InitPageData();
            }
            RegTask();
        }

        /// <summary>
        /// Left empty; page setup runs from Page_Load instead.
        /// </summary>
        protected override void InitForm() { }

        /// <summary>
        /// 注册AJAX函数
        /// </summary>
        private void InitAjax()
        {
            // Registering the type makes the Ajax library expose the [AjaxMethod] members to
            // client script. Any failure goes to the page's exception handler instead of
            // propagating.
            try
            {
                Utility.RegisterTypeForAjax(typeof(FormReport_SearchCreate_Step2_Hander));
            }
            catch (Exception ex)
            {
                ExceptionHandlerFactory.GetExceptionHandler(ex)
                    .Handle(Page);
            }
        }

        /// <summary>
        /// 初始化页面参数
        /// </summary>
        protected void InitParameter()
        {
            // All values come from the query string. When from=session, allids and infoId are
            // taken from the Session entries that btnExecute_Click stored. allids defaults to
            // PageId when it is empty, and a missing taskId is replaced by a new id.
            action = HttpGetter.GetString("action");
            PageId = HttpGetter.GetString("infoId");
            reportName = HttpGetter.GetString("reportName");
            printIds = HttpGetter.GetString("printIds");
            operation = HttpGetter.GetString("operation");
            taskId = HttpGetter.GetString("taskId");
            succ = HttpGetter.GetInt("succ", 0);
            string allids = HttpGetter.GetString("allids");
            if (HttpGetter.GetString("from") == "session")
            {
                allids = Session["allids"] == null ? "" : Session["allids"].ToString();
                PageId = Session["infoId"] == null ? "" : Session["infoId"].ToString();
            }
            if (allids == "")
            {
                allids = PageId;
            }
            
            if (taskId.Length < 1)
            {
                taskId = ObjectID.NewObjectID().ToString();
            }
            #region 对infoId和succ这两个参数特殊处理，相当于递归形式组合url参数

            // Comma-separated infoId: the first id becomes this request's PageId and the rest goes
            // to the next URL. Example: infoId "a,b,c" gives PageId "a", and removing "a," leaves
            // tempids "b,c", which becomes infoId in `urlquery`. Replace removes every occurrence
            // of the first id, not just the leading one. If nothing remains, no parameters are
            // copied and `urlquery` stays "?" until allids and succ are appended.
            if (PageId.IndexOf(",") != -1)
            {
                string tempids = PageId;
                string[] idarr = tempids.Split(',');
                PageId = idarr[0];
                if (tempids.IndexOf(PageId + ",") != -1)
                {
                    tempids = tempids.Replace(PageId + ",", "");
                }
                else
                {
                    tempids = tempids.Replace(PageId, "");
                }
                if (tempids != "")
                {
                    // allids and succ are skipped here because both are appended fresh at the end
                    // of InitParameter, so they appear exactly once.
                    foreach (string key in this.Request.QueryString.AllKeys)
                    {
                        if (key == "allids")
                        {
                            continue;
                        }
                        if (key == "succ")
                        {
                            continue;
                        }
                        string value = HttpGetter.GetString(key);
                        if (key == "infoId")
                        {
                            value = tempids;
                            if (value == "")
                            {
                                flaglast = true;
                            }
                        }
                        if (urlquery.Length > 1)
                        {
                            urlquery += "&";
                        }
                        urlquery = urlquery + key + "=" + value;
                    }
                }
            }
            else
            {
                // Single id: every other query parameter is copied, but infoId is blanked and
                // `flaglast` is set, so this is the last round.
                foreach (string key in this.Request.QueryString.AllKeys)
                {
                    if (key == "allids")
                    {
                        continue;
                    }
                    if (key == "succ")
                    {
                        continue;
                    }
                    string value = HttpGetter.GetString(key);
                    if (key == "infoId")
                    {
                        value = "";
                        flaglast = true;
                    }
                    if (urlquery.Length > 1)
                    {
                        urlquery += "&";
                    }
                    urlquery = urlquery + key + "=" + value;
                }
            }
            #endregion
                        
            // Example: ?succ=2 makes `succ` 3, and `urlquery` ends with "&allids=<allids>&succ=3".
            // Because succ is always last, allids is always followed by "&", which GetParamValue
            // relies on.
            succ++;
            urlquery = urlquery + "&allids=" + allids + "&succ=" + succ;
        }

        #region 私有方法区

        #region  报表输出

        /// <summary>
        /// 读取查询用户数据
        /// </summary>
        private void InitPageData()
        {
            // Template layout, keyword values and calculated sheet data are all produced by the
            // parameterless GetReportData.
            this.GetReportData();
        }

        /// <summary>
        /// 获取报表数据
        /// </summary>
        private void GetTemplateData(string curPageId)
        {
            // Builds client script that locates the cell control by id and sets up rows and
            // columns for each sheet. It then opens the template file through InvokeData.ashx in
            // design mode and sets a white background before clearing the control. Any exception
            // is swallowed and leaves `clientScript` as it was.
            ITemplateInterface template = ServiceFactory.getService(typeof(ITemplateInterface)) as ITemplateInterface;
            try
            {
                //得到基础数据
                List<ReportTemplateModelDTO> dataList = template.GetTemplateModelByID(new Guid(curPageId));
                templateId = curPageId;
                string rowsData = "";
                string colsData = "";
                string script = "";
                string strsheetsText = "var obj = document.getElementById(\"" + PageCommon.GetCellName() + "\");";
                CellScriptCreator cellSet = new CellScriptCreator("obj");
                IReportServiceOutExtend outExtend = ServiceFactory.getService(typeof(IReportServiceOutExtend)) as IReportServiceOutExtend;
                List<ReportTemplateModelDTO> outDataList = new List<ReportTemplateModelDTO>();
                bool isChange = false;
                // The extension service may rework the models for the current subsystem. Its list
                // replaces the original only when it reports `isChange`.
                outDataList = outExtend.ProcessTemplateModel(base.CurrentSubSys, dataList, ref isChange);

                if (isChange)
                {
                    dataList = outDataList;
                }

                foreach (ReportTemplateModelDTO reportTemplateModelDTO in dataList)
                {
                    // Null model entries are skipped, so a sheet without a model gets no row or
                    // column script.
                    if (reportTemplateModelDTO != null)
                    {
                        rowsData += cellSet.SetRows(reportTemplateModelDTO.Rows, reportTemplateModelDTO.Sheet);
                        colsData += cellSet.SetCols(reportTemplateModelDTO.Cols, reportTemplateModelDTO.Sheet);
                    }
                }
                script = cellSet.Login();

                string htmlData = "", strColor = "";

                strColor = "obj.WndBkColor=\"" + PageCommon.GetRgb("FF", "FF", "FF") + "\";obj.Clear(2);obj.SetModified(0);";
                htmlData = "obj.OpenFile(\"InvokeData.ashx?ID=" + curPageId + "&"
                 + OperateTypeParaName + "=" + OperatorType.Design.ToString() + "\",\"\");";
                // The new script is appended after any earlier content, so previously built script
                // runs first on the client.
                if (clientScript.Length <= 0)
                {
                    clientScript = strsheetsText + script + htmlData + rowsData + colsData + strColor;
                }
                else
                {
                    clientScript = clientScript + strsheetsText + script + htmlData + rowsData + colsData + strColor;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// 取得关键字列表
        /// </summary>
        /// <returns></returns>
        private List<ReportKeyWordsDataDTO> GetReportKeyWordsData()
        {
            // The local `keyWordsString` holds only the opening tag. The field of the same name is
            // cleared first and assigned the finished XML at the end.
            string keyWordsString = "<k>";
            StringBuilder sb = new StringBuilder();
            this.keyWordsString = "";
            List<ReportKeyWordsDataDTO> list = new List<ReportKeyWordsDataDTO>();
            IKeyWords KeyWordsService = ServiceFactory.getService(typeof(IKeyWords)) as IKeyWords;
            list = KeyWordsService.GetTemplateKeyWords(new Guid(PageId));
            sb.Append(keyWordsString);
            foreach (ReportKeyWordsDataDTO dto in list)
            {
                // Each keyword's value is the query-string parameter named after the keyword, so
                // keywords the request does not carry get whatever HttpGetter returns for a
                // missing key. Values are HTML-encoded in the XML, but key names are used as
                // element names unchanged.
                dto.KeyValue = HttpGetter.GetString(dto.KeyName);
                sb.Append("<").Append(dto.KeyName).Append(">");
                sb.Append(HttpUtility.HtmlEncode(dto.KeyValue));
                sb.Append("</").Append(dto.KeyName).Append(">");
            }
            sb.Append("</k>");
            this.keyWordsString = sb.ToString();
            return list;
        }

        /// <summary>
        /// 获取报表数据并绑定到报表控件中
        /// </summary>
        private void GetReportData()
        {
            // Only the "queryCreate" action (compared case-insensitively) loads data. With the
            // default "Modify" action nothing is built and `calcReportjs` stays empty.
            if (string.Compare(action, "queryCreate", StringComparison.OrdinalIgnoreCase) == 0)
            {
                //取模版数据，模版数据一般不变了
                #region 修改模板格式
                if (PageId.Length > 1)
                {
                    // A PageId of length 0 or 1 returns early, leaving both `clientScript` and
                    // `calcReportjs` empty.
                    GetTemplateData(PageId);
                    this.templateId = PageId;
                }
                else
                {
                    return;
                }
                #endregion
                #region 读取关键字
                // The keyword list is stored under `updateId` here and again by CalcReport.
                // HasSameReport and GetSameReportId read it back with that same key.
                List<ReportKeyWordsDataDTO> list = this.GetReportKeyWordsData();   //关键字字段列表
                this.Session[updateId] = list;
                #endregion

                ITemplateInterface template = ServiceFactory.getService(typeof(ITemplateInterface)) as ITemplateInterface;
                List<ReportTemplateFormulasDTO> modelList = template.GetTemplateFormulasByID(new Guid(PageId));//公式模版列表
                List<ReportTemplateModelDTO> sheetsRowAndCol = template.GetTemplateModelByID(new Guid(PageId));//获取表格行数列数
                string str = "";
                StringBuilder script = new StringBuilder();
                script.Append("<script language=\"javascript\">try{ var xmlData='';");
                //循环赋值。
                int tempTag = 0;  //加一个标志。目的是防止sheetsRowAndCol少了，没关系，后清零就行。而modelList多了，就会出问题。
                // Formula entries are paired with sheet sizes by position. When there are more
                // formula entries than size entries, the index is clamped to the last size entry.
                // Example: three formula sheets and two size entries means the third uses index 1.
                foreach (ReportTemplateFormulasDTO modelFomulasDTO in modelList){ 
                    if (tempTag >= sheetsRowAndCol.Count){
                        tempTag = sheetsRowAndCol.Count - 1;
                    }
                    str = this.CalcReport(PageId, list, modelFomulasDTO.Sheet, modelFomulasDTO,
                        updateId, sheetsRowAndCol[tempTag].Rows, sheetsRowAndCol[tempTag].Cols);
                    // JavaScriptStringEncode keeps quotes and line breaks in the JSON from ending
                    // the single-quoted literal.
                    script.Append("xmlData='" + HttpUtility.JavaScriptStringEncode(str) + "';");                    
                    script.Append("ShowReportData(xmlData," + modelFomulasDTO.Sheet + ");");
                    script.Append("ResetTable();");
                    tempTag += 1;
                }
                // The sheet blocks share one try/catch, so a failing sheet stops the later ones.
                // The redraw, full recalculation and assist recalculation after the catch run
                // either way.
                script.Append("}catch(ex){} objCell.ReDraw();objCell.CalculateAll();ReCalcAssistFormula();/*objCell.CalculateAll();ResetTable();*/");
                script.Append("</script>");
                
                calcReportjs = script.ToString();
            }
        }

        /// <summary>
        /// 穿插辅助公式
        /// </summary>
        /// <param name="formulaDTO"></param>
        private void DigAssistFormula(ReportTemplateFormulasDTO formulaDTO)
        {
            // Finds the first formula node with type "assist" under the first sheet element and
            // keeps its inner XML. The text is lowercased first, so element names and cell
            // references compare in lowercase. With no match, the value from a previous sheet
            // remains. Parse errors, including a formula node with no type attribute, fall into
            // the empty catch and stop the search.
            if (formulaDTO.FormulaText.Length > 0)
            {
                try
                {
                    string formulaString = formulaDTO.FormulaText.ToLower().Trim();
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.XmlResolver = null;
                    xmlDoc.LoadXml(formulaString);
                    XmlElement root = xmlDoc.DocumentElement;
                    if (root.ChildNodes.Count > 0)
                    {
                        if (root.ChildNodes[0].Name.ToLower() == "sheet")
                        {
                            if (root.ChildNodes[0].ChildNodes.Count > 0)
                            {
                                foreach (XmlNode node in root.ChildNodes[0].ChildNodes)
                                {
                                    if (node.Name.ToLower() == "formula" && node.Attributes["type"].Value == "assist")
                                    {
                                        this.assistFormulaString = node.InnerXml;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {

                }
            }
        }
        /// <summary>
        /// 转换数据格式，供JS识别
        /// </summary>
        /// <param name="formula"></param>
        /// <param name="sessionId"></param>
        /// <returns></returns>
        [AjaxMethod]
        public string CreateJson(string formula, string sessionId)
        {
            // An empty `formula` falls back to the assist XML that CalcAssistFormula stored
            // HTML-encoded under "Assist" + sessionId, decoded here. The method returns "" when
            // neither source has text, otherwise a JSON array of the cells CreateItem keeps.
            if (formula.Length < 1 && Session["Assist" + sessionId] != null)
            {
                formula = HttpUtility.HtmlDecode(Session["Assist" + sessionId].ToString());
            }
            if (string.IsNullOrEmpty(formula))
            {
                return "";
            }
            List<FormReportCommon.DataItem> dataList = new List<FormReportCommon.DataItem>();
            dataList = this.CreateItem(formula);
            string json = AjaxPro.JavaScriptSerializer.Serialize(dataList);
            return json;

        }
        /// <summary>
        /// 计算报表。计算指定表页的公式，并将结果生成json格式的字符返回。
        /// </summary>
        /// <param name="templateId"></param>
        /// <param name="keywordsList"></param>
        /// <param name="sheetIndex"></param>
        /// <param name="formulasDTO"></param>
        /// <param name="sessionId"></param>
        /// <param name="rows"></param>
        /// <param name="cols"></param>
        /// <returns></returns>
        public string CalcReport(string templateId, List<ReportKeyWordsDataDTO> keywordsList,
          int sheetIndex, ReportTemplateFormulasDTO formulasDTO, string sessionId, int rows, int cols)
        {
            // Calculates one sheet. The engine output is run through three substitution passes
            // (login-date values, keyword values, fetched report data), then through cell
            // cross-reference substitution. The typed formula node bodies are then gathered into
            // one <formula> element and returned as JSON. An invalid template id returns "", and a
            // null keyword list is treated as empty.
            if (!PageCommon.IsGuidValidate(templateId))
            {
                return "";
            }
            if (keywordsList == null)
            {
                keywordsList = new List<ReportKeyWordsDataDTO>();
            }
            Dictionary<int, string> dictSheetCalculatedFormula = new Dictionary<int, string>();//存放计算后的表公式列表
            if (reportFormulaEngine == null)
            {
                reportFormulaEngine = ServiceFactory.getService(typeof(IReportFormulaEngine)) as IReportFormulaEngine;
            }            
            string sheetCalculatedFormula = reportFormulaEngine.CalculateReport(new Guid(templateId),  //调用报表计算引擎，生成计算后的公式
            keywordsList, sheetIndex, ref dicFormulaValue);            
            // Overwritten by each sheet's call under the same template key, so UpdateReportData
            // sees the dictionary left after the last sheet.
            Session[templateId + "_DetailFormulaValueList"] = dicFormulaValue;
            dictSheetCalculatedFormula.Add(sheetIndex, sheetCalculatedFormula);
            List<ReportTemplateFormulasDTO> templateFormulasDTOList = new List<ReportTemplateFormulasDTO>();
            templateFormulasDTOList.Add(formulasDTO);
            // Must run before the substitution passes so that `assistFormulaString` already holds
            // this sheet's assist formula and receives the same values as the sheet text.
            DigAssistFormula(formulasDTO);
            // Pass order: login-date cell values first, then keyword values, then fetched report
            // data for assist formulas. Each pass rewrites the single entry for `sheetIndex` in
            // place.
            this.ReplaceFormulaValue(templateFormulasDTOList, FormulaTypeFlag.FlagCellData,
            ref dictSheetCalculatedFormula, keywordsList);//替换日期型单元格数据            
            this.ReplaceFormulaValue(templateFormulasDTOList, FormulaTypeFlag.FlagKeyWordsData,
            ref dictSheetCalculatedFormula, keywordsList);//关键字单元格替换			
            this.ReplaceFormulaValue(templateFormulasDTOList, FormulaTypeFlag.FlaegAssistFormula, ref dictSheetCalculatedFormula,
            keywordsList);//取辅助公式值			     
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            string calculatedFormula = "";
            string sheetformula = "";
            foreach (KeyValuePair<int, string> item in dictSheetCalculatedFormula)
            {
                sheetformula = item.Value;
                // The concatenation forms are removed before lone quotes, e.g.
                // "&quot;abc&quot;+A1" becomes "&quot;abcA1" and then "abcA1".
                sheetformula = sheetformula.Replace("+&quot;", "");
                sheetformula = sheetformula.Replace("&quot;+", "");
                sheetformula = sheetformula.Replace("&quot;", "");
                sheetformula = sheetformula.Replace("\"\"", "");
                DealPageInfo(ref sheetformula, rows, cols);
                try
                {
                    xmlDoc.LoadXml(sheetformula);
                    XmlElement root = xmlDoc.DocumentElement;
                    if (root.ChildNodes.Count > 0)
                    {
                        if (root.ChildNodes[0].Name.ToLower() == "sheet")
                        {
                            foreach (XmlNode node in root.ChildNodes[0])
                            {
                                // Only formula nodes that carry a type attribute contribute. Each
                                // body is appended after a CRLF.
                                if (node.Name.ToLower() == "formula" && node.Attributes["type"] != null)
                                {
                                    calculatedFormula += "\r\n" + node.InnerXml;
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                {
                    // A parse failure discards everything collected so far, and the sheet returns
                    // an empty <formula> element.
                    calculatedFormula = "";
                    break;

                }
            }
            // Every "/0" substring becomes "*0", so an expression such as "10/0" evaluates to 0
            // rather than dividing by zero.
            calculatedFormula = calculatedFormula.Replace("/0", "*0");
            calculatedFormula = "<formula>" + calculatedFormula + "</formula>";
            // Stored so the Ajax save checks can read the keywords this calculation used, as
            // described above.
            Session[sessionId] = keywordsList;
            CalcAssistFormula(sessionId);
            return FormReportCommon.CreateReportJson(calculatedFormula, false);//将处理后的值生成json格式
        }

        /// <summary>
        /// Reads &lt;cell row col formulatext&gt; children of the root element into DataItems. Rows
        /// equal to 0 are skipped. Commas are removed from formula text, and a cell whose formula
        /// text parses as an integer is dropped. Example: "1,200" becomes "1200", an integer, so it
        /// is dropped. "a1+b1" is kept with F = "a1+b1".
        /// </summary>
        private List<FormReportCommon.DataItem> CreateItem(string formula)
        {
            string row = "";
            string col = "";
            string formulaText = "";
            string text = "";
            int test = 0;
            List<FormReportCommon.DataItem> dataList = new List<FormReportCommon.DataItem>();
            XmlDocument xmlDoc = new XmlDocument();
            xmlDoc.XmlResolver = null;
            // Same "/0" to "*0" rewrite as in CalcReport, so text read from Session behaves the
            // same way.
            formula = formula.Replace("/0", "*0");
            xmlDoc.LoadXml(formula);
            XmlElement root = xmlDoc.DocumentElement;
            if (root.ChildNodes.Count > 0)
            {
                foreach (XmlNode node in root.ChildNodes)
                {
                    FormReportCommon.DataItem item = new FormReportCommon.DataItem();
                    if (node.Attributes["row"] != null)
                    {
                        row = node.Attributes["row"].Value.ToString();
                        item.R = row;
                    }
                    // `row` is declared outside the loop, so a cell without a row attribute is
                    // judged by the previous cell's row.
                    if (Convert.ToInt32(row) != 0)
                    {
                        if (node.Attributes["col"] != null)
                        {
                            col = node.Attributes["col"].Value.ToString();
                            item.C = col;
                        }
                        if (node.Attributes["formulatext"] != null)
                        {
                            formulaText = node.Attributes["formulatext"].Value.ToString();
                            formulaText = formulaText.Replace(",", "");
                            // The engine result only matters when the text both contains an
                            // operator and parses as an integer, e.g. "-5": a non-zero result
                            // drops the cell. Text with an operator that is not an integer always
                            // keeps F.
                            if (formulaText.IndexOf("+") >= 0 || formulaText.IndexOf("-") >= 0 || formulaText.IndexOf("*") >= 0 || formulaText.IndexOf("/") >= 0)
                            {
                                text = reportFormulaEngine.CalculateFormula(formulaText);
                                if (text == "0" || text == "" || !int.TryParse(formulaText, out test))
                                {
                                    item.F = formulaText;
                                }

                                else
                                {
                                    continue;
                                }
                            }
                            if (int.TryParse(formulaText, out test))
                            {
                                continue;
                            }
                            item.F = formulaText;
                        }
                        // T carries the cell's inner text, which CalcAssistFormula writes back as
                        // the cell title.
                        item.T = node.InnerText;
                        dataList.Add(item);
                    }
                }

            }
            return dataList;
        }
        /// <summary>
        /// 穿透公式
        /// </summary>
        /// <param name="sessionId"></param>
        private void CalcAssistFormula(string sessionId)
        {
            // Wraps the assist formula in a root element so CreateItem can parse it. An
            // XmlException leaves the list empty and the string unchanged.
            string formula = "<formula>" + this.assistFormulaString + "</formula>";


            // Template for rebuilding each kept cell. The $row$, $col$, $formula$ and $title$
            // placeholders are replaced with the item's values as plain text.
            string xml = " <cell row=\"$row$\"  col=\"$col$\" formulatext=\"$formula$\" >$title$</cell>";
            List<FormReportCommon.DataItem> assistList = new List<FormReportCommon.DataItem>();
            try
            {
                assistList = this.CreateItem(formula);
            }
            catch (XmlException)
            {

            }
            StringBuilder strBuffer = new StringBuilder();
            if (assistList.Count > 0)
            {

                foreach (FormReportCommon.DataItem item in assistList)
                {
                    string _xml = xml.Replace("$row$", item.R);
                    _xml = _xml.Replace("$col$", item.C);
                    _xml = _xml.Replace("$formula$", item.F);
                    _xml = _xml.Replace("$title$", item.T);
                    strBuffer.Append(_xml);
                }
                this.assistFormulaString = "<formula>" + strBuffer.ToString() + "</formula>";
            }

            // Encoded before it goes into Session. CreateJson decodes it, so callers of that
            // method must not decode it again.
            this.assistFormulaString = HttpUtility.HtmlEncode(assistFormulaString);
            Session["Assist" + sessionId] = this.assistFormulaString;
        }

        /// <summary>
        /// 处理表中类似A1+B1公式
        /// </summary>
        /// <param name="pageData"></param>
        private void DealPageInfo(ref string pageData, int rows, int cols)
        {
            // First collects, for every cell in typed formula nodes of the first sheet, a name
            // such as "b3" mapped to its formulatext (or its inner text when it has none). It then
            // replaces those names in `pageData` and in `assistFormulaString`. Errors during
            // collection are swallowed, keeping whatever was collected before the failure.
            string[] arr = colsTitle.Split(';');
            Dictionary<string, string> dict = new Dictionary<string, string>();
            string cellName = ""; //单元格名称
            string cellValue = ""; //单元格内的值.包括坐标和公式
            string key = "";
            int cellRow = 0;
            //处理列表格
            try
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                xmlDoc.LoadXml(pageData);
                XmlElement root = xmlDoc.DocumentElement;
                if (root.ChildNodes.Count > 0)
                {
                    if (root.ChildNodes[0].Name.ToLower() == "sheet")
                    {
                        foreach (XmlNode node in root.ChildNodes[0])
                        {
                            if (node.Name.ToLower() == "formula" && node.Attributes["type"] != null)
                            {
                                if (node.ChildNodes.Count > 0)
                                {
                                    foreach (XmlNode childNode in node.ChildNodes)
                                    {
                                        // `cellName` and `cellRow` are declared outside the loop,
                                        // so a cell without col or row attributes reuses the
                                        // previous cell's values.
                                        if (childNode.Attributes["col"] != null)
                                        {
                                            try
                                            {
                                                cellName = childNode.Attributes["col"].Value;
                                            }
                                            catch (Exception)
                                            {

                                                continue;
                                            }

                                        }
                                        if (cellName != null)
                                        {
                                            // Column number to name, e.g. col="3" gives "c";
                                            // combined with row 7 the key is "c7".
                                            cellName = arr[Convert.ToInt32(cellName) - 1];
                                        }
                                        if (childNode.Attributes["row"] != null)
                                        {
                                            try
                                            {
                                                cellRow = Convert.ToInt32(childNode.Attributes["row"].Value);
                                            }
                                            catch (Exception)
                                            {

                                                continue;
                                            }
                                        }
                                        if (childNode.Attributes["formulatext"] != null)
                                        {
                                            try
                                            {
                                                cellValue = childNode.Attributes["formulatext"].Value;
                                            }
                                            catch (Exception)
                                            {
                                                cellValue = "";
                                            }
                                        }
                                        else
                                        {
                                            cellValue = childNode.InnerText;
                                        }
                                        key = cellName + cellRow;
                                        // The first cell seen for a name wins; later duplicates
                                        // are ignored.
                                        if (!dict.ContainsKey(key))
                                        {
                                            dict.Add(key, cellValue);
                                        }
                                    }

                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            { }
            // Caps the work at rows × cols plus one replacement. Example: 10 rows × 5 columns
            // gives max 50, and the loop breaks after the 51st replacement.
            int max = rows * cols;
            int search = 0;
            string[] keysArr = new string[dict.Count];
            dict.Keys.CopyTo(keysArr, 0);
            string strValue = string.Empty;
            // Keys are replaced in reverse insertion order using plain substring replacement, with
            // no token boundary.
            for (int i = keysArr.Length - 1; i >= 0; i--)
            {
                key = keysArr[i];
                strValue = dict[key];
                pageData = pageData.Replace(key, strValue);
                // Negative values are bracketed only in the assist formula, e.g. "-5" turns
                // "a1-b3" into "a1-(-5)" rather than "a1--5".
                if (strValue.StartsWith("-"))
                {
                    this.assistFormulaString = this.assistFormulaString.Replace(key, string.Format("({0})", strValue));
                }
                else
                {
                    this.assistFormulaString = this.assistFormulaString.Replace(key, strValue);
                }
                search++;
                if (search > max)
                {
                    break;
                };
            }

        }




        /// <summary>
        /// 处理聚合公式
        /// </summary>
        /// <param name="formulasDTOList"></param>
        /// <param name="typeFlag"></param>
        /// <param name="resultDict"></param>
        /// <param name="keywordsList"></param>
        private void ReplaceFormulaValue(List<ReportTemplateFormulasDTO> formulasDTOList, FormulaTypeFlag typeFlag, ref Dictionary<int, string> resultDict, List<ReportKeyWordsDataDTO> keywordsList)
        {
            // Gets per-sheet formula-to-value maps for one formula type. Each formula text, raw
            // and HTML-encoded, is replaced by its value in the matching sheet string and in
            // `assistFormulaString`. The updated strings are written back into `resultDict` by
            // reference.
            Dictionary<int, Dictionary<string, string>> maditDictionaryCalFormula = GetUIFormulaResult(formulasDTOList, typeFlag, keywordsList);//公式文本和取出来的值
            Dictionary<string, string> getValue = new Dictionary<string, string>();

            string result = "";
            Dictionary<int, string> resultFormula = new Dictionary<int, string>();
            string formula = "";
            string formulaEncode = "";

            #region


            foreach (KeyValuePair<int, string> pairsKey in resultDict)
            { //key为sheet值
                if (maditDictionaryCalFormula.ContainsKey(pairsKey.Key))
                {
                    result = pairsKey.Value;
                    getValue = maditDictionaryCalFormula[pairsKey.Key];

                    // Keys are sorted and applied from last to first, so a key sorts after any key
                    // that is its prefix. Example: "a10" is replaced before "a1", so the shorter
                    // key cannot split the longer one.
                    string[] getValueKeys = new string[getValue.Keys.Count];
                    getValue.Keys.CopyTo(getValueKeys, 0);
                    Array.Sort(getValueKeys);
                    for (int i = getValueKeys.Length - 1; i >= 0; i--)
                    {
                        formula = getValueKeys[i];
                        // Both forms are replaced because the formula can appear HTML-encoded in
                        // the XML text.
                        formulaEncode = Server.HtmlEncode(formula);
                        result = result.Replace(formula, getValue[formula]);
                        result = result.Replace(formulaEncode, getValue[formula]);
                        this.assistFormulaString = this.assistFormulaString.Replace(formula, getValue[formula]);
                        this.assistFormulaString = this.assistFormulaString.Replace(formulaEncode, getValue[formula]);
                    }
                    if (!resultFormula.ContainsKey(pairsKey.Key))
                    {
                        resultFormula.Add(pairsKey.Key, result);
                    }
                    else
                    {
                        resultFormula[pairsKey.Key] = result;
                    }
                }
            };
            string str = "";
            // Results are collected in a separate dictionary and copied in a second loop because
            // `resultDict` cannot be changed while it is being enumerated.
            foreach (KeyValuePair<int, string> pairsKey in resultFormula)
            { //key为sheet值
                if (resultDict.ContainsKey(pairsKey.Key))
                {
                    str = pairsKey.Value;
                    resultDict[pairsKey.Key] = str;
                }
            }
            #endregion
        }
        /// <summary>
        /// Evaluates each distinct assist formula through the GetReportData overload; for repeated
        /// texts the first result is kept. The session entry written here is the per-term cache
        /// that UpdateReportData later saves.
        /// </summary>
        private Dictionary<string, string> GetAssistData(List<string> list, string templateId, List<ReportKeyWordsDataDTO> keywordsList)
        {
            string result = "";
            Dictionary<string, string> returnValue = new Dictionary<string, string>();
            foreach (string formula in list)
            {
                result = GetReportData(formula, templateId, keywordsList);
                if (!returnValue.ContainsKey(formula))
                {
                    returnValue.Add(formula, result);
                }
            }
            Session[templateId + "_DetailGetdata_Get_FormulaValueList"] = dicGetdata_Get_FormulaValue;
            return returnValue;
        }

        /// <summary>
        /// Splits the lowercased, HTML-decoded formula into terms with the engine. Each term is
        /// replaced by a fetched numeric value and the resulting expression text is returned
        /// unevaluated. A term found in `dicFormulaValue` reuses that value; otherwise the keyword
        /// just before the last parameter chooses the data source, and unknown keywords give "".
        /// </summary>
        private string GetReportData(string formula, string templateId, List<ReportKeyWordsDataDTO> keywordsList)
        {
            string result = "";
            List<Dictionary<string, string[]>> formulaList = new List<Dictionary<string, string[]>>();
            formula = formula.ToLower();
            formula = Server.HtmlDecode(formula);
            if (reportFormulaEngine == null)
            {
                reportFormulaEngine = ServiceFactory.getService(typeof(IReportFormulaEngine)) as IReportFormulaEngine;
            }
            formulaList = reportFormulaEngine.AnalyseFormula(formula);
            if (_IReportInterface == null)
            {
                _IReportInterface = ServiceFactory.getService(typeof(IReportInterface)) as IReportInterface;
            }
            string year = "";
            string period = "";
            string[] formulaParams = new string[0];
            string keyOrder = "";
            string keyYear = "";
            string keyMonth = "";
            string keyPeriod = "";
            ReportTemplateBasicDTO templateIdDTO;
            string reportCode;
            string orgCode;

            foreach (Dictionary<string, string[]> dic in formulaList)
            {
                foreach (KeyValuePair<string, string[]> pairs in dic)
                {
                    formulaParams = pairs.Value;
                    if (dicFormulaValue != null && dicFormulaValue.ContainsKey(pairs.Key))
                    {
                        result = dicFormulaValue[pairs.Key];
                    }
                    else
                    {
                        keyOrder = formulaParams[formulaParams.Length - 2];
                        //判断是什么取数公式
                        if (keyOrder.ToLower() == "getdata")
                        {
                            // getdata terms need at least four parameters: report code at Length-4
                            // and organization at Length-3. Service failures produce "".
                            if (formulaParams.Length < 4)
                            {
                                result = "";
                            }
                            else
                            {
                                reportCode = formulaParams[formulaParams.Length - 4];
                                orgCode = formulaParams[formulaParams.Length - 3];
                                try
                                {
                                    result = _IReportInterface.GetReportDataByCode(reportCode, orgCode);
                                }
                                catch (Exception)
                                {
                                    result = "";
                                }
                            }
                        }
                        else if (keyOrder.ToLower() == "get")
                        {
                            // get terms need at least seven parameters. From the end they are:
                            // report code (-7, defaulting to the current template's code), period
                            // kind (-6), year expression (-5), month expression (-4) and
                            // organization (-3, defaulting to the company name).
                            if (formulaParams.Length < 7)
                            {
                                result = "";
                            }
                            else
                            {
                                reportCode = formulaParams[formulaParams.Length - 7];

                                if (reportCode.Length < 1)
                                {
                                    templateIdDTO = templateService.GetTemplateBasicByID(new Guid(templateId));
                                    reportCode = templateIdDTO.Code;
                                }
                                keyYear = formulaParams[formulaParams.Length - 5];

                                foreach (ReportKeyWordsDataDTO dto in keywordsList)
                                {
                                    if (dto.KeyName.ToLower() == "keyyear")
                                    {
                                        year = dto.KeyValue;
                                    }
                                    if (dto.KeyName.ToLower() == "keymonth")
                                    {
                                        period = dto.KeyValue;
                                    }
                                }
                                // Year and month come from the keyyear/keymonth keywords,
                                // otherwise from the login date and the period service.
                                if (year.Length < 1) 
                                {
                                    year = CurrentUser.LoginDate.Year.ToString();
                                }
                                // The placeholder character in the year or month expression is
                                // replaced by that value and then evaluated. An empty or "0"
                                // result falls back to the plain year or period.
                                keyYear = keyYear.Replace("年", year);
                                keyYear = reportFormulaEngine.CalculateFormula(keyYear);
                                keyMonth = formulaParams[formulaParams.Length - 4];
                                if (period.Length < 1)
                                {
                                    period = periodService.GetPeriod(CurrentUser.LoginDate).ToString();
                                }
                                keyMonth = keyMonth.Replace("月", period);
                                keyMonth = reportFormulaEngine.CalculateFormula(keyMonth);
                                if (keyMonth == "" || keyMonth == "0") 
                                {
                                    keyMonth = period;
                                }
                                if (keyYear == "" || keyYear == "0") 
                                {
                                    keyYear = year;
                                }
                                // An empty period kind ends the whole call with "0", abandoning
                                // any remaining terms.
                                keyPeriod = formulaParams[formulaParams.Length - 6];
                                if (keyPeriod.Length < 1)
                                {
                                    return "0";
                                }
                                orgCode = formulaParams[formulaParams.Length - 3];
                                if (orgCode.Length < 1)
                                {
                                    orgCode = FormReportCommon.GetCompanyName();
                                }
                                try
                                {
                                    result = _IReportInterface.GetReportDataByTemplateCode(reportCode, keyYear, keyMonth, keyPeriod, orgCode);
                                }
                                catch (Exception)
                                {
                                    result = "";
                                }
                                result = result.Replace(",", "");  //只取数字
                            }
                        }
                        //以下是未知公式
                        else
                        {
                            result = "";
                        }
                    }
                    //当文本为空，或不是数字， 返回0。
                    result = result.Replace(",", "");   //只取数字
                    // Normalization: commas are removed, an empty value becomes "0", a trailing
                    // "%" divides by 100, and anything non-numeric becomes "0". Examples: "1,234"
                    // gives "1234", "12.5%" gives "0.125", "n/a" gives "0".
                    if (result.Length < 1)
                    {
                        result = "0";
                    }
                    double d = 0;
                    //检查百分比，如果最后一个是%，则直接去掉%号            
                    if (result.EndsWith("%"))    //百分比
                    {
                        result = result.Replace("%", "");
                        if (double.TryParse(result, out d))
                        {
                            result = (d / 100).ToString();
                        }
                        else
                        {
                            result = "0";
                        }
                    }
                    //检查数字
                    else if (!double.TryParse(result, out d))
                    {
                        result = "0";
                    }
                    //检查-
                    if (result.StartsWith("-"))
                    {
                        // A negative value is bracketed before substitution, so "a-b" with b = -3
                        // becomes "a-(-3)".
                        formula = formula.Replace(pairs.Key.ToLower(), string.Format("({0})", result));
                    }
                    else
                    {
                        formula = formula.Replace(pairs.Key.ToLower(), result);
                    }
                    #region 辅助公式取数缓存
                    // Only the first value seen for a term is cached; later duplicates do not
                    // overwrite it.
                    if (!dicGetdata_Get_FormulaValue.ContainsKey(pairs.Key))
                    {
                        dicGetdata_Get_FormulaValue.Add(pairs.Key, result);
                    }
                    #endregion
                }

            }
            try
            {
                // One leading "+", "*" or "/" is dropped, e.g. "+12+3" becomes "12+3". Commas are
                // removed when an operator remains; otherwise the text is returned unchanged.
                if (formula.StartsWith("+") || formula.StartsWith("*") || formula.StartsWith("/"))
                {
                    formula = formula.Substring(1, formula.Length - 1);
                }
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

            return result;
        }

        /// <summary>
        /// Handles only login-date cell functions. The name before "(" picks the date part, e.g.
        /// "tmonth()" with login month 7 gives "{ufo}$T7". Unknown names, and every other formula
        /// type, return "".
        /// </summary>
        private string GetFormulaResult(FormulaTypeFlag _FormulaTypeFlag, string orientFormula)
        {
            string result = "";
            string resultFormula = "";
            string tempString = "";

            if (_FormulaTypeFlag == FormulaTypeFlag.FlagCellData)
            {

                int index = orientFormula.IndexOf("(");
                resultFormula = orientFormula.Substring(0, index);
                switch (resultFormula.ToLower())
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
                        string[] rtn = new string[7] { "星期日", "星期一", "星期二", "星期三", "星期四", "星期五", "星期六" };
                        // DayOfWeek is Sunday = 0, so the array of day names starts with Sunday.
                        result = rtn[System.Convert.ToInt32(((int)CurrentUser.LoginDate.DayOfWeek).ToString("d"))].ToString();
                        break;
                }
            }
            if (result.Length > 0)
            {
                // Both the empty-argument form and the empty-string-argument form of the call are
                // replaced. Quotes and "+" are then stripped from the whole result.
                tempString = orientFormula.Replace(resultFormula + "()", result);
                tempString = tempString.Replace(resultFormula + "(\"\")", result);
                result = tempString.Replace("\"", "");
                result = result.Replace("+", "");
            }
            return result;
        }

        private Dictionary<string, string> GetDateData(List<string> list)
        {
            Dictionary<string, string> returnValue = new Dictionary<string, string>();
            // Each distinct formula is evaluated once; repeats keep the first result.
            foreach (string str in list)
            {
                if (!returnValue.ContainsKey(str))
                {
                    returnValue.Add(str, GetFormulaResult(FormulaTypeFlag.FlagCellData, str));
                }
            }
            return returnValue;
        }
        /// <summary>
        /// 取得公式计算后的结果
        /// </summary>
        /// <param name="formulasDTOList"></param>
        /// <param name="typeFlag"></param>
        /// <param name="keywordsList"></param>
        /// <returns></returns>
        public Dictionary<int, Dictionary<string, string>> GetUIFormulaResult(List<ReportTemplateFormulasDTO> formulasDTOList,
            FormulaTypeFlag typeFlag, List<ReportKeyWordsDataDTO> keywordsList)
        {
            // For each template formula entry, collects the formulatext of cells inside
            // first-sheet formula nodes whose type attribute equals the flag's enum name in
            // lowercase, e.g. "flagkeywordsdata". The list is then passed to the handler for that
            // flag. Parse errors are swallowed, so the list holds whatever was gathered before the
            // failure.
            List<string> sheetformulaList = new List<string>();
            string formulaText = "";
            string doc = "";
            Dictionary<string, string> maidSDTempSessindict = new Dictionary<string, string>();//返回第一层公式的名称和值[为唯一的]年月等
            Dictionary<int, Dictionary<string, string>> maditDictionaryCalFormula = new Dictionary<int, Dictionary<string, string>>();
            foreach (ReportTemplateFormulasDTO formulas in formulasDTOList)
            {
                formulaText = formulas.FormulaText.ToLower();
                try
                {
                    XmlDocument xmlDoc = new XmlDocument();
                    xmlDoc.XmlResolver = null;
                    xmlDoc.LoadXml(formulaText);
                    XmlElement root = xmlDoc.DocumentElement;
                    if (root.ChildNodes.Count > 0)
                    {
                        if (root.ChildNodes[0].Name.ToLower() == "sheet")
                        {
                            foreach (XmlNode node in root.ChildNodes[0])
                            {
                                if (node.Attributes["type"] != null)
                                {
                                    if (node.Attributes["type"].Value.ToLower().Trim() == typeFlag.ToString().ToLower())
                                    {
                                        foreach (XmlNode childnode in node.ChildNodes)
                                        {
                                            if (childnode.Attributes["formulatext"] != null)
                                            {
                                                if (childnode.Attributes["formulatext"].ToString().Length > 0)
                                                {
                                                    doc = childnode.Attributes["formulatext"].Value;
                                                    doc = FilterFormula(doc, typeFlag);
                                                    sheetformulaList.Add(doc);
                                                }
                                            }
                                        }

                                    }
                                }
                            }
                        }
                    }
                }
                catch (Exception)
                { };
                //判断
                if (sheetformulaList.Count > 0)
                {
                    // An empty list adds no entry for the sheet, so ReplaceFormulaValue leaves
                    // that sheet's text untouched.
                    maidSDTempSessindict = new Dictionary<string, string>();
                    switch (typeFlag)
                    {
                        case FormulaTypeFlag.FlagCellData:
                            maidSDTempSessindict = this.GetDateData(sheetformulaList);
                            break;
                        case FormulaTypeFlag.FlagKeyWordsData:
                            maidSDTempSessindict = this.GetKeyWordsData(sheetformulaList, formulas.TemplateID, keywordsList);
                            break;
                        case FormulaTypeFlag.FlaegAssistFormula:
                            maidSDTempSessindict = this.GetAssistData(sheetformulaList, formulas.TemplateID, keywordsList);
                            break;
                        default:
                            break;
                    }
                    // Only the first map for a sheet is kept. `sheetformulaList` is not cleared
                    // between entries, so a later entry also carries the formulas of earlier ones.
                    if (!maditDictionaryCalFormula.ContainsKey(formulas.Sheet))
                    {
                        maditDictionaryCalFormula.Add(formulas.Sheet, maidSDTempSessindict);
                    }

                }

            }


            return maditDictionaryCalFormula;
        }

        private string FilterFormula(string formula, FormulaTypeFlag flag)
        {
            // Double quotes are stripped for the four listed flags. Every other flag, including
            // assist formulas, passes through unchanged.
            string returnStr = formula;
            switch (flag)
            {
                case FormulaTypeFlag.FlagAggregationFormula:
                    returnStr = formula.Replace("\"", "");
                    break;
                case FormulaTypeFlag.FlagSumFormula:
                    returnStr = formula.Replace("\"", "");
                    break;
                case FormulaTypeFlag.FlagCellData:
                    returnStr = formula.Replace("\"", "");
                    break;
                case FormulaTypeFlag.FlagKeyWordsData:
                    returnStr = formula.Replace("\"", "");
                    break;
                default:
                    break;
            }
            return returnStr;
        }
        /// <summary>
        /// 关键字替换：截取公式后调用不同的方法
        /// </summary>
        /// <param name="list"></param>
        /// <param name="pageId"></param>
        /// <param name="keywordsList"></param>
        /// <returns></returns>
        private Dictionary<string, string> GetKeyWordsData(List<string> list, string pageId, List<ReportKeyWordsDataDTO> keywordsList)
        {
            // The returned keys are the fixed set built here (company name, account, year, month,
            // day, posting state, plus queryaday() when available), whatever formulas were
            // collected. Default values come from the modified account, the current user and the
            // login date, and are overridden by keyword values when those are set.
            Dictionary<string, string> dict = new Dictionary<string, string>();
            string comValue = "";
            Ufida.T.EAP.Data.UFTable table = _IAccount.GetModifyAccount();
            if (table.DataTable != null && table.DataTable.Rows.Count > 0)
            {
                comValue = table.DataTable.Rows[0]["CompanyName"].ToString();
                // The account table is cleared once the company name has been read from its first
                // row.
                table.Clear();
            }
            dict.Add("querycom()", comValue);
            dict.Add("querycomcode()", CurrentUser.Account);
            PeriodDTO periodDTO = periodService.GetPeriodInfo(CurrentUser.LoginDate);
            dict.Add("queryayear()", CurrentUser.LoginDate.Year.ToString());
            dict.Add("queryamonth()", periodService.GetPeriod(CurrentUser.LoginDate).ToString());
            dict.Add("getcurday()", CurrentUser.LoginDate.Day.ToString());
            dict.Add("queryposting()", base.GetResourceName("FP0024"));
            string value = "";
            Dictionary<string, string> dicNew = new Dictionary<string, string>();
            // The default is added first and replaced only when GetKeyFormulaValue returns a
            // non-empty keyword value. Example: keyword keyMonth "3" makes queryamonth() "3".
            foreach (KeyValuePair<string, string> pairs in dict)
            {
                value = GetKeyFormulaValue(pairs.Key, keywordsList);
                if (!dicNew.ContainsKey(pairs.Key))
                {
                    dicNew.Add(pairs.Key, pairs.Value);
                }
                // 最终正式公式，替换
                if (value.Length > 0)
                {
                    dicNew[pairs.Key] = value;
                }
            }

            //计算会计期间结束日期
            int flag = periodService.GetPeriodInfo(int.Parse(dicNew["queryayear()"]),
                    int.Parse(dicNew["queryamonth()"]), ref periodDTO);
            // queryaday() is the last day of the chosen year and period, added only when the
            // period lookup returns 0. Both year and month must parse as integers for the lookup
            // to run.
            if (flag == 0)
            {
                dicNew["queryaday()"] = periodDTO.EndDate.Day.ToString();
            }

            return dicNew;
        }

        private string GetKeyFormulaValue(string formula, List<ReportKeyWordsDataDTO> keywordsList)
        {

            string result = "";
            int num = 0;
            // Only the name before "(" is compared. Each supported name maps to one keyword
            // (compared lowercase), and an empty result means no override. For keyproof, "n" and
            // "y" map to two resource strings and any other value is returned as is.
            num = formula.IndexOf("(");
            formula = formula.Substring(0, num);
            if (formula == "querycom")
            {
                foreach (ReportKeyWordsDataDTO dto in keywordsList)
                {
                    if (dto.KeyName.ToLower() == "keydeptname")
                    {
                        result = dto.KeyValue;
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
                        result = dto.KeyValue;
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
                        if (dto.KeyValue.ToLower() == "n")
                        {
                            result = base.GetResourceName("FP0024");
                            break;
                        }
                        else if (dto.KeyValue.ToLower() == "y")
                        {
                            result = base.GetResourceName("FP0023");
                            break;
                        }
                        else
                        {
                            result = dto.KeyValue;
                            break;
                        }

                    }
                }
            }
            if (formula == "queryayear")
            {
                foreach (ReportKeyWordsDataDTO dto in keywordsList)
                {
                    if (dto.KeyName.ToLower() == "keyyear")
                    {
                        result = dto.KeyValue;
                        break;
                    }
                }
            }
            return result;
        }

        /// <summary>
        /// 取得当前用户角色
        /// </summary>
        private void GetAccountState()
        {
            // Stores the account type from PageCommon; HasExitRight reads it straight after.
            accountType = PageCommon.GetAccountType();
        }
        #endregion

        protected void RegTask()
        {
            // The lowercased URL is cut from "/formreport/" onward, e.g.
            // "…/FormReport/SearchCreate_Step2_Hander.aspx?x" becomes
            // "/formreport/searchcreate_step2_hander.aspx?x". That path is registered with the
            // mutex service under this request's task id.
            string url = HttpContext.Current.Request.Url.ToString().ToLower();
            int num = url.IndexOf("/formreport/");
            url = url.Substring(num);
            IMutex mutx = ServiceFactory.getService(typeof(IMutex)) as IMutex;
            string functionCode = GetMutxFunctionCode();
            mutx.RegisterFunctionByTask(url, functionCode, taskId);
        }

        public string GetMutxFunctionCode()
        {
            string outInfo = "";
            // Report operations use the template's menu code. `templateId` is set only when data
            // is loaded on the first request, so postbacks look the template up through the report
            // id in PageId, and any failure there uses a fixed code. Other operation types always
            // get a different fixed code.
            if (base.CurrentOperatorType == OperatorType.Report)
            {
                if (templateId.Length > 0)
                {
                    ReportTemplateBasicDTO templateBasicDTO = templateService.GetTemplateBasicByID(new Guid(templateId));
                    outInfo = templateBasicDTO.MenuCode;
                }
                else
                {
                    try
                    {
                        ReportBasicDTO reportBasicDTO = _IReportInterface.GetReportBasicByID(new Guid(PageId));
                        ReportTemplateBasicDTO templateBasicDTO = templateService.GetTemplateBasicByID(new Guid(reportBasicDTO.TemplateId));
                        outInfo = templateBasicDTO.MenuCode;
                    }
                    catch (Exception)
                    {
                        outInfo = "FIR20";
                    }

                }
            }
            else
            {
                outInfo = "FIR01";
            }
            return outInfo;
        }

        #endregion

        protected void btnExecute_Click(object sender, EventArgs e)
        {
            // Page_Load has already rebuilt `urlquery` by the time this handler runs. The id lists
            // are moved into Session, blanked in the URL, and "from=session" makes the next
            // InitParameter read them back.
            Session["allids"] = GetParamValue(urlquery, "allids");
            Session["infoId"] = GetParamValue(urlquery, "infoId");
            urlquery = urlquery.Replace("allids=" + Session["allids"], "allids=");
            urlquery = urlquery.Replace("infoId=" + Session["infoId"], "infoId=");
            if (!urlquery.Contains("&from=session"))
            {
                urlquery += "&from=session";
            }

            Response.Redirect("SearchCreate_Step2_Hander.aspx" + urlquery);

        }
        /// <summary>
        /// Returns the text after "key=" up to the character before the next "&amp;". Example:
        /// "?x=1&amp;allids=a,b&amp;succ=3" with key "allids" gives "a,b". The first occurrence of
        /// the key text is used.
        /// </summary>
        private string GetParamValue(string url, string key)
        {
            if (url.IndexOf(key) == -1)
            {
                return string.Empty;
            }
            int index1 = url.IndexOf(key) + key.Length + 1;
            int index2 = url.IndexOf("&", index1) - 1;
            if (index2 == -1)
            {
                index2 = url.Length;
            }
            string returnString = url.Substring(index1, index2 - index1 + 1);
            return returnString;
        }

        #region Ajax
        [AjaxMethod]
        public string HasSameReport(string templateId, string sessionId)
        {
            //点击保存时，取出之前计算的key
            string existReportIds = "false";
            List<ReportKeyWordsDataDTO> keyList = new List<ReportKeyWordsDataDTO>();
            // Reads the keyword list stored by the calculation under `updateId`; if it is missing,
            // an empty list is used. The KeyProof keyword is left out of the duplicate check. The
            // method returns the string "false" when the service reports no matching report,
            // otherwise a name built from the remaining keywords.
            if (Session[sessionId] != null)
            {
                keyList = (List<ReportKeyWordsDataDTO>)Session[sessionId];
            }

            base.SetKeyList(keyList, templateId);

            //'审核标志'在后台处理，以去掉客户端的处理。
            List<ReportKeyWordsDataDTO> keyList2 = new List<ReportKeyWordsDataDTO>();
            foreach (ReportKeyWordsDataDTO dto in keyList)
            {
                // Keyword names are compared case-insensitively, so "keyproof" is also excluded.
                if (String.Compare(dto.KeyName, "KeyProof", StringComparison.OrdinalIgnoreCase) != 0)
                {
                    keyList2.Add(dto);
                }
            }
            if (_IReportInterface.HasSameReport(templateId, keyList2))
            {
                existReportIds = FormReportCommon.CreateKeyReportName(keyList2);
            }
            return existReportIds;
        }
        [AjaxMethod]
        public string GetSameReportId(string templateId, string sessionId)
        {
            //点击保存时，取出之前计算的key
            List<ReportKeyWordsDataDTO> keyList = new List<ReportKeyWordsDataDTO>();
            if (Session[sessionId] != null)
            {
                keyList = (List<ReportKeyWordsDataDTO>)Session[sessionId];
            }
            base.SetKeyList(keyList, templateId);
            //'审核标志'在后台处理，以去掉客户端的处理。
            List<ReportKeyWordsDataDTO> keyList2 = new List<ReportKeyWordsDataDTO>();
            foreach (ReportKeyWordsDataDTO dto in keyList)
            {
                if (String.Compare(dto.KeyName, "KeyProof", StringComparison.OrdinalIgnoreCase) != 0)
                {
                    keyList2.Add(dto);
                }
            }
            string reportId = "";
            // Built with Add, so two keywords with the same name make this call throw.
            Dictionary<string, ReportKeyWordsDataDTO> dic=new Dictionary<string,ReportKeyWordsDataDTO>();
            foreach (ReportKeyWordsDataDTO dto in keyList2) 
            {
                dic.Add(dto.KeyName, dto);
            }
            ReportTemplateBasicDTO templateDto = templateService.GetTemplateBasicByID(new Guid(templateId));
            base.SetSubSys(templateDto.SubSysId);
            // Parsing and reformatting the id gives the Guid's standard text form in the query
            // condition.
            string templateIdParam = "TemplateId='" + new Guid(templateId).ToString() + "'";
            string keyWhereStr = _IReportInterface.CreateKeyQuery(dic);

            // Only the first matching report id is returned; "" means no match.
            List<ReportBasicDTO> list = _IReportInterface.GetReportBasicByWhere(templateIdParam, keyWhereStr, this.CurrentSubSys);
            if (list.Count > 0)
            {
                reportId = list[0].ReportID;
            }
            return reportId;
        }

        [AjaxMethod]
        public string GetReportId()
        {
            // Issues a new object id for a report the client is about to save.
            return ObjectID.NewObjectID().ToString();
        }

        /// <summary>
        /// 是否有保存或者修改权限
        /// </summary>
        /// <param name="templateId"></param>
        /// <param name="reportId"></param>
        /// <param name="operateType"></param>
        /// <returns></returns>
        [AjaxMethod]
        public bool HasExitRight(string templateId, string reportId, string operateType)
        {
            // Report operations: system accounts always pass. Otherwise the menu code comes from
            // the template id, or from the report's template, or from this page's `templateId`.
            // Missing ids or any exception return false. Design operations use a fixed menu code,
            // prefixed by the subsystem unless it is U9. Access is granted only when the menu's
            // buttons include one named "edit".
            string menuId = "";
            if (string.Compare(operateType, OperatorType.Report.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
            {
                GetAccountState();
                if (this.accountType == FormReportControlerBase.AccountType.SystemAccount)
                {
                    return true;
                }
                try
                {
                    if (templateId.Length > 0)
                    {
                        if (PageCommon.IsGuidValidate(templateId))
                        {
                            ReportTemplateBasicDTO templateDTO = new ReportTemplateBasicDTO();
                            templateDTO = templateService.GetTemplateBasicByID(new Guid(templateId));
                            menuId = templateDTO.MenuCode;
                        }
                    }
                    else if (reportId.Length > 0)
                    {
                        ReportBasicDTO reportDTO = _IReportInterface.GetReportBasicByID(new Guid(reportId));
                        ReportTemplateBasicDTO templateDTO = new ReportTemplateBasicDTO();
                        // If the report's template id is not a valid Guid, the page's own
                        // `templateId` is tried; with neither, an empty template object supplies
                        // the menu code.
                        if (PageCommon.IsGuidValidate(reportDTO.TemplateId))
                        {
                            templateDTO = templateService.GetTemplateBasicByID(new Guid(reportDTO.TemplateId));
                        }
                        else if (PageCommon.IsGuidValidate(this.templateId))
                        {
                            templateDTO = templateService.GetTemplateBasicByID(new Guid(this.templateId));
                        }
                        menuId = templateDTO.MenuCode;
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

            if (string.Compare(operateType, OperatorType.Design.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
            {
                if (PageCommon.IsGuidValidate(templateId))
                {
                    ReportTemplateBasicDTO templateDTO = new ReportTemplateBasicDTO();
                    templateDTO = templateService.GetTemplateBasicByID(new Guid(templateId));
                    // Switches the base page's subsystem and operation type to design before the
                    // menu code is built from `CurrentSubSys`.
                    base.SetSubSys(templateDTO.SubSysId);
                    base.CurrentOperatorType = OperatorType.Design;
                    if (base.CurrentSubSys == ReportSubSysDTO.U9)
                    {
                        menuId = "FIR01";
                    }
                    else
                    {
                        menuId = this.CurrentSubSys + "FIR01";
                    }
                }
            }
            // For operation types other than Report and Design, `menuId` stays "" and the button
            // lookup runs with an empty code.
            List<ToolButtonInfo> buttons = _IOperationService.GetButtons(menuId, 1) as List<ToolButtonInfo>;
            foreach (ToolButtonInfo info in buttons)
            {
                if (string.Compare(info.Name, "edit", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// 查询是否存在指定报表或者模板
        /// </summary>
        /// <param name="reportId"></param>
        /// <returns></returns>
        [AjaxMethod]
        public bool ExistReport(string reportId, string currentOperate)
        {
            // Report operations check for a non-empty report name, and Design operations for a
            // non-empty template name; any other type returns false.
            if (_IReportInterface == null)
            {
                _IReportInterface = ServiceFactory.getService(typeof(IReportInterface)) as IReportInterface;
            }
            if (string.Compare(currentOperate, OperatorType.Report.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
            {
                ReportBasicDTO reportBasicDTO = _IReportInterface.GetReportBasicByID(new Guid(reportId));
                if (reportBasicDTO.ReportName.Length > 0)
                {
                    return true;
                }
                return false;
            }
            else if (string.Compare(currentOperate, OperatorType.Design.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
            {
                ReportTemplateBasicDTO templateDTO = templateService.GetTemplateBasicByID(new Guid(reportId));
                if (templateDTO.TemplateName.Length > 0)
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
        /// 更新报表数据
        /// </summary>
        /// <param name="reportId"></param>
        /// <param name="dataSource"></param>
        /// <param name="cols"></param>
        /// <param name="rows"></param>
        /// <param name="curSheet"></param>
        /// <param name="sheetName"></param>
        /// <param name="updateId"></param>
        /// <returns></returns>
        [AjaxMethod]
        public bool UpdateReportData(string reportId, Object dataSource, int cols, int rows, int curSheet,
        string sheetName, string updateId)
        {
            // Needs the four report objects stored under the "_saveTUFOData_d_" Session keys and
            // returns false if any is missing. The report is created when no stored report with
            // its id exists, otherwise updated. Cell data is then saved, then the formula values
            // cached during calculation. All five save keys are removed at the end on every path
            // past the first check.
            ReportBasicDTO basicDTO = (Session["_saveTUFOData_d_ReportBasicDTO"]) as ReportBasicDTO;
            ReportFormatDTO formatDTO = (Session["_saveTUFOData_d_ReportFormatDTO"]) as ReportFormatDTO;
            List<ReportDataDTO> dataList = (Session["_saveTUFOData_d_dataList"]) as List<ReportDataDTO>;
            List<ReportKeyWordsDataDTO> keyWordsList = (Session["_saveTUFOData_d_keyWordsDataList"]) as List<ReportKeyWordsDataDTO>;
            if (basicDTO == null || formatDTO == null || dataList == null || keyWordsList == null)
            {
                return false;
            }
            IReportInterface _IReportInterface = ServiceFactory.getService(typeof(IReportInterface)) as IReportInterface;
            bool isSucceed = false;
            ReportBasicDTO exsitReportBasicInfo = null;
            //判断是否存在此报表如果不存在，则创建，存在则更新
            if(basicDTO != null && !String.IsNullOrEmpty(basicDTO.ReportID)){
                // The existence check is skipped when the stored report has no id, which leads
                // straight to creation.
                exsitReportBasicInfo = _IReportInterface.GetReportBasicByID(Guid.Parse(basicDTO.ReportID));            
            }            
            if (exsitReportBasicInfo == null || String.IsNullOrEmpty(exsitReportBasicInfo.ReportID))
            {
                //报表不存在，或者重新计算报表后，保存此报表
                isSucceed = _IReportInterface.CreateReport(basicDTO, formatDTO, dataList, keyWordsList, basicDTO.ReportFlag);
            }
            else
            {
                isSucceed = _IReportInterface.UpdateReport(basicDTO, formatDTO, dataList, keyWordsList);
            }
            // Cell data is written only after the report row is saved, and its result becomes the
            // return value.
            if (isSucceed)
            {

                FormReportCommon comm = new FormReportCommon();
                isSucceed = comm.UpdateReportData(reportId, dataSource, cols, rows, curSheet,
                    sheetName, updateId);
            }
            // The Session keys below were written with the template id during calculation, so they
            // are found only when this report belongs to that template.
            string templateId = GetTemplateIdByReportId(reportId);

            Dictionary<string, string> sdtodoFormulaValueDic = new Dictionary<string, string>();
            Dictionary<string, string> sdtodoGetdataFormulaValueDic = new Dictionary<string, string>();
            #region 对ReportFormulaValue表操作
            // When either cached dictionary exists, the formula values go into a ReportModel/Sheet
            // XML for `curSheet`. The result of that save replaces `isSucceed`, so it decides the
            // return value.
            if (this.Session[templateId + "_DetailFormulaValueList"] != null ||
                this.Session[templateId + "_DetailGetdata_Get_FormulaValueList"] != null)
            {
                #region 有值才做
                if (this.Session[templateId + "_DetailFormulaValueList"] != null)
                {
                    sdtodoFormulaValueDic = Session[templateId + "_DetailFormulaValueList"]
                        as Dictionary<string, string>;
                }
                if (this.Session[templateId + "_DetailGetdata_Get_FormulaValueList"] != null)
                {
                    sdtodoGetdataFormulaValueDic = Session[templateId + "_DetailGetdata_Get_FormulaValueList"]
                        as Dictionary<string, string>;
                }

                StringBuilder sb = new StringBuilder();
                sb.Append("<ReportModel>").Append("\r\n");
                sb.Append("<Sheet Index=\"" + curSheet + "\" >" + "\r\n");
                double temp = 0;
                foreach (KeyValuePair<string, string> pairs in sdtodoFormulaValueDic)
                {
                    sb.Append("<FormulaValue Formula=\"" + HttpUtility.HtmlEncode(pairs.Key) + "\" >");
                    if (pairs.Value != "" && pairs.Value != string.Empty)
                    {
                        // Values are rounded to two decimals and written with two places, e.g.
                        // "3.14159" becomes "3.14" and "7" becomes "7.00". A non-numeric value
                        // makes double.Parse throw.
                        temp = System.Math.Round(double.Parse(pairs.Value), 2);//小数位后两位
                    }
                    sb.Append(temp.ToString("0.00"));
                    sb.Append("</FormulaValue>").Append("\r\n");
                }
                foreach (KeyValuePair<string, string> pairs in sdtodoGetdataFormulaValueDic)
                {
                    sb.Append("<FormulaValue Formula=\"" + HttpUtility.HtmlEncode(pairs.Key) + "\" >");
                    if (pairs.Value != "" && pairs.Value != string.Empty)
                    {
                        temp = System.Math.Round(double.Parse(pairs.Value), 2);//小数位后两位
                    }
                    sb.Append(temp.ToString("0.00"));
                    sb.Append("</FormulaValue>").Append("\r\n");
                }
                sb.Append("</Sheet>");
                sb.Append("</ReportModel>");
                string xml = sb.ToString();
                //save report formula value                
                IReportFormulaValue reportFormulaService = ServiceFactory.getService(typeof(IReportFormulaValue)) as IReportFormulaValue; //保存值
                isSucceed = reportFormulaService.UpdateReportFormulaValue(reportId, templateId, xml, curSheet);
                #endregion
            }
            #endregion
            // Removing the save entries means a repeated call without fresh entries returns false
            // at the first check.
            this.Session.Remove("_saveTUFOData_d_ReportBasicDTO");
            this.Session.Remove("_saveTUFOData_d_ReportFormatDTO");
            this.Session.Remove("_saveTUFOData_d_dataList");
            this.Session.Remove("_saveTUFOData_d_keyWordsDataList");
            this.Session.Remove("_saveTUFOData_d_ReportFlag");
            return isSucceed;

        }
        /// <summary>
        /// 检查此报表有无可用检查公式
        /// </summary>
        /// <param name="reportId"></param>
        /// <returns></returns>
        [AjaxMethod]
        public bool HasCheck(string reportId)
        {
            if (_IReportInterface == null)
            {
                _IReportInterface = ServiceFactory.getService(typeof(IReportInterface)) as IReportInterface;
            }
            // Looks up the report, then its template's check formulas; true when at least one
            // exists.
            ReportBasicDTO basicDTO = _IReportInterface.GetReportBasicByID(new Guid(reportId));

            List<ReportFormulaCheckDTO> formulaCheckRuleList = templateService.GetReportCheckFormula(new Guid(basicDTO.TemplateId));
            if (formulaCheckRuleList.Count > 0)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 检查报表
        /// </summary>
        /// <param name="reportId"></param>
        /// <returns></returns>
        [AjaxMethod]
        public string CheckReport(string reportId)
        {
            StringBuilder sb = new StringBuilder();
            if (_IReportInterface == null)
            {
                _IReportInterface = ServiceFactory.getService(typeof(IReportInterface)) as IReportInterface;
            }
            // Each error is followed by "\r\n;" and the final ";" is trimmed. Example: errors "a"
            // and "b" give "a\r\n;b\r\n". No errors give "".
            List<string> errorList =
                _IReportInterface.CheckReportData(new Guid(reportId));
            foreach (string error in errorList)
            {
                sb.Append(error).Append("\r\n;");
            }
            string result = "";
            result = sb.ToString();
            if (result.EndsWith(";"))
            {
                result = result.Substring(0, result.Length - 1);
            }
            return result;
        }
        [AjaxMethod]
        public string GetTemplateIdByReportId(string reportId)
        {
            // Returns "" when the service returns null for the report id.
            ReportBasicDTO dto = _IReportInterface.GetReportBasicByID(new Guid(reportId));
            if (dto != null)
                return dto.TemplateId;
            return "";
        }
        #endregion
}
