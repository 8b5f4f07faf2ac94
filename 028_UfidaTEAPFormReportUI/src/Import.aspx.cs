/*
 * Serves an upload page that imports either a report template or a filled report into the
 * form-report store, and answers the page's AjaxPro calls under the ReportPage namespace.
 * Page_Load reads the query fields, builds the cell-control reset script, turns an uploaded XML
 * file into per-cell script, then loads the accounting periods. A Button1 click then routes the
 * posted file by operator type to the template import or the report import. Both imports do their
 * server work and return JavaScript (importScript, resultJS) that opens the saved data in the cell
 * control and calls back UpdateAll or UpdateReportData. Report imports hand their prepared records
 * to UpdateReportData through Session entries, which that method reads and then removes, so the
 * generated script must run in the same session.
 */
using System;
using System.Data;
using System.Xml;
using System.IO;
using System.Text;
using System.Collections.Generic;
using System.Drawing;
using System.Web;
using System.Web.SessionState;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

using Ufida.T.EAP.UFWeb.UI;
using Ufida.T.SM.Base.UI;
using Ufida.T.EAP.FormReport.UI;
using Ufida.T.EAP.FormReport.DTO;
using Ufida.T.EAP.FormReport.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Data;

using AjaxPro;
using Ufida.T.LANVAVIA.Base;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.SM.FunctionEnableSetting.Interface;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.SM.AccountOption.DTO;
using System.Collections;
using System.Drawing.Imaging;
using Ufida.T.SM.DTO;
using Ufida.T.SM.Interface;
using Ufida.T.SM.FunctionEnableSetting.DTO;
using Ufida.T.SM.PeriodSetting.DTO;
using Ufida.T.SM.PeriodSetting.Interface;
using System.Linq;
using System.Collections.Generic;
using Ufida.T.SM.DBServerOperator.Util ;
namespace Ufida.T.EAP.FormReport.UI
{
    [AjaxNamespace("ReportPage")]
    public partial class FormReport_Import : FormReportControlerBase
    {
        #region "变量"

        #region"公共变量"

        /// <summary>
        /// Value of the TypeId query parameter, read in InitForm. Template imports store it as
        /// TypeID, and report imports store it as TemplateId and parse it as a Guid there. A
        /// non-GUID value makes that parse throw, which ends in the FP0126 alert.
        /// </summary>
        protected string templateTypeId = "";
        protected string pageTitle = "";
        /// <summary>
        /// Query value chosen by the client. importexcel, importxml and importcll are compared
        /// after ToLower. It decides which upload row is shown, whether SetXml parses the upload,
        /// and whether ImportReportData stops early.
        /// </summary>
        protected string opFlag = "";                                
        protected string cellName = PageCommon.GetCellName();                         
        /// <summary>
        /// A new id on each request. It goes into the generated scripts as the last argument of
        /// ReportPage.UpdateReportData and as the sessionId query value sent to Upload.aspx.
        /// </summary>
        protected string UpdateId = ObjectID.NewObjectID().ToString(); 
        protected string companyName = "";                                      
        /// <summary>
        /// Replaced by the DataTable from periodService.GetYears in InitSystemInfo when that call
        /// returns one; otherwise it stays an empty table.
        /// </summary>
        protected DataTable YearTable = new DataTable();//会计年列表对象                   
        protected DataTable MonthTable = new DataTable();//会计月列表对象   
        protected List<PeriodDTO> MonthDtoList = new List<PeriodDTO>();
        /// <summary>
        /// Inline style string set in InitForm: display:block for report data so the period pickers
        /// show, display:none for templates.
        /// </summary>
        protected string showPeriod = "display:none";           
        /// <summary>
        /// Stays -1 until InitSystemInfo fills it from the enable year. It is raised to the account
        /// start year when it is not later than that year.
        /// </summary>
        protected int enableYear = -1;    //会计年                      
        protected int enableMonth = -1;    //会计月                 

        /// <summary>
        /// Service handles are resolved once per page instance when the field initializers run.
        /// _IReportInterface and reportService both resolve IReportInterface and are used by
        /// different methods; ExistReport and HasSameReport resolve theirs again if it is null.
        /// </summary>
        private IReportInterface _IReportInterface = ServiceFactory.getService(typeof(IReportInterface)) as IReportInterface;
        private ITemplateInterface templateService = ServiceFactory.getService(typeof(ITemplateInterface)) as ITemplateInterface;
        protected IPeriodService periodService = ServiceFactory.getService(typeof(IPeriodService)) as IPeriodService;
        private IKeyWords keyWordsService = ServiceFactory.getService(typeof(IKeyWords)) as IKeyWords;
        private Ufida.T.EAP.CommonInterface.SystemManagement.IAccount _IAccount = ServiceFactory.getService(typeof(Ufida.T.EAP.CommonInterface.SystemManagement.IAccount)) as Ufida.T.EAP.CommonInterface.SystemManagement.IAccount;
        private IReportInterface reportService = ServiceFactory.getService(typeof(IReportInterface)) as IReportInterface;
        protected IFunctionEnable functionEnableService = ServiceFactory.getService(typeof(IFunctionEnable)) as IFunctionEnable;
        protected IAccountOptionService accountOptionService = ServiceFactory.getService(typeof(IAccountOptionService)) as IAccountOptionService;
        /// <summary>
        /// Filled by GetAccountYear. Its CurrentYear and CurrentPeriod replace the enable year and
        /// month whenever the enable year is not later than CurrentYear.
        /// </summary>
        protected PeriodDTO startPeriod = new PeriodDTO();  //建账日期存msSQL
        #endregion

        #region "单据Id/样式"

        /// <summary>
        /// Attribute strings written into the page markup: an empty value leaves the element shown,
        /// and style="display:none" hides it. InitForm sets the Excel and XML ones from opFlag.
        /// </summary>
        protected string IsShowCll = "";
        protected string IsShowExcel = "";
        protected string IsShowXml = "";
        protected string infoId = "";
        #endregion

        #region"Js变量"

        /// <summary>
        /// Set by SetXml to the uploaded text decoded as gb2312, then rewritten with lower-cased
        /// tags before parsing.
        /// </summary>
        protected string xml = "";                                  //xml脚本数据
        /// <summary>
        /// Built by CreateScript before SetXml runs. SetXml starts its own script with it, so the
        /// obj variable it declares, and _formulaText in report-data mode, are in scope for the
        /// cell script that follows.
        /// </summary>
        protected string clientScript = "";                         //客户端脚本
        /// <summary>
        /// Script produced by SetXml for an XML import; it stays empty when no XML was imported or
        /// the total node lacks rows.
        /// </summary>
        protected string resultJS = "";
        /// <summary>
        /// Script produced by ImportTemplate or ImportReportData after a Button1 click. InitForm
        /// empties it on every load.
        /// </summary>
        protected string importScript = "";
        /// <summary>
        /// Default period offered to the user, set in InitSystemInfo. It comes from the login date,
        /// or from the enable year and month when the login year is before the enable year.
        /// </summary>
        protected string curMonth = "";
        protected string curYear = "";

        #endregion

        #endregion

        #region"公共方法"

        /// <summary>
        /// Page_Load 
        /// </summary> 
        protected void Page_Load(object sender, EventArgs e)
        {
            // Order matters here. InitForm sets templateTypeId and opFlag, which CreateScript and
            // SetXml use. CreateScript fills clientScript, which SetXml copies to the front of its
            // script. GetAccountYear must run before InitSystemInfo because that method compares
            // against startPeriod.
            InitForm();
            CreateScript();
            this.SetXml();
            // Zero minutes of client caching, so every request renders freshly built scripts
            // rather than a cached page.
            Response.Expires = 0;
            GetAccountYear();
            InitSystemInfo();
        }

        /// <summary>
        /// InitForm   
        /// </summary> 
        protected override void InitForm()
        {
            this.cellName = PageCommon.GetCellName();
            // The null test does not return, so the lines below still run after HandleException
            // comes back.
            if (this.CurrentUser == null)
            {
                base.HandleException();
            }
            this.templateTypeId = HttpGetter.GetString("TypeId");
            this.opFlag = HttpGetter.GetString("opFlag");
            Label1.ForeColor = Color.Red;
            Button1.Text = GetResourceName("FPCommon11");
            // Template operations hide the period pickers and take the FPTitle023 title. Every
            // other operator type, report data included, shows them and takes FPTitle036.
            if (this.CurrentOperatorType == OperatorType.Template)
            {
                this.showPeriod = "display:none";
                pageTitle = GetResourceName("FPTitle023");
            }
            else
            {
                pageTitle = GetResourceName("FPTitle036");
                this.showPeriod = "display:block";
            }
            try
            {
                // Registers the page class with AjaxPro so generated scripts can call its
                // [AjaxMethod] members as ReportPage.UpdateAll, ReportPage.UpdateReportData,
                // ReportPage.ExistReport and the rest. A failure goes to the shared exception
                // handler and the load continues.
                AjaxPro.Utility.RegisterTypeForAjax(typeof(FormReport_Import));
            }
            catch (System.Exception ex)
            {
                Ufida.T.LANVAVIA.Base.ExceptionHandler.ExceptionHandlerFactory.GetExceptionHandler(ex).Handle(this.Page);
            }
            infoId = ObjectID.NewObjectID().ToString();
            // ToLower makes the flag test case-insensitive, so ImportExcel matches as well.
            // importexcel hides only the XML row and importxml only the Excel row. Any other flag,
            // importcll or empty included, hides both.
            if (this.opFlag.ToLower() == "importexcel")  //导入excel
            {
                this.IsShowXml = "style=\"display:none\"";
            }
            else if (this.opFlag.ToLower() == "importxml")  //导入XML
            {
                this.IsShowExcel = "style=\"display:none\"";
            }
            else
            {
                this.IsShowXml = "style=\"display:none\"";
                this.IsShowExcel = "style=\"display:none\"";
            }

            // Cleared on every load so a script from an earlier import is not rendered again.
            // ImportTemplate or ImportReportData refill it when Button1 is clicked.
            this.importScript = "";
        }

        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
        }

        /// <summary>
        /// ToUpload 
        /// </summary> 
        private void ToUpload()
        {
            // The name is lower-cased before the extension test, so REPORT.ZIP passes. Report data
            // accepts .xml, .xls, .cll and .zip. Any other upload returns with no script, so
            // importScript stays empty and no message appears.
            if (this.CurrentOperatorType == OperatorType.ReportData)
            {
                if (!UploadTemplate.FileName.ToLower().EndsWith(".xml"))
                {
                    if (!UploadTemplate.FileName.ToLower().EndsWith(".xls"))
                    {
                        if (!UploadTemplate.FileName.ToLower().EndsWith(".cll"))
                        {
                            if (!UploadTemplate.FileName.ToLower().EndsWith(".zip"))
                            {
                                return;
                            }
                        }
                    }
                }
                ImportReportData();
            }
            // Template operations accept only .cll and .zip uploads. The two blocks test different
            // operator types, so at most one import runs per click.
            if (this.CurrentOperatorType == OperatorType.Template)//导入模板数据
            {
                if (!UploadTemplate.FileName.ToLower().EndsWith(".cll"))
                {
                    if (!UploadTemplate.FileName.ToLower().EndsWith(".zip"))
                    {
                        return;
                    }
                }
                ImportTemplate();
            }

        }

        #region  导入模板数据
        #region 根据cell格式数据来导入模板数据

        /// <summary>
        /// 导入模板数据 
        /// </summary> 
        /// <param name="templateId">模版Id</param>
        /// <param name="fileName">文件名称</param>
        /// <param name="templateTypeId">模版类Id</param>
        /// <param name="sheets">sheet的个数</param>
        private bool ImportCellData(string templateId, string fileName, string templateTypeId, Int32 sheets, Byte[] bt)
        {
            // Builds and saves a template from raw cell-file bytes: one basic record named after
            // the file, one model and one formula record per sheet, and a format record that
            // carries the bytes.
            List<ReportTemplateModelDTO> tempReportModelList = new List<ReportTemplateModelDTO>();
            List<ReportTemplateFormulasDTO> tempReportFormulaList = new List<ReportTemplateFormulasDTO>();
            ITemplateInterface templateService = ServiceFactory.getService(typeof(ITemplateInterface)) as ITemplateInterface;         
            // Drops the extension for the template name, so Budget.cll becomes Budget. A name that
            // starts with the dot, such as .cll, has pos 0 and keeps its extension; a name without
            // a dot stays as it is.
            Int32 pos = fileName.LastIndexOf('.');
            if (pos > 0)
            {
                fileName = fileName.Substring(0, pos);
            }
            // The sheets argument is overridden, so exactly one model and one formula record are
            // built whatever the caller passes.
            sheets = 1;
            //针对每个sheet设置其模型、公式

            ReportTemplateBasicDTO tempRTBasic = new ReportTemplateBasicDTO();
            ReportTemplateModelDTO tempRTModel = new ReportTemplateModelDTO();
            ReportTemplateFormulasDTO tempRTFormulas = new ReportTemplateFormulasDTO();
            ReportTemplateFormatDTO tempRTFormat = new ReportTemplateFormatDTO();

            string formulaText = "";
            string styleText = "";
            //模板基本属性
            tempRTBasic.CopyFrom = "";
            tempRTBasic.CreateTime = this.CurrentUser.LoginDate;
            tempRTBasic.Creator = this.CurrentUser.PersonName;
            tempRTBasic.InSubSys = 1;
            tempRTBasic.TemplateFlag = TemplateFlagDTO.Custom;
            tempRTBasic.TemplateID = templateId;
            tempRTBasic.TemplateName = fileName;
            tempRTBasic.TypeID = templateTypeId;
            // UpdateDate is DateTime.MaxValue and UpdateID reuses the template id, as in the zip
            // import below.
            tempRTBasic.UpdateDate = DateTime.MaxValue;
            tempRTBasic.Updater = "";
            tempRTBasic.UpdateID = templateId;
            tempRTBasic.SubSysId = this.CurrentSubSys.ToString();
            //模型、公式
            for (int nSheet = 0; nSheet < sheets; nSheet++)
            {
                tempRTModel = new ReportTemplateModelDTO();
                tempRTModel.TemplateID = templateId;
                // Rows, Cols, style and sheet name are fixed values and are not read from the
                // uploaded bytes, which reach storage only through the format record.
                tempRTModel.Rows = 50;
                tempRTModel.Cols = 30;
                tempRTModel.Sheet = nSheet;
                tempRTModel.TemplateStyle = styleText;
                tempRTModel.UpdateID = templateId;
                tempRTModel.SheetName = "";
                tempReportModelList.Add(tempRTModel);

                tempRTFormulas.Sheet = nSheet;
                tempRTFormulas.SheetName = "";
                tempRTFormulas.TemplateID = templateId;
                tempRTFormulas.UpdateID = templateId;
                tempRTFormulas.FormulaText = formulaText;
                tempReportFormulaList.Add(tempRTFormulas);
            }
            //格式
            tempRTFormat.TemplateID = templateId;
            tempRTFormat.TemplateData = bt;
            tempRTFormat.UpdateID = templateId;
            //保存
            bool isImport = templateService.ImportTemplate(tempRTBasic, tempReportModelList, tempRTFormat, TemplateFlagDTO.Custom);
            if (isImport)
            {
                isImport = templateService.CreateTemplateFormulas(tempReportFormulaList);
            }
            return isImport;

        }
        #endregion

        #region 已ZIP压缩包方式
        /// <summary>
        /// 导入模板数据 
        /// </summary> 
        /// <param name="templateId">模版Id</param>
        /// <param name="fileName">文件名称</param>
        /// <param name="templateTypeId">模版类Id</param>
        /// <param name="sheets">sheet的个数</param>
        private bool ImportZipData(string templateId, string fileName, string templateTypeId, Int32 sheets)
        {
            // Imports a template from a zip that holds a KeyWords.xml descriptor and a cell file.
            // The archive is saved and expanded under templeFileRoot. The descriptor names the
            // cell file and lists keywords, and the cell bytes are saved as in ImportCellData,
            // followed by the keywords. Only the upload's file-name part is kept, so a client path
            // such as C:\in\t.zip is saved as templeFileRoot\t.zip.
            string filePath = templeFileRoot + "\\" + Path.GetFileName(fileName);
            Int32 pos = filePath.LastIndexOf('.');

            string directory = templeFileRoot + "\\";

            string cllFileName = string.Empty;
            UploadTemplate.SaveAs(filePath);
            bool importFlag = false;

            FileStream fileStream = null;
            XmlDocument xmlDoc = new XmlDocument();
            // With no resolver, external DTDs and entities referenced by KeyWords.xml are not
            // fetched when it loads.
            xmlDoc.XmlResolver = null;
            try
            {
                // 解压文件
                DataFileHelper dataFileHelper = new DataFileHelper();
                // importFlag takes the decompression result first. If a KeyWords.xml is found in
                // the folder, importFlag is set to true regardless, and the stream parsed below is
                // opened.
                importFlag = dataFileHelper.DecompressionWithoutDel(filePath, directory);
                if (File.Exists(directory + "KeyWords.xml"))
                {
                    fileStream = new FileStream(directory + "KeyWords.xml", FileMode.Open);
                    importFlag = true;
                }


            }
            catch (IOException ex)
            {
                // On an IOException the stream is closed, the saved zip is removed and the import
                // counts as failed. XML errors are handled separately around the parsing below.
                if (fileStream != null) { fileStream.Close(); }
                if (File.Exists(filePath)) { File.Delete(filePath); }
                importFlag = false;
            }

            if (importFlag)
            {
                try
                {
                    xmlDoc.Load(fileStream);

                    XmlElement root = xmlDoc.DocumentElement;
                    // The DataFile element's FileName attribute names the cell file, relative to
                    // the expansion folder, whose bytes become the template.
                    XmlNode nodeDataFile = root.SelectSingleNode("DataFile");
                    cllFileName = nodeDataFile.Attributes["FileName"].Value;

                    #region "判断产品版本号（是否进行升级）"
                    XmlNode versionNode = root.SelectSingleNode("ProductVersion");
                    if (versionNode != null)
                    {
                        string fileVersion = versionNode.Attributes["Value"].Value;
                        ICompileInfo IService = ServiceFactory.getService(typeof(ICompileInfo)) as ICompileInfo;
                        string productVersion = IService.GetCompileInfo().ProductVersion;
                        int compareReast = string.Compare(fileVersion, productVersion, true);
                    }

                    #endregion
                    // The descriptor stream is closed before KeyWords.xml is deleted, because an
                    // open FileStream keeps the file from being deleted.
                    if (null != fileStream)
                    {
                        fileStream.Close();
                        fileStream.Dispose();
                    }

                    File.Delete(directory + "KeyWords.xml");

                    string cllFilePath = directory + cllFileName;
                    // The cell path comes from the archive's descriptor, so it is resolved and
                    // must lie strictly inside the expansion folder. A name such as ..\x.cll
                    // resolves outside it; the saved zip is then deleted and the import returns
                    // false.
                    if (!IsPathInFolder(directory, cllFilePath))
                    {
                        File.Delete(filePath);
                        return false;
                    }

                    XmlNodeList xnList = root.SelectNodes("KeyItem");
                    List<ReportKeyWordsDataDTO> keyWordsList = GetKeyWords(xnList, templateId);
                    // The cell bytes are read into memory before the zip and the cell file are
                    // deleted, so the rest of the import works only from bt.
                    byte[] bt = File.ReadAllBytes(cllFilePath);

                    File.Delete(filePath);
                    //删掉cll文件
                    File.Delete(cllFilePath);
                    List<ReportTemplateModelDTO> tempReportModelList = new List<ReportTemplateModelDTO>();
                    List<ReportTemplateFormulasDTO> tempReportFormulaList = new List<ReportTemplateFormulasDTO>();
                    ITemplateInterface templateService = ServiceFactory.getService(typeof(ITemplateInterface)) as ITemplateInterface;

                    // The template name is the cell file's name without its extension, so
                    // Profit.cll gives Profit. ImportCellData uses the upload's own name instead.
                    pos = cllFileName.LastIndexOf('.');
                    if (pos > 0)
                    {
                        cllFileName = cllFileName.Substring(0, pos);
                    }
                    sheets = 1;
                    //针对每个sheet设置其模型、公式

                    ReportTemplateBasicDTO tempRTBasic = new ReportTemplateBasicDTO();
                    ReportTemplateModelDTO tempRTModel = new ReportTemplateModelDTO();
                    ReportTemplateFormulasDTO tempRTFormulas = new ReportTemplateFormulasDTO();
                    ReportTemplateFormatDTO tempRTFormat = new ReportTemplateFormatDTO();

                    string formulaText = "";
                    string styleText = "";
                    //模板基本属性
                    tempRTBasic.CopyFrom = "";
                    tempRTBasic.CreateTime = this.CurrentUser.LoginDate;
                    tempRTBasic.Creator = this.CurrentUser.PersonName;
                    tempRTBasic.InSubSys = 1;
                    tempRTBasic.TemplateFlag = TemplateFlagDTO.Custom;
                    tempRTBasic.TemplateID = templateId;
                    tempRTBasic.TemplateName = cllFileName;
                    tempRTBasic.TypeID = templateTypeId;
                    tempRTBasic.UpdateDate = DateTime.MaxValue;
                    tempRTBasic.Updater = "";
                    tempRTBasic.UpdateID = templateId;
                    tempRTBasic.SubSysId = this.CurrentSubSys.ToString();
                    //模型、公式
                    for (int nSheet = 0; nSheet < sheets; nSheet++)
                    {
                        tempRTModel = new ReportTemplateModelDTO();
                        tempRTModel.TemplateID = templateId;
                        tempRTModel.Rows = 50;
                        tempRTModel.Cols = 30;
                        tempRTModel.Sheet = nSheet;
                        tempRTModel.TemplateStyle = styleText;
                        tempRTModel.UpdateID = templateId;
                        tempRTModel.SheetName = "";
                        tempReportModelList.Add(tempRTModel);

                        tempRTFormulas.Sheet = nSheet;
                        tempRTFormulas.SheetName = "";
                        tempRTFormulas.TemplateID = templateId;
                        tempRTFormulas.UpdateID = templateId;
                        tempRTFormulas.FormulaText = formulaText;
                        tempReportFormulaList.Add(tempRTFormulas);
                    }
                    //格式
                    tempRTFormat.TemplateID = templateId;
                    tempRTFormat.TemplateData = bt;
                    tempRTFormat.UpdateID = templateId;
                    //保存
                    importFlag = templateService.ImportTemplate(tempRTBasic, tempReportModelList, tempRTFormat, TemplateFlagDTO.Custom);
                    if (importFlag)
                    {
                        importFlag = templateService.CreateTemplateFormulas(tempReportFormulaList);
                        if (keyWordsList.Count > 0)
                        {
                            importFlag = keyWordsService.CreateTemplateKeyWords(keyWordsList);
                        }
                    }
                }
                catch (XmlException ex)
                {
                    importFlag = false;
                }
            }

            return importFlag;

        }
        #endregion

        /// <summary>
        /// Both paths are made absolute, and the folder gets a trailing separator. The file must
        /// start with that folder case-insensitively and be longer than it. Folder C:\t with path
        /// C:\t\a.cll gives root C:\t\ and true. C:\t\..\a.cll resolves to C:\a.cll and gives
        /// false, and the separator keeps C:\tx\a.cll from matching. The folder itself gives false
        /// because it is not longer than root.
        /// </summary>
        private static bool IsPathInFolder(string folder, string path)
        {
            string root = Path.GetFullPath(folder);
            if (!root.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                root += Path.DirectorySeparatorChar;
            }
            string full = Path.GetFullPath(path);
            return full.Length > root.Length && full.StartsWith(root, StringComparison.OrdinalIgnoreCase);
        }

        #region 获取关键字

        /// <summary>
        /// Turns KeyItem nodes into general-type keywords tied to templateId, skipping nodes with
        /// no Name attribute. SortId counts only the kept nodes, so a run of Name, no Name, Name
        /// gives SortIds 1 and 2. Names are trimmed, and the list is empty when no node qualifies.
        /// </summary>
        private List<ReportKeyWordsDataDTO> GetKeyWords(XmlNodeList nodeList, string templateId)
        {
            ReportKeyWordsDataDTO key = new ReportKeyWordsDataDTO();
            List<ReportKeyWordsDataDTO> keyList = new List<ReportKeyWordsDataDTO>();
            int i = 1;
            foreach (XmlNode xn in nodeList)
            {
                key = new ReportKeyWordsDataDTO();
                if (xn.Attributes["Name"] != null)
                {
                    key.KeyName = xn.Attributes["Name"].Value.Trim();
                    key.KeyDataType = ReportKeyWordsDataTypeDTO.General;
                    key.ID = templateId;
                    key.SortId = i;
                    i = i + 1;
                    keyList.Add(key);
                }
            }
            return keyList;
        }
        #endregion

        #region 压缩文件应用方式


        /// <summary>
        /// 导入模板数据 
        /// </summary>
        private void ImportTemplate()
        {
            // Runs the template import and builds importScript. On success the script opens the
            // new template in the cell control through InvokeData.ashx, collects formulas and the
            // model with StructFormulaAndModel, and saves them through ReportPage.UpdateAll under
            // the same id. On failure it shows FP0126.
            string templeteId = ObjectID.NewObjectID().ToString();
            StringBuilder str = new StringBuilder();
            str.Append(" <script language=\"javascript\" type=\"text/javascript\">");
            string fileName = UploadTemplate.FileName;
            int sheets = 0;  //没用到，为怕函数名改动 ，先填为0
            bool importFlag = false;
            byte[] bt = this.UploadTemplate.FileBytes;
            try
            {
                // A file of zero or one byte skips the import; the script then holds only its
                // tags, so no message appears.
                if (bt.Length > 1)
                {
                    try
                    {
                        // .cll uploads go to ImportCellData with the uploaded bytes. Everything
                        // else goes to ImportZipData, which saves and reads the posted file
                        // itself.
                        if (fileName.EndsWith(".cll"))
                        {
                            importFlag = this.ImportCellData(templeteId, fileName, this.templateTypeId, sheets, bt);
                        }
                        else
                        {
                            importFlag = this.ImportZipData(templeteId, fileName, this.templateTypeId, sheets);
                        }                    
                        str.Append("function ImportTemplate()");
                        str.Append("{ ");
                        if (importFlag == true)
                        {
                            string createCell = "var objCell = document.getElementById(\"" + PageCommon.GetCellName() + "\");";
                            str.Append(createCell);
                            CellScriptCreator scriptCreator = new CellScriptCreator("objCell");
                            string cellLogin = scriptCreator.Login();//登陆到单元控件                        
                            str.Append(cellLogin);

                            string cellOpenFile = "objCell.OpenFile(\"InvokeData.ashx?ID=" + templeteId + "&" + OperateTypeParaName + "=" + OperatorType.Template.ToString() + "\",\"\");";
                            // Rows and Cols are sheet 0's counts minus one; for example, 51
                            // reported rows pass 50 to UpdateAll.
                            cellOpenFile += "var Rows=objCell.GetRows(0)-1;var Cols=objCell.GetCols(0)-1;";
                            str.Append(cellOpenFile);

                            str.Append("var result = StructFormulaAndModel();");
                            // UpdateAll receives the template id twice, as templateId and as
                            // theUpdateId. On true, returnValue is set to the string true.
                            str.Append("flag = ReportPage.UpdateAll(\"" + templeteId + "\", result, Cols, Rows, 0, \"" + templeteId + "\").value;");
                            str.Append("if(flag==true){");
                            str.Append("Talert(LANVAVIAGetResouce(\"FormReport\",\"FP0125\"),5);");
                            str.Append(" returnValue=\"true\";");
                            str.Append(" }else{Talert(LANVAVIAGetResouce(\"FormReport\",\"FP0126\"),5);}");
                        }
                        else
                        {
                            str.Append("Talert(LANVAVIAGetResouce(\"FormReport\",\"FP0126\"),5);");
                        }
                        str.Append("}");
                        // The generated function runs at once if the document has finished
                        // loading. Otherwise it runs from onreadystatechange once readyState
                        // reaches complete, so the cell control exists before it is used.
                        str.Append("if (document.readyState==\"complete\")");
                        str.Append("{");
                        str.Append("ImportTemplate();");
                        str.Append("}");
                        str.Append("else");
                        str.Append("{");
                        str.Append("document.onreadystatechange = function()");
                        str.Append("{");
                        str.Append(" if (document.readyState == \"complete\")");
                        str.Append("{");
                        str.Append("ImportTemplate();");
                        str.Append("}");
                        str.Append("}");
                        str.Append("}");
                    }
                    catch (BusinessException e)
                    {
                        // A BusinessException shows its own message, with CRLF breaks turned into
                        // <br/>. Any other failure here shows FP0126, and a failure outside this
                        // inner block shows FP0127.
                        str.AppendFormat("Talert(\"{0}\",5);", e.Message.Replace("\r\n", "<br/>"));
                    }
                    catch (Exception e)
                    {
                        str.Append("Talert(LANVAVIAGetResouce(\"FormReport\",\"FP0126\"),5);");
                    }
                }
            }
            catch (Exception)
            {
                str.Append("Talert(LANVAVIAGetResouce(\"FormReport\",\"FP0127\"),5);");
            }
            str.Append(" </script>");
            this.importScript = str.ToString();
        }
        #endregion
        #endregion

        #region  导入单据数据

        /// <summary>
        /// 导入单据数据
        /// </summary> 
        private void ImportReportData()
        {

            // Prepares a report from the uploaded file. It builds year, month and department
            // keywords from the posted fields and reuses the id and basic record of an existing
            // report with the same keys. It then stores the report records in Session and emits
            // importScript, which opens the data in the cell control and calls
            // ReportPage.UpdateReportData to do the save.
            IReportInterface reportService = ServiceFactory.getService(typeof(IReportInterface)) as IReportInterface;
            string reportId = ObjectID.NewObjectID().ToString();
            StringBuilder str = new StringBuilder();
            str.Append(" <script language=\"javascript\" type=\"text/javascript\">");
            string fileName = UploadTemplate.FileName;
            string filePath = UploadTemplate.PostedFile.FileName;
            string directory = string.Concat(
                this.templeFileRoot, "\\", ObjectID.NewObjectID().ToString()
                );

            #region "年、月、部门"
            // Empty posted values are kept as they are in keyDataList. HasSameReport fills in the
            // login year, the login period and the company name only for its own check.
            string year = HttpGetter.GetString("year", HttpGetter.HttpMethod.Post);
            string month = HttpGetter.GetString("month", HttpGetter.HttpMethod.Post);
            string deptName = HttpGetter.GetString("deptname", HttpGetter.HttpMethod.Post);
            #region "生成关键字"
            List<ReportKeyWordsDataDTO> keyDataList = new List<ReportKeyWordsDataDTO>();
            ReportKeyWordsDataDTO tempKey = new ReportKeyWordsDataDTO();
            tempKey.KeyName = "KeyYear";
            tempKey.KeyValue = year;
            tempKey.KeyDataType = ReportKeyWordsDataTypeDTO.KeyVariable;
            keyDataList.Add(tempKey);
            tempKey = new ReportKeyWordsDataDTO();
            tempKey.KeyName = "KeyMonth";
            tempKey.KeyValue = month;
            tempKey.KeyDataType = ReportKeyWordsDataTypeDTO.KeyVariable;
            keyDataList.Add(tempKey);
            tempKey = new ReportKeyWordsDataDTO();
            tempKey.KeyName = "KeyDeptName";
            tempKey.KeyValue = deptName;
            tempKey.KeyDataType = ReportKeyWordsDataTypeDTO.KeyVariable;
            keyDataList.Add(tempKey);

            SetKeyList(keyDataList, templateTypeId);
            #endregion

            ReportBasicDTO reportBasic = new ReportBasicDTO();
            #region"查询同名单据"
            // HasSameReport returns the string false when no match exists and a report name
            // otherwise. On a match, the existing report's id and basic record are reused, so
            // UpdateReportData later updates that report instead of creating a new one.
            if (HasSameReport(templateTypeId, year, month, deptName) != "false")
            {
                // Keywords are keyed by name for CreateKeyQuery; Dictionary.Add throws
                // ArgumentException if two keywords share a KeyName.
                Dictionary<string, ReportKeyWordsDataDTO> keyList = new Dictionary<string, ReportKeyWordsDataDTO>();
                foreach (ReportKeyWordsDataDTO datakey in keyDataList)
                {
                    keyList.Add(datakey.KeyName, datakey);
                }
                // Single quotes in the template id are doubled inside the filter literal, so a'b
                // becomes TemplateId='a''b'. A null id yields TemplateId=''.
                string reportFilter = "TemplateId='" + (templateTypeId ?? "").Replace("'", "''") + "'";
                string wherestring = reportService.CreateKeyQuery(keyList);
                List<ReportBasicDTO> reportBasicList = reportService.GetReportBasicByWhere(reportFilter, wherestring, this.CurrentSubSys);
                if (reportBasicList.Count > 0)
                {
                    reportId = reportBasicList[0].ReportID;
                    reportBasic = reportBasicList[0];
                }
            }
            #endregion
            #endregion

            Stream fileStream = this.UploadTemplate.FileContent;

            // For importexcel the method ends here, leaving importScript empty as InitForm set it;
            // only the keyword setup and the duplicate lookup above have run.
            if (opFlag.ToLower() == "importexcel")
            {
                return;

            }

            byte[] bt = this.UploadTemplate.FileBytes;
            bool IsZip = fileName.EndsWith(".zip");
            // For a zip only the first entry is used: its name replaces fileName and its bytes
            // replace bt. Later entries are not read.
            if (IsZip)
            {
                ICSharpCode.SharpZipLib.Zip.ZipInputStream s = new ICSharpCode.SharpZipLib.Zip.ZipInputStream(UploadTemplate.PostedFile.InputStream);
                ICSharpCode.SharpZipLib.Zip.ZipEntry theEntry = null;

                while ((theEntry = s.GetNextEntry()) != null)
                {
                    fileName = theEntry.Name;
                    bt = new byte[s.Length];
                    s.Read(bt, 0, bt.Length);
                    break;
                }
            }
            // With importcll, a zip whose first entry is not a .cll file, compared
            // case-insensitively, stops the import with the FP0104 alert.
            if (IsZip && opFlag.ToLower() == "importcll" && !fileName.EndsWith(".cll", StringComparison.CurrentCultureIgnoreCase))
            {
                this.importScript = "<script language=\"javascript\" type=\"text/javascript\">Talert(LANVAVIAGetResouce(\"FormReport\",\"FP0104\"),5);</script>";
                return;

            }

            ReportTemplateModelDTO tempRTModel = new ReportTemplateModelDTO();
            bool importFlag = true;

            // The report name is the file name without its extension, so Sales.cll gives Sales. An
            // empty name falls back to FormReport.
            int pos = fileName.LastIndexOf('.');
            if (pos > 0)
            {
                fileName = fileName.Substring(0, pos);
            }
            if (fileName.Length < 1)
            {
                fileName = "FormReport";
            }
            try
            {

                string transferData = "";

                int sheets = 1;
                #region"TUFO数据存储"

                if (importFlag)
                {
                    ReportTemplateBasicDTO tempBasicTemplate = new ReportTemplateBasicDTO();
                    // The template is looked up by templateTypeId to copy its SubSysId onto the
                    // report. new Guid throws FormatException on a non-GUID id, and the outer
                    // catch turns that into the FP0126 alert.
                    tempBasicTemplate = templateService.GetTemplateBasicByID(new System.Guid(templateTypeId));
                    reportBasic.CreateDate = this.CurrentUser.LoginDate;
                    reportBasic.Createor = this.CurrentUser.PersonName;
                    reportBasic.Memo = "";
                    reportBasic.ReportFlag = ReportFlagDTO.Custom;
                    reportBasic.ReportID = reportId;
                    reportBasic.ReportName = fileName;
                    reportBasic.SubSysId = tempBasicTemplate.SubSysId;
                    reportBasic.TemplateId = templateTypeId;
                    reportBasic.TypeID = "";
                    reportBasic.UpdateDate = DateTime.MaxValue;
                    reportBasic.Updater = this.CurrentUser.PersonName;
                    reportBasic.UpdateID = reportId;
                    //数据
                    if (bt.Length > 1)
                    {
                        // Reached only when the content has more than one byte. Otherwise the
                        // script holds only its tags and no message is shown.
                        try
                        {
                            #region"数据"
                            ReportDataDTO tempReportData = null;
                            List<ReportDataDTO> tempReportDataList = new List<ReportDataDTO>();
                            // sheets is 1, so one data record is built, with empty ReportData and
                            // fixed sizes of 50 columns and 30 rows. The file bytes go into the
                            // format record below.
                            for (int nSheet = 0; nSheet < sheets; nSheet++)
                            {
                                tempReportData = new ReportDataDTO();
                                tempReportData.ReportData = transferData;
                                tempReportData.ReportID = reportId;
                                tempReportData.TemplateChanged = TemplateChangeFlagDTO.Unchanged;
                                tempReportData.TemplateId = templateTypeId;
                                tempReportData.UpdateID = reportId;
                                tempReportData.Cols = 50;
                                tempReportData.Rows = 30;

                                tempReportDataList.Add(tempReportData);

                            }
                            #endregion
                            #region"格式"

                            ReportFormatDTO tempReportFormat = new ReportFormatDTO();
                            tempReportFormat.FormatData = bt;
                            tempReportFormat.ReportID = reportId;
                            tempReportFormat.UpdateID = reportId;
                            #endregion

                            #region"关键字"

                            // Each keyword is bound to reportId here, after the duplicate lookup
                            // may have replaced it with the existing report's id.
                            foreach (ReportKeyWordsDataDTO reportKey in keyDataList)
                            {
                                reportKey.ID = reportId;
                                reportKey.KeyDataType = ReportKeyWordsDataTypeDTO.KeyVariable;
                            }
                            #endregion


                            // These Session entries carry the prepared records to
                            // UpdateReportData, which the generated script calls in a later
                            // request. That method needs the first four and removes them after
                            // saving.
                            Session["_saveTUFOData_d_ReportBasicDTO"] = reportBasic;
                            Session["_saveTUFOData_d_ReportFormatDTO"] = tempReportFormat;
                            Session["_saveTUFOData_d_dataList"] = tempReportDataList;
                            Session["_saveTUFOData_d_keyWordsDataList"] = keyDataList;
                            Session["_saveTUFOData_d_ReportFlag"] = reportBasic.ReportFlag;
                            #region   导入cll文件自动创建新的样本，不提示
                            bool createFlag = true;
                            #endregion
                            ReportFormatDTO reportFormatForCllFile = new ReportFormatDTO();
                            if (createFlag)
                            {
                                reportFormatForCllFile = tempReportFormat;
                            }
                            // The format for the cell file is stored under its own Session key;
                            // with createFlag true it is the same object as tempReportFormat.
                            Session["_saveTUFOData_d_ReportFormatDTO_ForCllFile"] = reportFormatForCllFile;

                            str.Append("function ImportReportData()");
                            str.Append("{");
                            if (createFlag == true)
                            {
                                string createCell = "var objCell = document.getElementById(\"" + PageCommon.GetCellName() + "\");";
                                str.Append(createCell);
                                CellScriptCreator scriptCreator = new CellScriptCreator("objCell");
                                string cellLogin = scriptCreator.Login();//登陆到单元控件                        
                                str.Append(cellLogin);

                                // The cell control loads the uploaded data back from
                                // InvokeData.ashx by report id and the ReportData operator type.
                                // The current sheet's rows and columns minus one, together with
                                // the data from StructReportDataModel, go to UpdateReportData.
                                string cellOpenFile = "objCell.OpenFile(\"InvokeData.ashx?ID=" + reportId + "&" + OperateTypeParaName + "=" + OperatorType.ReportData.ToString() + "\",\"\");";
                                cellOpenFile += "var Rows=objCell.GetRows(0)-1;var Cols=objCell.GetCols(0)-1;";
                                str.Append(cellOpenFile);

                                str.Append("var CurSheet = objCell.GetCurSheet();");
                                str.Append("var Rows = objCell.GetRows(CurSheet) - 1;");
                                str.Append("var Cols = objCell.GetCols(CurSheet) - 1;");

                                str.Append("var dataSource = StructReportDataModel();");

                                str.Append("var flag = ReportPage.UpdateReportData(\"" + reportId + "\",dataSource, Cols , Rows , CurSheet,\"\",\"" + this.UpdateId + "\").value;");
                                str.Append("if(flag==true)");
                                str.Append("{");
                                str.Append("Talert(LANVAVIAGetResouce(\"FormReport\",\"FP0125\"),5);");
                                str.Append(" window.returnValue=true;");
                                str.Append("}");
                                str.Append("else");
                                str.Append("{");
                                str.Append("Talert(LANVAVIAGetResouce(\"FormReport\",\"FP0126\"),5);");
                                str.Append("}");
                            }
                            else
                            {
                                str.Append("Talert(LANVAVIAGetResouce(\"FormReport\",\"FP0126\"),5);");
                            }
                            str.Append("}");
                            str.Append("if (document.readyState==\"complete\")");
                            str.Append("{");
                            str.Append("ImportReportData();");
                            str.Append("}");
                            str.Append("else");
                            str.Append("{");
                            str.Append("document.onreadystatechange = function()");
                            str.Append("{");
                            str.Append(" if (document.readyState == \"complete\")");
                            str.Append("{");
                            str.Append("ImportReportData();");
                            str.Append("}");
                            str.Append("}");
                            str.Append("}");
                        }
                        catch (Exception ex)
                        {
                            str.Append("Talert(LANVAVIAGetResouce(\"FormReport\",\"FP0126\"),5);");
                        }
                        #endregion

                    }
                }
                else
                {
                    str.Append("Talert(LANVAVIAGetResouce(\"FormReport\",\"FP0126\"),5);");

                }

            }
            catch (Exception ex)
            {
                str.Append("Talert(LANVAVIAGetResouce(\"FormReport\",\"FP0126\"),5);");
            }
            str.Append(" </script>");
            this.importScript = str.ToString();

        }
        #endregion

        /// <summary>
        /// btnSubmit_Click
        /// </summary>
        protected void Button1_Click(object sender, EventArgs e)
        {
            // The click event fires after Page_Load, so ToUpload works with the fields and scripts
            // already built during the load.
            this.ToUpload();
        }

        #region 客户端脚本

        /// <summary>
        /// Builds clientScript, which SetXml puts at the start of its script. obj is bound to the
        /// cell control named by PageCommon.GetCellName and logged in.
        /// </summary>
        protected void CreateScript()
        {
            string createCell = "";
            string otherStr = "";
            string resetCell = "var obj = document.getElementById(\"" + PageCommon.GetCellName() + "\");";
            CellScriptCreator scriptCreator = new CellScriptCreator("obj");
            createCell = scriptCreator.Login();//登陆到单元控件

            if (this.CurrentOperatorType == OperatorType.ReportData)
            {
                // In report-data mode the template named by the URL-encoded templateTypeId is
                // opened. The range from 1,1 to the last row and column is selected, and
                // obj.Clear(1) is called on it.
                otherStr = "obj.OpenFile(\"InvokeData.ashx?ID=" + UrlEnCode(templateTypeId) + "&" + OperateTypeParaName + "=" + OperatorType.Template.ToString() + "\",\"\");";
                otherStr += "var rows=obj.GetRows(0)-1;var cols=obj.GetCols(0)-1;obj.SelectRange(1,1,rows,cols);obj.Clear(1);";
                // Visits every cell from row 1 to rows and column 1 to cols. A cell without a
                // formula gets obj.S with an empty string. A cell with a formula gets obj.D with
                // "0", falling back to obj.S if that throws. With 51 reported rows and 31 columns,
                // the loops run to 50 and 30.
                otherStr += "var _formulaText = \"\";\r\n"
                    + "            for (var row = 1; row <= rows; row++)\r\n"
                    + "            {\r\n"
                    + "                for (var col = 1; col <= cols; col++)\r\n"
                    + "                {\r\n"
                    + "\r\n"
                    + "                    _formulaText = obj.GetFormula(col,row, 0);\r\n"
                    + "                    if (_formulaText == \"\") {\r\n"
                    + "                        obj.S(col,row,0,\"\");\r\n"
                    + "                    }\r\n"
                    + "                    else {\r\n"
                    + "                        try{obj.D(col,row,0,\"0\");}\r\n"
                    + "                        catch(e){obj.S(col,row,0,\"\");}\r\n"
                    + "                    }\r\n"
                    + "                }\r\n"
                    + "            }\r\n";
                // In report-data mode the upload row and the Button1, Button2 and submit controls
                // are hidden. Every other mode hides only the element with id next.
                otherStr += "var btn1=document.getElementById(\"Button1\");btn1.style.display=\"none\";";
                otherStr += "var upFileRow = document.getElementById(\"upFileRow\");upFileRow.style.display = \"none\";";
                otherStr += "var btn2 = document.getElementById(\"Button2\");btn2.style.display = \"none\";";
                otherStr += "var btnsub = document.getElementById(\"submit\");btnsub.style.display = \"none\";";

            }
            else
            {
                otherStr = "var next = document.getElementById(\"next\");next.style.display = \"none\";";
            }
            this.clientScript = resetCell + createCell + otherStr;

        }
        #endregion

        #region AJAX方法

        /// <summary>
        /// ReportId 
        /// </summary> 
        /// <returns></returns>
        [AjaxMethod]
        public string GetReportId()
        {
            // Returns a fresh object id as a string. SetXml uses it as the new report id unless a
            // report with the same keys exists.
            return ObjectID.NewObjectID().ToString();
        }

        /// <summary>
        /// UrlEnCode 
        /// </summary> 
        /// <returns></returns>
        [AjaxMethod]
        public string UrlEnCode(string reportName)
        {
            // Wraps Server.UrlEncode, which turns spaces into + and reserved characters into %XX,
            // so a b&c becomes a+b%26c. Used for values placed into generated URLs.
            return Server.UrlEncode(reportName);
        }
        /// <summary>
        /// ExistReport 
        /// </summary> 
        /// <returns></returns>
        [AjaxMethod]
        public bool ExistReport(string reportId, string currentOperate)
        {
            // Reports whether the record with the given GUID has a non-empty name. currentOperate
            // is matched case-insensitively against the ReportData and Template operator names;
            // any other value returns false. A non-GUID id makes new Guid throw FormatException.
            if (this._IReportInterface == null)
            {
                _IReportInterface = ServiceFactory.getService(typeof(IReportInterface)) as IReportInterface;
            }
            if (string.Compare(currentOperate, FormReportControlerBase.OperatorType.ReportData.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
            {
                ReportBasicDTO reportBasic = null;
                reportBasic = _IReportInterface.GetReportBasicByID(new Guid(reportId));
                if (reportBasic.ReportName.Length > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            else if (string.Compare(currentOperate, FormReportControlerBase.OperatorType.Template.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
            {
                Ufida.T.EAP.FormReport.DTO.ReportTemplateBasicDTO template = null;
                template = templateService.GetTemplateBasicByID(new Guid(reportId));
                if (template.TemplateName.Length > 0)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            return false;
        }

        #endregion

        #region 导入XML

        /// <summary>
        /// SetXml
        /// </summary>
        private void SetXml()
        {
            // Runs on every load but acts only when opFlag is importxml and a file was posted. It
            // turns the uploaded XML into cell-control calls appended after clientScript and
            // stores the whole script in resultJS.
            string transferFileName = "";
            StringBuilder str = new StringBuilder();
            str.Append(clientScript);
            #region "年、月、部门"
            string year = HttpGetter.GetString("year", HttpGetter.HttpMethod.Post);
            string month = HttpGetter.GetString("month", HttpGetter.HttpMethod.Post);
            string deptName = HttpGetter.GetString("deptname", HttpGetter.HttpMethod.Post);
            #endregion
            if (this.UploadTemplate.FileContent.Length > 0 && opFlag.ToLower() == "importxml")
            {
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.XmlResolver = null;
                // A zip must begin with a file entry whose name ends in .xml, compared
                // case-insensitively. That first entry is read as gb2312 text and later entries
                // are ignored; otherwise resultJS gets the FP0104 alert.
                bool IsZip = this.UploadTemplate.FileName.EndsWith(".zip");
                if (IsZip)
                {
                    // Replace removes every .zip in the name, not only the suffix, so a.zip.zip
                    // becomes a. The result is the report name sent to Upload.aspx.
                    transferFileName = UploadTemplate.FileName.Replace(".zip", "");
                    ICSharpCode.SharpZipLib.Zip.ZipInputStream s = new ICSharpCode.SharpZipLib.Zip.ZipInputStream(UploadTemplate.PostedFile.InputStream);
                    ICSharpCode.SharpZipLib.Zip.ZipEntry theEntry = null;
                    bool haveXmlFile = false;
                    while ((theEntry = s.GetNextEntry()) != null)
                    {
                        if (!theEntry.IsFile || !theEntry.Name.EndsWith(".xml", StringComparison.CurrentCultureIgnoreCase))
                        {
                            break;
                        }
                        using (StreamReader sr = new StreamReader(s, Encoding.GetEncoding("gb2312")))
                        {
                            haveXmlFile = true;
                            //读取内容以供分析
                            xml = sr.ReadToEnd();
                        }
                        break;
                    }
                    if(!haveXmlFile)
                    {                    
                        str.Append("Talert(LANVAVIAGetResouce(\"FormReport\",\"FP0104\"),5);");
                        resultJS = str.ToString();
                        return;
                    }
                }
                else
                {
                    transferFileName = UploadTemplate.FileName.Replace(".xml", "");
                    byte[] bt = UploadTemplate.FileBytes;
                    // A plain upload is decoded as gb2312 before parsing, whatever encoding its
                    // XML declaration names.
                    xml = Encoding.GetEncoding("gb2312").GetString(bt);
                }
                try
                {
                    // Tag and attribute names are read in lower case; the cells' text keeps its case.
                    xml = System.Text.RegularExpressions.Regex.Replace(xml, "<[^!][^>]*>", m => m.Value.ToLower());
                    // The tag pattern also lower-cases attribute values written inside tags, but
                    // it skips tags that begin with !, such as comments. Element text keeps its
                    // case, so reportmodel, sheet and total are matched in lower case below.
                    xmlDoc.LoadXml(xml);
                    XmlElement root = xmlDoc.DocumentElement;

                    #region  检测文件模板是否兼容
                    // The reportmodel/sheet/total node must carry a rows attribute; without it the
                    // method returns with resultJS unset, so no script is emitted. Numeric rows
                    // and cols size the control one larger, so rows 20 and cols 8 give SetRows(21)
                    // and SetCols(9).
                    XmlNode nodeTotal = xmlDoc.SelectSingleNode("reportmodel/sheet/total");
                    int rows = 0;
                    int cols = 0;
                    if (nodeTotal.Attributes["rows"] != null)
                    {

                        if (int.TryParse(nodeTotal.Attributes["rows"].Value, out rows))
                        {
                            if (nodeTotal.Attributes["cols"] != null)
                            {
                                int.TryParse(nodeTotal.Attributes["cols"].Value, out cols);
                                // 调整行列的数目
                                str.Append("obj.SetRows(" + (rows + 1) + ",0);");
                                str.Append("obj.SetCols(" + (cols + 1) + ",0);");

                            }
                        }
                    }
                    else
                    {
                        return;
                    }

                    #endregion

                    #region  逐一添加PC机单元格数据
                    int row = -1;
                    int col = -1;
                    string cellValue = "";

                    // Only the root's first child is read as the sheet. Each of its children other
                    // than total that carries row and col becomes a cell.
                    if (root.ChildNodes.Count > 0)
                    {
                        //固定取第1个sheet
                        XmlNode sheet = root.ChildNodes[0];
                        foreach (XmlNode cn in sheet.ChildNodes)
                        {
                            if (cn.Name.ToLower() != "total")
                            {
                                if (cn.Attributes["row"] != null && cn.Attributes["col"] != null)
                                {
                                    int.TryParse(cn.Attributes["row"].Value, out row);
                                    int.TryParse(cn.Attributes["col"].Value, out col);
                                }
                                // Only positive row and column indices are written; cells are
                                // numbered from 1.
                                if (row > 0 && col > 0 && row > 0)
                                {
                                    // The text is trimmed, stripped of CR and LF, escaped for a
                                    // JavaScript string literal and cleared of #error in any case,
                                    // so 12#ERROR gives 12 and a double quote becomes
                                    // backslash-quote. The escaping happens before the #error
                                    // removal.
                                    cellValue = cn.InnerText.Trim();
                                    cellValue = cellValue.Replace("\r", "");
                                    cellValue = cellValue.Replace("\n", "");
                                    cellValue = HttpUtility.JavaScriptStringEncode(cellValue);
                                    cellValue = System.Text.RegularExpressions.Regex.Replace(cellValue, "#error", "", System.Text.RegularExpressions.RegexOptions.IgnoreCase);
                                    cellValue = cellValue.Trim();
                                    // A non-empty value goes to obj.S on cells without a formula,
                                    // and to obj.D, falling back to obj.S, on formula cells. An
                                    // empty value writes an empty string on plain cells and "0"
                                    // through obj.D on formula cells.
                                    if (cellValue.Length > 0)
                                    {
                                        str.AppendFormat(@"

                                             _formulaText = obj.GetFormula({0}, {1}, 0);
                                                        if (_formulaText == """") {{
                                                            obj.S({0},{1},0,""{2}"");
                                                        }}
                                                        else {{
                                                           try{{obj.D({0},{1},0,""{2}"");}}
                                                            catch(e){{ obj.S({0},{1},0,""{2}"");}}
                                                        }}
                                            ", col, row, cellValue);
                                    }
                                    else
                                    {
                                        str.AppendFormat(@"
                                             _formulaText = obj.GetFormula({0}, {1}, 0);
                                                        if (_formulaText == """") {{
                                                            obj.S({0},{1},0,""{2}"");
                                                        }}
                                                        else {{
                                                            try{{obj.D({0},{1},0,""0"");}}
                                                            catch(e){{  obj.S({0},{1},0,""{2}"");}}
                                                        }}
                                            ", col, row, "");
                                    }

                                }
                            }
                        }
                    }
                    #endregion

                }
                catch (XmlException e)
                {
                    // Malformed XML ends with the FP0126 alert appended after whatever cell script
                    // was already built.
                    str.Append("Talert(LANVAVIAGetResouce(\"FormReport\",\"FP0126\"),5);");
                    resultJS = str.ToString();
                    return;
                }
                // A new id is used unless a report with the same template and keys exists. In that
                // case GetSameReportId supplies the existing id, so the upload targets that
                // report.
                string newreportId = GetReportId();
                if (HasSameReport(templateTypeId, year, month, deptName) != "false")
                {
                    newreportId = GetSameReportId(templateTypeId, year, month, deptName);
                }

                //保存
                str.Append("SetButton();").Append("\r\n");
                str.Append("function ImportReportData()");
                str.Append("{");
                // The cell control posts its content to Upload.aspx with the report name, template
                // id, report id, subsystem, UpdateId as sessionId, and the period keys. The name,
                // template id, year, month and department are URL-encoded.
                str.Append("var k=obj.UploadFile(\"")
                    .Append("Upload.aspx?reportName=" + UrlEnCode(transferFileName) + "&OperatorType=ReportData&templateId=" + UrlEnCode(templateTypeId) + "&reportId=" + newreportId + "&SubSysId=" + this.CurrentSubSys.ToString() + "&sessionId=" + UpdateId + "&importFlag=import&year=" + UrlEnCode(year) + "&month=" + UrlEnCode(month) + "&deptname=" + UrlEnCode(deptName) + "\");")
                    .Append("\r\n");
                // After the upload the script checks the report and reads the current sheet's rows
                // and columns minus one. It then saves the cell data through
                // ReportPage.UpdateReportData, whose result overwrites flag.
                str.Append("var flag=ReportPage.ExistReport(\"" + newreportId + "\",\"ReportData\").value;");

                str.Append("var CurSheet = obj.GetCurSheet();");
                str.Append("var Rows = obj.GetRows(CurSheet) - 1;");
                str.Append("var Cols = obj.GetCols(CurSheet) - 1;");

                str.Append("var dataSource = StructReportDataModel();");

                str.Append("flag = ReportPage.UpdateReportData(\"" + newreportId + "\",dataSource, Cols , Rows , CurSheet,\"\",\"" + this.UpdateId + "\").value;");
                str.Append("if(flag==true)");
                str.Append("{");
                str.Append("Talert(LANVAVIAGetResouce(\"FormReport\",\"FP0125\"),5);");
                str.Append(" window.returnValue=true;");
                str.Append("}");
                str.Append("else");
                str.Append("{");
                str.Append("Talert(LANVAVIAGetResouce(\"FormReport\",\"FP0126\"),5);");
                str.Append("}");
                str.Append("}");
                str.Append("if (document.readyState==\"complete\")");
                str.Append("{");
                str.Append("ImportReportData();");
                str.Append("}");
                str.Append("else");
                str.Append("{");
                str.Append("document.onreadystatechange = function()");
                str.Append("{");
                str.Append(" if (document.readyState == \"complete\")");
                str.Append("{");
                str.Append("ImportReportData();");
                str.Append("}");
                str.Append("}");
                str.Append("}");
                this.resultJS = str.ToString();
            }
        }

        #endregion

        #region"获取会计年"
        /// <summary>
        /// Loads the account start period into startPeriod. InitSystemInfo reads it, and
        /// GetPeriodList calls this method itself before reading it.
        /// </summary>
        private void GetAccountYear()
        {
            this.startPeriod = PageCommon.GetAccountYear();
        }
        #endregion


        #region "SystemInfo"
        /// <summary>
        /// 初始化系统参数
        /// </summary> 
        private void InitSystemInfo()
        {
            UFTable RetCodes = new UFTable();

            // The enable value has the form Y.P, which splits into enableYear Y and enableMonth P.
            string enableYearMonth = periodService.GetEnableYearAndPeriod();
            string[] strTmp = enableYearMonth.Split('.');
            if (strTmp.Length > 0)
            {
                this.enableYear = Convert.ToInt32(strTmp[0]);
                this.enableMonth = Convert.ToInt32(strTmp[1]);
            }
            #region 验证会计年会计月与起用日期与建账日期关系
            // When the enable year is not later than the start year, both year and month come from
            // startPeriod. An enable year equal to the start year therefore still takes the start
            // period's month.
            if (enableYear <= this.startPeriod.CurrentYear)
            {
                enableYear = this.startPeriod.CurrentYear;
                enableMonth = this.startPeriod.CurrentPeriod;
            }
            #endregion

            // The year list comes from GetYears when it returns a table. The month list covers
            // only the enable year.
            RetCodes = periodService.GetYears();
            if (RetCodes != null && RetCodes.DataTable != null)
            {
                YearTable = RetCodes.DataTable;
            }
            MonthDtoList = periodService.GetPeriodOnlyList(enableYear) as List<PeriodDTO>;

            curMonth = periodService.GetPeriod(this.CurrentUser.LoginDate).ToString();
            curYear = this.CurrentUser.LoginDate.Year.ToString();

            // The default period is the login date's year and period, unless the login year is
            // before the enable year; then the enable year and month are used.
            if (Convert.ToInt32(curYear) < this.enableYear)
            {
                curYear = this.enableYear.ToString();
                curMonth = this.enableMonth.ToString();
            }
            else
            {
                curMonth = periodService.GetPeriod(this.CurrentUser.LoginDate).ToString();
                curYear = this.CurrentUser.LoginDate.Year.ToString();
            }
            companyName = GetCompanyName();
        }

        /// <summary>
        /// Returns CompanyName from the first row of the account table, or an empty string when the
        /// table is null or has no rows. The table is cleared after reading.
        /// </summary>
        private string GetCompanyName()
        {
            string name = "";
            UFTable RetCodes = new UFTable();
            RetCodes = _IAccount.GetModifyAccount();
            if (RetCodes.DataTable != null && RetCodes.DataTable.Rows.Count > 0)
            {
                name = RetCodes.DataTable.Rows[0]["CompanyName"].ToString();
                RetCodes.Clear();
            }

            return name;
        }

        /// <summary>
        /// Returns the periods of the requested year for the month picker, repeating
        /// InitSystemInfo's enable-year calculation in locals. For the enable year, or while it is
        /// -1, only periods from the enable month on are kept, so enable month 4 with periods 1 to
        /// 12 gives 4 to 12. Other years return every period. Convert.ToInt32 throws on a
        /// non-numeric year.
        /// </summary>
        [AjaxMethod]
        public IList<Item> GetPeriodList(string year)
        {
            string enableYearMonth = periodService.GetEnableYearAndPeriod();
            string[] strTmp = enableYearMonth.Split('.');
            int enableYear = -1;
            int enableMonth = -1;
            GetAccountYear();
            if (strTmp.Length > 0)
            {
                enableYear = Convert.ToInt32(strTmp[0]);
                enableMonth = Convert.ToInt32(strTmp[1]);
            }
            #region 验证会计年会计月与起用日期与建账日期关系
            if (enableYear <= this.startPeriod.CurrentYear)
            {
                enableYear = this.startPeriod.CurrentYear;
                enableMonth = this.startPeriod.CurrentPeriod;
            }
            #endregion

            List<Item> monthItemList = new List<Item>();
            IList<Ufida.T.SM.PeriodSetting.DTO.PeriodDTO> list = periodService.GetPeriodOnlyList(Convert.ToInt32(year));
            if (year == enableYear.ToString() || enableYear == -1)
            {
                foreach (PeriodDTO periodList in list)
                {
                    if (periodList.CurrentPeriod >= enableMonth)
                    {
                        Item item = new Item();
                        item.Code = periodList.Code;
                        item.CurrentPeriod = periodList.CurrentPeriod;
                        monthItemList.Add(item);
                    }
                }
                return monthItemList;
            }
            foreach (PeriodDTO periodList in list)
            {
                Item item = new Item();
                item.Code = periodList.Code;
                item.CurrentPeriod = periodList.CurrentPeriod;
                monthItemList.Add(item);
            }
            return monthItemList;

        }

        /// <summary>
        /// Returns the string false when no report of templateId carries the same year, month and
        /// department keys, and otherwise the name built from those keys. Empty year, month or
        /// department default to the login year, the login date's period and the company name.
        /// Callers compare the result with "false" rather than reading a bool.
        /// </summary>
        [AjaxMethod]
        public string HasSameReport(string templateId, string year, string month, string deptName)
        {
            string flag = "false";
            if (periodService == null)
            {
                periodService = ServiceFactory.getService(typeof(IPeriodService)) as IPeriodService;
            }
            if (reportService == null)
            {
                reportService = ServiceFactory.getService(typeof(IReportInterface)) as IReportInterface;
            }
            year = year.Length > 0 ? year : this.CurrentUser.LoginDate.Year.ToString();
            month = month.Length > 0 ? month : periodService.GetPeriod(this.CurrentUser.LoginDate).ToString();
            deptName = deptName.Length > 0 ? deptName : GetCompanyName();

            List<ReportKeyWordsDataDTO> keyDataList = new List<ReportKeyWordsDataDTO>();
            ReportKeyWordsDataDTO tempKey = new ReportKeyWordsDataDTO();
            tempKey.KeyName = "KeyYear";
            tempKey.KeyValue = year;
            tempKey.KeyDataType = ReportKeyWordsDataTypeDTO.KeyVariable;
            keyDataList.Add(tempKey);
            tempKey = new ReportKeyWordsDataDTO();
            tempKey.KeyName = "KeyMonth";
            tempKey.KeyValue = month;
            tempKey.KeyDataType = ReportKeyWordsDataTypeDTO.KeyVariable;
            keyDataList.Add(tempKey);
            tempKey = new ReportKeyWordsDataDTO();
            tempKey.KeyName = "KeyDeptName";
            tempKey.KeyValue = deptName;
            tempKey.KeyDataType = ReportKeyWordsDataTypeDTO.KeyVariable;
            keyDataList.Add(tempKey);
            if (reportService.HasSameReport(templateId, keyDataList))
            {
                flag = FormReportCommon.CreateKeyReportName(keyDataList);
            }
            return flag;

        }
        /// <summary>
        /// Finds the id of the first report of templateId whose keys match, or returns an empty
        /// string. Unlike HasSameReport, empty year, month or department are not replaced here. The
        /// list passes through SetKeyList, a KeyProof entry is dropped if found, and the remaining
        /// keys form the query. SetSubSys is called with the template's SubSysId before
        /// CurrentSubSys is passed to the search.
        /// </summary>
        [AjaxMethod]
        public string GetSameReportId(string templateId, string year, string month, string deptName)
        {
            if (periodService == null)
            {
                periodService = ServiceFactory.getService(typeof(IPeriodService)) as IPeriodService;
            }

            List<ReportKeyWordsDataDTO> keyDataList = new List<ReportKeyWordsDataDTO>();
            ReportKeyWordsDataDTO tempKey = new ReportKeyWordsDataDTO();
            tempKey.KeyName = "KeyYear";
            tempKey.KeyValue = year;
            tempKey.KeyDataType = ReportKeyWordsDataTypeDTO.KeyVariable;
            keyDataList.Add(tempKey);
            tempKey = new ReportKeyWordsDataDTO();
            tempKey.KeyName = "KeyMonth";
            tempKey.KeyValue = month;
            tempKey.KeyDataType = ReportKeyWordsDataTypeDTO.KeyVariable;
            keyDataList.Add(tempKey);
            tempKey = new ReportKeyWordsDataDTO();
            tempKey.KeyName = "KeyDeptName";
            tempKey.KeyValue = deptName;
            tempKey.KeyDataType = ReportKeyWordsDataTypeDTO.KeyVariable;
            keyDataList.Add(tempKey);
            SetKeyList(keyDataList, templateId);
            Ufida.T.EAP.FormReport.DTO.ReportKeyWordsDataDTO tempKeyProof = new ReportKeyWordsDataDTO();
            foreach (var tempkey in keyDataList)
            {
                if (string.Compare(tempkey.KeyName, "KeyProof", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    tempKeyProof = tempkey;
                    break;
                }
            }
            // When no KeyProof entry was found, tempKeyProof is still the fresh object created
            // above rather than one taken from the list.
            keyDataList.Remove(tempKeyProof);

            string reportId = "";
            Dictionary<string, ReportKeyWordsDataDTO> keyList = new Dictionary<string, ReportKeyWordsDataDTO>();
            foreach (ReportKeyWordsDataDTO datakey in keyDataList)
            {
                keyList.Add(datakey.KeyName, datakey);
            }
            ReportTemplateBasicDTO tempTemplate = templateService.GetTemplateBasicByID(new System.Guid(templateId));
            SetSubSys(tempTemplate.SubSysId);
            string reportFilter = "TemplateId='" + templateId.Replace("'", "''") + "'";
            string wherestring = _IReportInterface.CreateKeyQuery(keyList);
            List<ReportBasicDTO> reportBasicList = _IReportInterface.GetReportBasicByWhere(reportFilter, wherestring, this.CurrentSubSys);
            if (reportBasicList.Count > 0)
            {
                reportId = reportBasicList[0].ReportID;
            }
            return reportId;

        }
        /// <summary>
        /// AJAX entry point for the script built by ImportTemplate; it passes the client's formula
        /// and model data to FormReportCommon.UpdateAll.
        /// </summary>
        [AjaxMethod]
        public bool UpdateAll(string templateId, object[] result, int Cols, int Rows, int CurSheet, string theUpdateId)
        {
            FormReportCommon fnc = new FormReportCommon();
            return fnc.UpdateAll(templateId, result, Cols, Rows, CurSheet, theUpdateId);
        }

        /// <summary>
        /// UpdateReportData 
        /// </summary> 
        /// <param ></param>
        /// <returns></returns>
        [AjaxMethod]
        public bool UpdateReportData(string reportId, object dataSource, int cols, int rows, int curSheet, string sheetName, string updateId)
        {
            // Saves the report prepared by ImportReportData. All four Session entries must be
            // present; otherwise false is returned and nothing is removed. An existing report with
            // the stored ReportID is updated; otherwise a new one is created with the stored flag.
            // Only on success is the client's cell data written through
            // FormReportCommon.UpdateReportData.
            ReportBasicDTO basicDTO = Session["_saveTUFOData_d_ReportBasicDTO"] as ReportBasicDTO;
            ReportFormatDTO formatDTO = Session["_saveTUFOData_d_ReportFormatDTO"] as ReportFormatDTO;
            List<ReportDataDTO> dataList = Session["_saveTUFOData_d_dataList"] as List<ReportDataDTO>;
            List<ReportKeyWordsDataDTO> keyList = Session["_saveTUFOData_d_keyWordsDataList"] as List<ReportKeyWordsDataDTO>;
            if (basicDTO == null || formatDTO == null || dataList == null || keyList == null)
            {
                return false;
            }
            IReportInterface reportService = ServiceFactory.getService(typeof(IReportInterface)) as IReportInterface;
            bool flag = false;

            ReportBasicDTO oldReport = null;//电子发票存在相同键值的问题更改相同的键值就会新插入一个单据,并且覆盖原单据

            if (basicDTO != null && !string.IsNullOrEmpty(basicDTO.ReportID))
                oldReport = reportService.GetReportBasicByID(System.Guid.Parse(basicDTO.ReportID));
            if (oldReport == null || string.IsNullOrEmpty(oldReport.ReportID))
                flag = reportService.CreateReport(basicDTO, formatDTO, dataList, keyList, basicDTO.ReportFlag);
            else
                flag = reportService.UpdateReport(basicDTO, formatDTO, dataList, keyList);

            if (flag)
            {
                FormReportCommon fnc = new FormReportCommon();
                flag = fnc.UpdateReportData(reportId, dataSource, cols, rows, curSheet, sheetName, updateId);
            }

            //清除Session
            Session.Remove("_saveTUFOData_d_ReportBasicDTO");
            Session.Remove("_saveTUFOData_d_ReportFormatDTO");
            Session.Remove("_saveTUFOData_d_dataList");
            Session.Remove("_saveTUFOData_d_keyWordsDataList");
            Session.Remove("_saveTUFOData_d_ReportFlag");
            // By this point the five Session keys are gone whatever the save result, so a repeated
            // call returns false until another import stores them again.
            return flag;
        }
        #endregion
        #endregion

        /// <summary>
        /// Serializable period entry that GetPeriodList returns to the client: CurrentPeriod holds
        /// the period number and Code holds its code.
        /// </summary>
        [Serializable]
        public class Item
        {
            public int CurrentPeriod;
            public string Code = "";
        }
    }
}
