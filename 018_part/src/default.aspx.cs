using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.SessionState;
using System.Data;
using System.Text;
using System.IO;
using System.Collections;
 

using AjaxPro;
using Ufida.T.EAP.WebControls.Grid;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.EAP.FormReport.Interface;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.FormReport.DTO;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.DataStruct;
using Ufida.T.BAP.Web;
using Ufida.T.EAP.FormReport.UI;
using Ufida.T.SM.PeriodSetting.Interface;
using Ufida.T.BAP.Web.ClientComponent;
using Ufida.T.BAP.Web.Base;
using Ufida.T.SM.Interface;
using Ufida.T.EAP.SystemObject;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.UFWeb.UI;
using Ufida.T.EAP.Mutex.Interface;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.LANVAVIA.Base.ExceptionHandler;
using Ufida.T.SM.FunctionEnableSetting.Interface;
using Ufida.T.EAP.CommonDTO;
using Ufida.T.SM.CommonInterface;
using Ufida.T.EAP.Domains;

    [AjaxNamespace("ReportPage")]
    public partial class FormReport_Default : FormReportControlerBase, IRequiresSessionState
    {
        /// <summary>
        /// Fetched from ServiceFactory with an as-cast, so it is null if the factory hands back
        /// something that is not an IReportType. SetSubSys, DelTemplateType, IsSystem, IsTreeRoot,
        /// HasType and CreateListData fetch it again when they find it null; the other methods use
        /// it directly.
        /// </summary>
        private IReportType reportTypeService = ServiceFactory.getService(typeof(IReportType)) as IReportType;
        /// <summary>
        /// Set to "1" by InitReportDataMenu only when the current menu code yields at least one
        /// button; otherwise it keeps its empty default. It is protected so the page's markup class
        /// can read it.
        /// </summary>
        protected string havemenus = "";
        private string expandedUrl = "";
        private string imageUrl = "";
        private string leftTitle = "";
        /// <summary>
        /// Overwritten from the "typeId" query-string value each time GetQuery builds search
        /// conditions.
        /// </summary>
        protected string defaultTypeId = "";
        /// <summary>
        /// Read from the "searchType" query string in LoadRight. Any non-empty value makes
        /// LoadRight fill _KeyDict through GetSearchList. Only a value of "find", in any case,
        /// sends CreateListData down the filtered-query path in report mode.
        /// </summary>
        protected string searchType = "";
        protected string fromSource = "";
        /// <summary>
        /// Raw "typeId" query-string value. GetMenuCode() and GetSearchList use it as a template
        /// id. InitReportDataMenu falls back to it as the type id when the hidden selectedNodeValue
        /// field is empty.
        /// </summary>
        protected string typeId = "";
        /// <summary>
        /// Receives the id that CreateListData was called with, before a root type id is blanked
        /// out in template mode. It therefore holds the id as passed, even when the list itself is
        /// built for the whole subsystem.
        /// </summary>
        protected string clientTypeId = "";
        /// <summary>
        /// Task id from the query string; RegTask registers the page's URL and menu code under it
        /// with the mutex service.
        /// </summary>
        protected string taskId = "";
        /// <summary>
        /// Starts as the "InitSelectNode" query value. InitParameter rewrites it to the tree's
        /// node-value format "TypeID#ParentID#" when the value names an existing report type.
        /// </summary>
        protected string initSelectNode = "";
        /// <summary>
        /// Page number from the "page" query string, defaulting to 1; CreateListData raises
        /// anything below 1 to 1.
        /// </summary>
        protected int pageNumb = 1;
        /// <summary>
        /// Reset to 50 and copied to the grid every time CreateListData runs, so assigning it
        /// beforehand has no lasting effect.
        /// </summary>
        protected int PageSize = 50;
        protected int page;
        protected int pageCount;
        protected bool IsCarryPerioded;
        /// <summary>
        /// Search conditions keyed by field or keyword name. GetSearchList fills it from the query
        /// string, or SetReportDataFirstCondition fills it with the default year and month, and
        /// GetQuery turns it into SQL. Entries go in with Add, so a key added twice throws.
        /// GetSearchList guards keywords with ContainsKey, and SetReportDataFirstCondition only
        /// adds while the dictionary is empty.
        /// </summary>
        private Dictionary<string, string> _KeyDict = new Dictionary<string, string>();
        /// <summary>
        /// The service fields from here on are resolved once per page instance through
        /// ServiceFactory with as-casts. Some methods fetch templateService and reportService again
        /// when they are null; the rest are used as they are.
        /// </summary>
        ITemplateInterface templateService = ServiceFactory.getService(typeof(ITemplateInterface)) as ITemplateInterface;
        IReportInterface reportService = ServiceFactory.getService(typeof(IReportInterface)) as IReportInterface;
        private IKeyWords _IKeyWords = ServiceFactory.getService(typeof(IKeyWords)) as IKeyWords;
        private IPeriodService periodService = ServiceFactory.getService(typeof(IPeriodService)) as IPeriodService;
        private IAccountOptionService accountOptionService = ServiceFactory.getService(typeof(IAccountOptionService)) as IAccountOptionService;
        protected IFunctionEnable functionEnableService = ServiceFactory.getService(typeof(IFunctionEnable)) as IFunctionEnable;
        private IHoldFunctionAuthService holdFunService = ServiceFactory.getService(typeof(IHoldFunctionAuthService)) as IHoldFunctionAuthService;
        private IOperationLogService operationService = ServiceFactory.getService(typeof(IOperationLogService)) as IOperationLogService;
        /// <summary>
        /// Starts as Other; GetAccountState moves it to Standard or Ledger. The GetMenuCode
        /// variants look up a template's own menu code only when it is Ledger, and HasExitRight
        /// grants everything when it is Standard.
        /// </summary>
        private AccountType accountType = AccountType.Other;
        /// <summary>
        /// Runs the account and user checks first, then base initialisation. InitParameter comes
        /// next so typeId, taskId and initSelectNode are filled before any later step reads them.
        /// The subsystem, the grid columns and the AjaxPro registration follow.
        /// </summary>
        protected override void OnInit(EventArgs e)
        {
            // Unless either of the two SM account options read here equals "1", a client script is
            // registered that shows an alert and closes the opened tab. Server-side processing
            // still continues; the script only takes effect in the browser. It is keyed "close",
            // the same type and key Page_Load uses for its mutex message, and ClientScriptManager
            // emits a key only once, so if both fire in one request only this script is output.
            if (accountOptionService.GetAccountInfo("SM", "TUFO").Value!="1"&&accountOptionService.GetAccountInfo("SM", "StdAccount").Value != "1")
            {
                string script = @"
            <script>
            //alert('未启用TUFO');
            top.Talert('未启用TUFO',5);
            top.closeopenedtab();
            </script>
            ";
                ClientScript.RegisterClientScriptBlock(Page.ClientScript.GetType(), "close", script);
            }
            // A null CurrentUser is handed to HandleException before base initialisation and the
            // later steps that depend on the user.
            if (CurrentUser == null)
            {
                HandleException();
            }
            base.OnInit(e);
            InitParameter();
            SetSubSys();
            // Builds the columns for the current operator type; on the first load LoadRight
            // rebuilds them through InitGrid(templateList).
            InitGrid();
            // Registration happens again in OnLoad on every request.
            InitAjax();
        }
        /// <summary>
        /// Collects the report types for the current subsystem, or every type when the subsystem is
        /// QT, and sorts them ascending by NumbID. It then passes the SubSysId of each level-0 type
        /// to the one-argument SetSubSys overload. With several roots, the last one in NumbID order
        /// is the last one passed.
        /// </summary>
        public void SetSubSys()
        {
            if (reportTypeService == null)
            {
                reportTypeService = ServiceFactory.getService(typeof(IReportType)) as IReportType;
            }
            List<ReportTypeDTO> reportTypeSubDtoList = new List<ReportTypeDTO>();
            if (reportTypeService == null)
            {
                reportTypeService = ServiceFactory.getService(typeof(IReportType)) as IReportType;
            }
            // Compares enum names ignoring case. QT means no subsystem filter, so GetAllReportType
            // replaces GetReportTypeBySubSysId.
            if (string.Compare(CurrentSubSys.ToString(), ReportSubSysDTO.QT.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
            {
                reportTypeSubDtoList = reportTypeService.GetAllReportType();
            }
            else
            {
                reportTypeSubDtoList = reportTypeService.GetReportTypeBySubSysId(CurrentSubSys);
            }
            Reverser<ReportTypeDTO> reverser = new Reverser<ReportTypeDTO>(new ReportTypeDTO(), "NumbID", ReverserInfo.Direction.ASC);
            reportTypeSubDtoList.Sort(reverser);
            foreach (ReportTypeDTO type in reportTypeSubDtoList)
            {
                if(type.TypeLevel==0)
                {
                    SetSubSys(type.SubSysId);
                }
            }
        } 
        /// <summary>
        /// Template mode gets the image toolbar plus the template menu, and ReportData mode gets
        /// the report-data menu. Any other operator type gets no toolbar at all.
        /// </summary>
        private void InitToolBar()
        {
            if (CurrentOperatorType==OperatorType.Template)
            {
                InitTemplateToolBar();
            }
            else if (CurrentOperatorType == OperatorType.ReportData)
            {
                InitReportDataMenu();
            }
        }
        /// <summary>
        /// Parameterless wrapper used from OnInit; it always targets the templateList grid.
        /// </summary>
        private void InitGrid()
        {
            InitGrid(templateList);
        }
        /// <summary>
        /// Adds the columns for whichever mode CurrentOperatorType selects. Each column's Name
        /// matches a column of the DataTable later assigned as DataSource: CreateTemplateTable in
        /// template mode, CreateReportTable otherwise. A rename therefore has to be made on both
        /// sides.
        /// </summary>
        private void InitGrid(TongGrid grid)
        {
            // Clear comes first because this method runs in OnInit and again in LoadRight on the
            // same grid.
            grid.Clear();
            grid.ShowRowCheckBox = true;
            grid.AllowPaging = false;
            grid.ColumnSizeable = true;
            grid.AllowCustomPaging = true;
            grid.RowHeaderVisible = true;
            grid.Height = new Unit(500);

            // Name of a client-side function invoked on row double-click; that function has to
            // exist in the page's script.
            grid.OnRowDblClicked = "TongGird_OnRowDblClicked";
            if (CurrentOperatorType == OperatorType.Template)
            {
                //选取框.
                CheckBoxColumn colDataId = new CheckBoxColumn("DataId", "DataId");
                colDataId.Title = GetResourceName("FPtitle025");
                colDataId.Width = new Unit(60);
                colDataId.Visible = false;
                grid.AddColumn(colDataId);

                //编码
                TextBoxColumn colCode = new TextBoxColumn();
                colCode.Title = GetResourceName("FPTitle063");
                colCode.Name = "Code";

                colCode.Width = new Unit(70);
                grid.AddColumn(colCode);

                //模板名称
                TextBoxColumn coltemplateName = new TextBoxColumn();
                coltemplateName.Title = GetResourceName("FPTitle001");
                coltemplateName.Name = "templateName";
                
                coltemplateName.Width = new Unit(200);
                grid.AddColumn(coltemplateName);

                //类别
                TextBoxColumn coltemplateType = new TextBoxColumn();
                coltemplateType.Title = GetResourceName("FPTitle002");
                coltemplateType.Name = "templateType";

                coltemplateType.Width = new Unit(100);
                grid.AddColumn(coltemplateType);

                //子系统
                TextBoxColumn colsubSys = new TextBoxColumn();
                colsubSys.Title = GetResourceName("FPTitle003");
                colsubSys.Name = "subSys";
                colsubSys.Width = new Unit(70);
                grid.AddColumn(colsubSys);
                //创建者
                TextBoxColumn colcreator = new TextBoxColumn();
                colcreator.Title = GetResourceName("FPTitle004");
                colcreator.Name = "creator";

                colcreator.Width = new Unit(70);
                grid.AddColumn(colcreator);

                //修改者
                TextBoxColumn colupdater = new TextBoxColumn();
                colupdater.Title = GetResourceName("FPTitle005");
                colupdater.Name = "updater";

                colupdater.Width = new Unit(70);
                grid.AddColumn(colupdater);

                //修改日期
                TextBoxColumn colupdateDate = new TextBoxColumn();
                colupdateDate.Title = GetResourceName("FPTitle006");
                colupdateDate.Name = "updateDate";

                colupdateDate.Width = new Unit(100);
                grid.AddColumn(colupdateDate);

                //系统内置
                TextBoxColumn colinSubSys = new TextBoxColumn();
                colinSubSys.Title = GetResourceName("FPTitle007");
                colinSubSys.Name = "inSubSys";
                colinSubSys.Width = new Unit(80);
                grid.AddColumn(colinSubSys);
                // Hidden column carrying each template's TypeId for client code; it has no title
                // because it is never shown.
                TextBoxColumn coltypeId = new TextBoxColumn();
                coltypeId.Title = "";
                coltypeId.Name = "TypeId";
                coltypeId.Visible = false;
                coltypeId.Width = new Unit(80);
                grid.AddColumn(coltypeId);
                
                // Template mode hides DivHelp2; the report branch below hides DivHelp instead.
                DivHelp2.Style.Add("display", "none");
            }
            else
            {
                //选取框.
                CheckBoxColumn colDataId = new CheckBoxColumn();
                colDataId.Title = GetResourceName("FPtitle025");
                colDataId.Name = "DataId";
                colDataId.Width = new Unit(60);
                colDataId.Visible = false;
                grid.AddColumn(colDataId);

                TextBoxColumn colreportCode = new TextBoxColumn();
                colreportCode.Title = GetResourceName("FPTitle064");
                colreportCode.Name = "reportCode";

                colreportCode.Width = new Unit(80);
                grid.AddColumn(colreportCode);

                TextBoxColumn colreportName = new TextBoxColumn();
                colreportName.Title = GetResourceName("FPTitle008");
                colreportName.Name = "reportName";
                colreportName.Width = new Unit(200);
                grid.AddColumn(colreportName);

                //year
                TextBoxColumn colyear = new TextBoxColumn();
                colyear.Title = GetResourceName("FPTitle065");
                colyear.Name = "year";
                colyear.Width = new Unit(50);
                grid.AddColumn(colyear);

                //month
                TextBoxColumn colmonth = new TextBoxColumn();
                colmonth.Title = GetResourceName("FPTitle066");
                colmonth.Name = "month";
                colmonth.Width = new Unit(50);
                grid.AddColumn(colmonth);

                //depart
                TextBoxColumn coldepart = new TextBoxColumn();
                coldepart.Title = GetResourceName("FPTitle067");
                coldepart.Name = "depart";
                coldepart.Width = new Unit(70);
                grid.AddColumn(coldepart);

                //报表类别
                TextBoxColumn colreportType = new TextBoxColumn();
                colreportType.Title = GetResourceName("FPTitle009");
                colreportType.Name = "reportType";
                colreportType.Width = new Unit(100);
                grid.AddColumn(colreportType);

                //创建者
                TextBoxColumn colcreator = new TextBoxColumn();
                colcreator.Title = GetResourceName("FPTitle010");
                colcreator.Name = "creator";
                colcreator.Width = new Unit(70);
                grid.AddColumn(colcreator);
                //创建日期
                TextBoxColumn colcreateDate = new TextBoxColumn();
                colcreateDate.Title = GetResourceName("FPTitle011");
                colcreateDate.Name = "createDate";

                colcreateDate.Width = new Unit(100);
                grid.AddColumn(colcreateDate);

                //数据类别
                TextBoxColumn colreportFlag = new TextBoxColumn();
                colreportFlag.Title = GetResourceName("FPTitle012");
                colreportFlag.Name = "reportFlag";
                colreportFlag.Width = new Unit(60);
                grid.AddColumn(colreportFlag);

                //备注
                TextBoxColumn colmemo = new TextBoxColumn();
                colmemo.Title = GetResourceName("FPTitle013");
                colmemo.Name = "memo";
                colmemo.Width = new Unit(150);
                grid.AddColumn(colmemo);
                // The hidden TypeId and TemplateId columns give client code each report's type and
                // template ids without showing them.
                TextBoxColumn coltypeId = new TextBoxColumn();
                coltypeId.Title = "";
                coltypeId.Name = "TypeId";
                coltypeId.Visible = false;
                coltypeId.Width = new Unit(80);
                grid.AddColumn(coltypeId);
                //templateId
                TextBoxColumn coltemplateId = new TextBoxColumn();
                coltemplateId.Title = "";
                coltemplateId.Name = "TemplateId";
                coltemplateId.Visible = false;
                coltemplateId.Width = new Unit(80);
                grid.AddColumn(coltemplateId);

                DivHelp.Style.Add("display", "none");
            }
        }

        /// <summary>
        /// Registers the page type with AjaxPro so its [AjaxMethod] members become callable from
        /// the browser under the "ReportPage" namespace. A registration failure goes to the handler
        /// that ExceptionHandlerFactory picks for it, with the page as target, and does not
        /// propagate.
        /// </summary>
        protected void InitAjax()
        {
            try
            {
                AjaxPro.Utility.RegisterTypeForAjax(typeof(FormReport_Default));
            }
            catch (Exception ex)
            {
                ExceptionHandlerFactory.GetExceptionHandler(ex).Handle(Page);
            }
        }

        /// <summary>
        /// base.OnLoad raises the page's Load event, so any Load handler runs before the AjaxPro
        /// registration and the accountType refresh below. Code in such a handler sees accountType
        /// as earlier steps left it, which on a fresh page is Other.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            InitAjax();
            GetAccountState();
        }
        private void InitParameter()
        {
            fromSource = HttpGetter.GetString("source");
            typeId = HttpGetter.GetString("typeId");
            taskId = HttpGetter.GetString("taskId");
            initSelectNode = HttpGetter.GetString("InitSelectNode");
            //如果initSelectNode有值.说明是从报表定义表单中跳转过来的，要判断一下是模板还是套取还是一个类型
            //如果是套取的话.结点的上级也要展开 
            if (!string.IsNullOrEmpty(initSelectNode)) 
            { 
                // If InitSelectNode is not a Guid, TryParse leaves Guid.Empty and that value is
                // what gets looked up. When a type is found, the value takes the tree's node
                // format: type T with parent P becomes "T#P#". When no type is found, the raw
                // query value is kept.
                Guid reportGuid; 
                Guid.TryParse(initSelectNode, out reportGuid); 
                ReportTypeDTO reportTypeDto = reportTypeService.GetReportTypeByID(reportGuid); 
                if(reportTypeDto!=null) 
                { 
                    initSelectNode = reportTypeDto.TypeID + "#" + reportTypeDto.ParentID + "#"; 
                } 
            }
        }

        /// <summary>
        /// Runs only on the first request, not on postbacks, in this order: toolbar, InitForm
        /// (empty here), grid data, then mutex registration. Only a MutexException from RegTask is
        /// caught; it registers a client script keyed "close" that shows a message and closes the
        /// tab. Any other exception propagates.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                InitToolBar();
                InitForm();
                LoadRight();
                try
                {
                    this.RegTask();
                }
                catch (MutexException)
                {
                    
                    string script = @"
            <script>
            //alert('未启用TUFO');
            top.Talert('当前正在进行功能启用操作,请稍后再式',5);
            top.closeopenedtab();
            </script>
            ";
                    ClientScript.RegisterClientScriptBlock(Page.ClientScript.GetType(), "close", script);
                }
            }
        }

        /// <summary>
        /// Lowercases the full request URL and keeps the part from "/formreport/" onward, query
        /// string included, as the function key for the mutex service. That key is registered
        /// together with the menu code from GetMenuCode() and taskId. The page therefore has to be
        /// served under a path containing "/formreport/". Otherwise IndexOf returns -1 and
        /// Substring throws ArgumentOutOfRangeException, which Page_Load does not catch.
        /// </summary>
        protected void RegTask()
        {
            string url = System.Web.HttpContext.Current.Request.Url.ToString().ToLower();
            int index = url.IndexOf("/formreport/");
            url = url.Substring(index);
            IMutex mutex = ServiceFactory.getService(typeof(IMutex)) as IMutex;
            string menucode = GetMenuCode();
            mutex.RegisterFunctionByTask(url, menucode, this.taskId);
        }

        /// <summary>
        /// Ajax counterpart of RegTask: clears the mutex held under the given task id and returns
        /// true. Any exception, including one from a null service, yields false instead of reaching
        /// the client.
        /// </summary>
        [AjaxPro.AjaxMethod()]
        public bool UnRegTask(string taskId)
        {
            try
            {
                string url = System.Web.HttpContext.Current.Request.Url.ToString();
                IMutex mutex = ServiceFactory.getService(typeof(IMutex)) as IMutex;
                mutex.ClearMutex(taskId);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Checks StdAccount first and then Ledger, so when both options are true the result is
        /// Ledger. When neither is true, accountType keeps whatever it held before, which is Other
        /// on a fresh page. The returned objects are unboxed as bool, so the option values must
        /// come back as booleans.
        /// </summary>
        private void GetAccountState()
        {

            if ((bool)accountOptionService.GetAccValue(typeof(bool), "StdAccount"))
            {
                accountType = AccountType.Standard;
            }
            if ((bool)accountOptionService.GetAccValue(typeof(bool), "Ledger"))
            {
                accountType = AccountType.Ledger;
            }
        }
        /// <summary>
        /// 页面顶部图标菜单
        /// </summary>
        private void InitImgToolBar()
        {
            // Builds the add, modify and delete icon buttons with ids ADDREPORTTYPE,
            // EDITREPORTTYPE and DELREPORTTYPE. It renders them into the client element
            // imageToolbarContainer and routes clicks to the client function
            // Imgtoolbar_Click_Handler. Button texts come from the "Common" global resources, and
            // a missing resource key makes ToString throw.
            Ufida.T.BAP.Web.ClientComponent.ImageToolbar imgtoolbar = new Ufida.T.BAP.Web.ClientComponent.ImageToolbar(new PageClientComponentContainer(this));
            imgtoolbar.ClickEvent = "Imgtoolbar_Click_Handler";
            imgtoolbar.ImageUrl = "../BAPView/Style/Ufida/Images/toolbar.png";
            imgtoolbar.RenderTo = "imageToolbarContainer";
            ImageToolbarItem btnadd = new ImageToolbarItem(GetGlobalResourceObject("Common", "CommonNewAdd").ToString(), "ADDREPORTTYPE", true);
            ImageToolbarItem btnedit = new ImageToolbarItem(GetGlobalResourceObject("Common", "CommonModify").ToString(), "EDITREPORTTYPE", true);
            ImageToolbarItem btnDel = new ImageToolbarItem(GetGlobalResourceObject("Common", "CommonDelete").ToString(), "DELREPORTTYPE", true);
            imgtoolbar.Items.Add(btnadd);
            imgtoolbar.Items.Add(btnedit);
            imgtoolbar.Items.Add(btnDel);
            imgtoolbar.Render();
        }
        private void InitTemplateMenu()
        {
            // Every button that GetButtons returns for the current menu code becomes an enabled
            // toolbar item. A startup script then creates the toolbar in toolbarContainer with
            // MenuBar_Click_Handler. With no buttons nothing is registered and the page shows no
            // menu toolbar.
            string CurMenuCode = GetMenuCode();
            IOperationService operation = ServiceFactory.getService(typeof(IOperationService)) as IOperationService;

            List<ToolButtonInfo> _MenuData = operation.GetButtons(CurMenuCode, 1) as List<ToolButtonInfo>;
            if (_MenuData != null && _MenuData.Count > 0)
            {
                CustomItemUiFunction contextui = new CustomItemUiFunction();
                foreach (ToolButtonInfo buttonInfo in _MenuData)
                {
                    Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo newItem = new Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo();
                    newItem.Enable = true;
                    newItem.HasEvent = true;  //是否激活控件事件.
                    newItem.Text = buttonInfo.Title;
                    newItem.Id = buttonInfo.Name;
                    newItem.Visible = true;
                    contextui.AddItem(newItem); //增加工具条帮助按钮.
                }
                string itemScript = contextui.GetScript();
                // {0} receives the item script from CustomItemUiFunction. String.Format would
                // treat any other brace in this literal as a placeholder, so any new brace must be
                // doubled.
                string script = @"$T.Bap.UI.Toolbar.Create('toolbarContainer','MenuBar_Click_Handler',{0});";
                script = String.Format(script, itemScript);

                // The key "__toolbar" is shared with InitReportDataMenu. InitToolBar calls only
                // one of them per request, and ClientScriptManager emits a given type and key only
                // once.
                Page.ClientScript.RegisterStartupScript(Page.GetType(), "__toolbar", script, true);
            }
        }
        private void InitReportDataMenu()
        {

            // The hidden selectedNodeValue field wins over the query-string typeId whenever it
            // holds a value.
            string curTypeId = typeId;
            if (selectedNodeValue.Value != "")
            {
                curTypeId = selectedNodeValue.Value;
            }
            string CurMenuCode = GetMenuCode();
            IOperationService operation = ServiceFactory.getService(typeof(IOperationService)) as IOperationService;

            List<ToolButtonInfo> _MenuData = operation.GetButtons(CurMenuCode, 1) as List<ToolButtonInfo>;
            IUserService userService = ServiceFactory.getService(typeof(IUserService)) as IUserService;
            bool flag = false;
            string notReadonlyMenu = "Edit,Delete,Query,Print,Import,Export,SendEmail";
            if (curTypeId.Length < 1 && !userService.IsAccountManager(CurrentUser.UserID))
            {
                //系统内置类别不能新增或删除或者编辑
                flag = true;
            }
            if (_MenuData != null && _MenuData.Count > 0)
            {
                // Marks for the markup that the report menu has buttons.
                havemenus = "1";
                CustomItemUiFunction contextui = new CustomItemUiFunction();
                foreach (ToolButtonInfo buttonInfo in _MenuData)
                {
                    Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo newItem = new Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo();
                    // Top-level items are created disabled; their child items below are created
                    // enabled.
                    newItem.Enable = false;
                    if (flag)
                    {
                        //如果是系统内置类别.禁用掉修改,删除功能
                        if (notReadonlyMenu.IndexOf(buttonInfo.Name) > 0)
                        {
                            newItem.Enable = false;
                        }
                    }
                    newItem.HasEvent = true;  //是否激活控件事件.
                    newItem.Text = buttonInfo.Title;
                    newItem.Id = buttonInfo.Name;
                    newItem.Visible = true;

                    // Only one level of sub-buttons is copied; Items of a child are not read.
                    if (buttonInfo.Items.Count > 0)
                    {
                        newItem.Items = new List<Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo>();
                        foreach (ToolButtonInfo childInfo in buttonInfo.Items)
                        {
                            Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo chiItem = new Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo();
                            chiItem.Enable = true;
                            chiItem.HasEvent = true;  //是否激活控件事件.
                            chiItem.Text = childInfo.Title;
                            chiItem.Id = childInfo.Name;
                            chiItem.Visible = true;
                            newItem.Items.Add(chiItem);
                        }
                    }
                    contextui.AddItem(newItem); //增加工具条帮助按钮.
                }
                string itemScript = contextui.GetScript();
                string script = @"$T.Bap.UI.Toolbar.Create('toolbarContainer','MenuBar_Click_Handler',{0});";
                script = String.Format(script, itemScript);

                Page.ClientScript.RegisterStartupScript(Page.GetType(), "__toolbar", script, true);
            }
        }
        //模板菜单
        [AjaxPro.AjaxMethod()]
        public List<Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo> GetUserTopBarMenuTemplate(string typeid, string nodeCss, string subSysID)
        {
            // Ajax method returning the template toolbar items. Its three parameters are not read,
            // and the menu code is always "FIR01". A button whose name occurs in the proof list
            // gets Enable from the current user's permission for that name; other buttons stay
            // enabled. The test is a case-insensitive substring search over the whole list, so
            // "Design" matches, and so would any name that is part of an entry, such as "Mail"
            // inside "SendMail".
            string CurMenuCode = "FIR01";
            IOperationService operation = ServiceFactory.getService(typeof(IOperationService)) as IOperationService;
            List<Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo> _MenuData2 = new List<Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo>();
            IHoldFunctionAuthService holdFuncService = ServiceFactory.getService(typeof(IHoldFunctionAuthService)) as IHoldFunctionAuthService;
            List<ToolButtonInfo> _MenuData = operation.GetButtons(CurMenuCode, 1) as List<ToolButtonInfo>;

            if (_MenuData != null && _MenuData.Count > 0)
            {
                string proof = "Add,Edit,Delete,Print,Export,Import,Design,ReStore,SendMail,DesignTemplate";
                foreach (ToolButtonInfo buttonInfo in _MenuData)
                {
                    Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo newItem = new Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo();
                    newItem.Enable = true;
                    newItem.HasEvent = true;  //是否激活控件事件.
                    newItem.Text = buttonInfo.Title;
                    newItem.Id = buttonInfo.Name;
                    newItem.Visible = true;
                    string buttonName = buttonInfo.Name;
                    if (proof.IndexOf(buttonName, StringComparison.CurrentCultureIgnoreCase) != -1)
                    {
                        if (buttonInfo.Name.Equals("ViewTable", StringComparison.CurrentCultureIgnoreCase) || buttonInfo.Name.Equals("Find", StringComparison.CurrentCultureIgnoreCase))
                        {
                            buttonName = "Read";
                        }
                        else if (buttonInfo.Name.Equals("CreateMore", StringComparison.CurrentCultureIgnoreCase) || buttonInfo.Name.Equals("Query", StringComparison.CurrentCultureIgnoreCase))
                        {
                            buttonName = "Edit";
                        }
                        newItem.Enable = holdFuncService.IsHasAuth(CurrentUser.UserID, CurMenuCode, buttonName);
                    }

                    // Child buttons are always enabled, whatever the parent's permission.
                    if (buttonInfo.Items.Count > 0)
                    {
                        newItem.Items = new List<Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo>();
                        foreach (ToolButtonInfo childInfo in buttonInfo.Items)
                        {
                            Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo chiItem = new Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo();
                            chiItem.Enable = true;
                            chiItem.HasEvent = true;  //是否激活控件事件.
                            chiItem.Text = childInfo.Title;
                            chiItem.Id = childInfo.Name;
                            chiItem.Visible = true;
                            newItem.Items.Add(chiItem);
                        }
                    }
                    _MenuData2.Add(newItem); //增加工具条帮助按钮.
                }
            }
            return _MenuData2;
        }
        //报表菜单
        [AjaxPro.AjaxMethod()]
        public List<Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo> GetUserTopBarMenu(string typeid, string nodeCss, string subSysID)
        {

            // A non-empty typeid picks the menu code through GetMenuCode(typeid, "ReportData",
            // subSysID), which may resolve a template's own menu code on ledger accounts. An empty
            // typeid falls back to "FIR20".
            string CurMenuCode = "";
            if (typeid != "")
            {
                CurMenuCode = GetMenuCode(typeid, "ReportData", subSysID);
            }
            else
            {
                CurMenuCode = "FIR20";
            }
            IOperationService operation = ServiceFactory.getService(typeof(IOperationService)) as IOperationService;
            IHoldFunctionAuthService holdFuncService = ServiceFactory.getService(typeof(IHoldFunctionAuthService)) as IHoldFunctionAuthService;

            List<ToolButtonInfo> _MenuData = operation.GetButtons(CurMenuCode, 1) as List<ToolButtonInfo>;
            var reportService = ServiceFactory.getService(typeof(IReportInterface));
            List<Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo> _MenuData2 = new List<Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo>();
            // Buttons found in this list by a case-insensitive substring test are enabled only
            // with permission. Some names are checked under another permission name: ViewTable and
            // Find under "Read", Query under "Edit", and SendEMail under "SendMail". For example,
            // a "Find" button is enabled when IsHasAuth(user, code, "Read") is true. Buttons not
            // in the list stay enabled.
            string proof = "Read,Edit,Delete,Query,Print,Import,Export,SendEmail,ViewTable,Find";
             if (_MenuData != null && _MenuData.Count > 0)
            {
                foreach (ToolButtonInfo buttonInfo in _MenuData)
                {
                    //将buttonInfo转换成List<ToolbarItemInfo>
                    Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo newItem = new Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo();
                    newItem.Enable = true;
                    newItem.HasEvent = true;  //是否激活控件事件.
                    newItem.Text = buttonInfo.Title;
                    newItem.Id = buttonInfo.Name;
                    newItem.Visible = true;
                    string buttonName = buttonInfo.Name;
                    if (proof.IndexOf(buttonName, StringComparison.CurrentCultureIgnoreCase) != -1)
                    {
                        if (buttonInfo.Name.Equals("ViewTable", StringComparison.CurrentCultureIgnoreCase) || buttonInfo.Name.Equals("Find", StringComparison.CurrentCultureIgnoreCase))
                        {
                            buttonName = "Read";
                        }
                        else if (buttonInfo.Name.Equals("CreateMore", StringComparison.CurrentCultureIgnoreCase) || buttonInfo.Name.Equals("Query", StringComparison.CurrentCultureIgnoreCase))
                        {
                            buttonName = "Edit";
                        }
                        else if (buttonInfo.Name.Equals("SendEMail", StringComparison.CurrentCultureIgnoreCase))
                        {
                            buttonName = "SendMail";
                        }
                        newItem.Enable = holdFuncService.IsHasAuth(CurrentUser.UserID, CurMenuCode, buttonName);
                    }

                    if (buttonInfo.Items.Count > 0)
                    {
                        newItem.Items = new List<Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo>();
                        foreach (ToolButtonInfo childInfo in buttonInfo.Items)
                        {
                            Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo chiItem = new Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo();
                            chiItem.Enable = true;
                            chiItem.HasEvent = true;  //是否激活控件事件.
                            chiItem.Text = childInfo.Title;
                            chiItem.Id = childInfo.Name;
                            chiItem.Visible = true;
                            newItem.Items.Add(chiItem);
                        }
                    }
                    _MenuData2.Add(newItem); //增加工具条帮助按钮.
                }
            }
            return _MenuData2;
        }

        /// <summary>
        /// Empty override, so the InitForm call in Page_Load does nothing for this page.
        /// </summary>
        protected override void InitForm()
        {
        }
        //ajax加载树节点
        [AjaxPro.AjaxMethod()]
        public List<TreeNodeInfo> LoadTreeNodes(string value, string strType)
        {

            // Ajax method for lazy tree loading. It returns the child types of the node value,
            // each with Value "TypeID#ParentID#" and IsLeaf from IsLeafNode. All report types are
            // fetched on every call, and again inside IsLeafNode for each child.
            List<TreeNodeInfo> tnlist = new List<TreeNodeInfo>();
            IReportType _ireportType = ServiceFactory.getService(typeof(IReportType)) as IReportType;
            TreeNodeInfo tn = null;
            List<ReportTypeDTO> reportTypeSubDtoList = new List<ReportTypeDTO>();
            reportTypeSubDtoList = _ireportType.GetAllReportType();
            // For "root" or an empty value, the value is replaced by the lowercased TypeID of a
            // type without a parent; if several have none, the last in the list wins. The later
            // ParentID == value test is an ordinal, case-sensitive comparison, so children match
            // only when their ParentID is stored in that same case.
            if (value == "root" || value == "")
            {
                foreach (ReportTypeDTO rptpdto in reportTypeSubDtoList)
                {
                    if (string.IsNullOrEmpty(rptpdto.ParentID))
                    {
                        value = rptpdto.TypeID.ToLower();
                    }
                }
            }
            foreach (ReportTypeDTO rptpdto in reportTypeSubDtoList)
            {
                if (rptpdto.ParentID == value)
                {
                    tn = new TreeNodeInfo();
                    tn.Text = rptpdto.TypeName;
                    tn.Value = rptpdto.TypeID + "#" + rptpdto.ParentID + "#";
                    tn.IsLeaf = IsLeafNode(rptpdto.TypeID, strType);
                    tnlist.Add(tn);
                }
            }
            // In ReportData mode, a node with no child types lists its templates instead: those
            // under ZQT whose TypeID matches the node, ignoring case, and whose MenuCode grants
            // Read. Template node values end in "nodeFont", as in "TemplateID#TypeID#nodeFont",
            // which the client passes back as nodeCss. value must be a Guid string here, or new
            // Guid throws FormatException.
            if (tnlist.Count == 0 && strType == "ReportData")
            {
                ITemplateInterface tempIf = ServiceFactory.getService(typeof(ITemplateInterface)) as
                    ITemplateInterface;
                List<ReportTemplateBasicDTO> tempDTO = tempIf.GetTemplateBasicByTypeID(ReportSubSysDTO.ZQT, new Guid(value));
                foreach (ReportTemplateBasicDTO dto in tempDTO)
                {
                    if (dto.TypeID.Equals(value, StringComparison.CurrentCultureIgnoreCase) && HasReportAuth(dto.MenuCode))
                    {
                        tn = new TreeNodeInfo();
                        tn.Text = dto.TemplateName;
                        tn.Value = dto.TemplateID + "#" + value + "#nodeFont";
                        tn.IsLeaf = IsLeafNode(dto.TemplateID, strType);
                        tnlist.Add(tn);
                    }
                }
            }
            return tnlist;
        }
        /// <summary>
        /// 判断是否为最后的节点.
        /// </summary>
        /// <param name="typeID"></param>
        /// <returns></returns>
        private bool IsLeafNode(string typeID, string strType)
        {
            // A node is a leaf when no report type names it as ParentID. In ReportData mode it
            // must also have no ZQT template with it as TypeID. Both comparisons are
            // case-sensitive. A type with no child types but one template is a leaf in Template
            // mode and not a leaf in ReportData mode. In ReportData mode typeID must parse as a
            // Guid.
            bool flag = true;
            if (flag)
            {
                IReportType _ireportType = ServiceFactory.getService(typeof(IReportType)) as IReportType;
                List<ReportTypeDTO> reportTypeSubDtoList = _ireportType.GetAllReportType();

                foreach (ReportTypeDTO rptpdt in reportTypeSubDtoList)
                {
                    if (typeID == rptpdt.ParentID)
                    {
                        flag = false;
                        break;
                    }
                }
            }
            if (flag && strType == "ReportData")
            {
                ITemplateInterface tempIf = ServiceFactory.getService(typeof(ITemplateInterface)) as
                    ITemplateInterface;
                List<ReportTemplateBasicDTO> tempDTO = tempIf.GetTemplateBasicByTypeID(ReportSubSysDTO.ZQT, new Guid(typeID));
                foreach (ReportTemplateBasicDTO dto in tempDTO)
                {

                    if (dto.TypeID == typeID)
                    {
                        flag = false;
                        break;
                    }
                }
            }
            return flag;
        }
        /// <summary>
        /// 判断是否为模板结点
        /// </summary>
        /// <param name="typeID"></param>
        /// <returns></returns>
        private bool IsTemplateNode(string typeID)
        {
            bool flag = false;
            if (typeId == "")
            {
                return flag;
            }
            // Searches the current subsystem's templates for one whose TemplateID equals typeID,
            // case-sensitively. CreateListData uses a match to list that template's reports.
            ITemplateInterface tempIf = ServiceFactory.getService(typeof(ITemplateInterface)) as ITemplateInterface;
            List<ReportTemplateBasicDTO> tempDTO = tempIf.GetTemplateBasicByTable(CurrentSubSys);
            foreach (ReportTemplateBasicDTO dto in tempDTO)
            {
                if (dto.TemplateID == typeID)
                {
                    flag = true;
                    break;
                }
            }
            return flag;
        }
        /// <summary>
        /// 删除类别树的节点
        /// </summary>
        /// <returns></returns>
        [AjaxPro.AjaxMethod()]
        public bool DelTemplateType(string typeId)
        {
            // Ajax delete of a report type. It returns false for system sub-types and for types
            // that have templates in the current subsystem. IsSystem parses typeId outside any try
            // block, so a non-Guid id throws there rather than returning false. The service call
            // itself is wrapped, so any exception from it becomes false.
            bool blresult = false;
            if (IsSystem(typeId))
            {
                //表示是系统模板,不能删除.
                return false;
            }
            // HasData looks at the templates of the type, not at child types. It also answers true
            // for ids it cannot check, which blocks the delete.
            if (HasData(typeId))
            {
                //有下级不能删除
                return false;
            }
            if (typeId.Length > 0)
            {
                //删除模板类别对应的模板信息.
                try
                {

                    if (reportTypeService == null)
                    {
                        reportTypeService = ServiceFactory.getService(typeof(IReportType)) as IReportType;
                    }
                    blresult = reportTypeService.DelReportType(new Guid(typeId));
                }
                catch (Exception)
                {
                    blresult = false;
                }
            }
            return blresult;
        }
        /// <summary>
        /// 判断是否为系统内置不能删除
        /// </summary>
        /// <returns></returns>
        [AjaxPro.AjaxMethod()]
        public bool IsSystem(string typeId)
        {
            // True only for system types below the root (IsSystem 1 and TypeLevel above 0). A
            // system root returns false here and is reported by IsTreeRoot instead. typeId must be
            // a Guid string, or new Guid throws.
            if (reportTypeService == null)
            {
                reportTypeService = ServiceFactory.getService(typeof(IReportType)) as IReportType;
            }
            ReportTypeDTO rptDTO = new ReportTypeDTO();
            rptDTO = reportTypeService.GetReportTypeByID(new Guid(typeId));
            if (rptDTO.IsSystem == 1 && rptDTO.TypeLevel > 0)
            {
                return true; 
            }
            return false;
        }
        /// <summary>
        /// 判断是否为系统内置树根节点不能删除
        /// </summary>
        /// <returns></returns>
        [AjaxPro.AjaxMethod()]
        public bool IsTreeRoot(string typeId)
        {
            // Counterpart of IsSystem for level 0: true only for a system type at the top of the
            // tree.
            if (reportTypeService == null)
            {
                reportTypeService = ServiceFactory.getService(typeof(IReportType)) as IReportType;
            }
            ReportTypeDTO rptDTO = new ReportTypeDTO();
            rptDTO = reportTypeService.GetReportTypeByID(new Guid(typeId));
            if (rptDTO.IsSystem == 1 && rptDTO.TypeLevel == 0)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 结点是否有数据,如果有数据的话,则不能新增子结点
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        [AjaxPro.AjaxMethod()]
        public bool HasRecordData(string typeId)
        {
            // An id that is not a valid Guid counts as having data (true), so adding under it is
            // refused. A type flagged HasChild == 1 returns false at once, before any template
            // lookup. Otherwise, any template of the type in the current subsystem, or any failure
            // while looking, gives true.
            if (!Ufida.T.EAP.FormReport.UI.PageCommon.IsGuidValidate(typeId))
            {
                return true;
            }
            ReportTypeDTO dto = reportTypeService.GetReportTypeByID(new Guid(typeId));
            if(dto.HasChild == 1)
            {
                return false; 
            }
            try
            {
                //首先判断是否存在模板 
                ITemplateInterface tempIf = ServiceFactory.getService(typeof(ITemplateInterface)) as ITemplateInterface;
                List<ReportTemplateBasicDTO> tempDTO = tempIf.GetTemplateBasicByTypeID(CurrentSubSys, new Guid(typeId));
                if (tempDTO.Count > 0)
                {
                    return true; 
                }
            }
            catch (Exception)
            {
                return true;
            }
            
            return false; 
        }
        /// <summary>
        /// 模板下是否有数据
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        [AjaxPro.AjaxMethod()]
        public bool HasData(string typeId)
        {
            // Like HasRecordData without the HasChild shortcut: true when the type has templates
            // in the current subsystem. It is also true for a non-Guid id or when the lookup
            // throws, so callers treat unknown cases as occupied.
            if (!Ufida.T.EAP.FormReport.UI.PageCommon.IsGuidValidate(typeId))
            {
                return true;
            }
            try
            {
                //首先判断是否存在模板 
                ITemplateInterface tempIf = ServiceFactory.getService(typeof(ITemplateInterface)) as ITemplateInterface;
                List<ReportTemplateBasicDTO> tempDTO = tempIf.GetTemplateBasicByTypeID(CurrentSubSys, new Guid(typeId));
                if (tempDTO.Count > 0)
                {
                    return true;
                }
            }
            catch (Exception)
            {
                return true;

            }
            return false;
        }
        /// <summary>
        /// 模板和类别下是否有数据
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        [AjaxPro.AjaxMethod()]
        public bool HasReportData(string typeId, string nodeCss, string subSysID)
        {
            // Ajax check used before deleting. With nodeCss "nodefont", in any case, typeId is a
            // template id, and any report of that template gives true. Otherwise a non-empty
            // subSysID, parsed as a ReportSubSysDTO name, fetches the first page of up to 10
            // reports of the type. A non-Guid typeId, an unparsable subsystem name or any service
            // failure returns true. A valid id with a non-template node and an empty subSysID
            // gives false.
            int totalpageCount = 0;
            if (nodeCss == null) nodeCss = "";
            if (!Ufida.T.EAP.FormReport.UI.PageCommon.IsGuidValidate(typeId))
            {
                return true;
            }
            try
            {
                IReportInterface ireportInterFace = ServiceFactory.getService(typeof(IReportInterface)) as IReportInterface;
                if (typeId.Length > 0)
                {
                    //选中的是模板
                    if (nodeCss.ToLower() == "nodefont")
                    {
                        List<ReportBasicDTO> reportList = ireportInterFace.GetReportBasicByTemplateID(new Guid(typeId));
                        //检查是否有套打表
                        if (reportList.Count > 0)
                        {
                            return true;
                        }
                        return false;
                    }
                    else if (subSysID.Length > 0)
                    {
                        //选中的是树结点	
                        ReportSubSysDTO reportDto = (ReportSubSysDTO)Enum.Parse(typeof(ReportSubSysDTO), subSysID);
                        List<ReportBasicDTO> reportList = ireportInterFace.GetReportBasicByTypeID(new Guid(typeId), 1, 10, out  totalpageCount, reportDto);
                        //检查是否有套打表 
                        if (reportList.Count > 0)
                        {
                            return true;
                        }
                        return false;
                    }
                }
                else
                {
                    ReportSubSysDTO reportDto = (ReportSubSysDTO)Enum.Parse(typeof(ReportSubSysDTO), subSysID);
                    List<ReportBasicDTO> reportList = ireportInterFace.GetReportBasicBySubSys(reportDto);
                    if (reportList.Count > 0)
                    {
                        return true;
                    }
                    return false;
                }
            }
            catch (Exception)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 类别下是否有子级 
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        [AjaxPro.AjaxMethod()]
        public bool HasType(string typeId)
        {
            // True when at least one report type has this id as parent; non-Guid ids and lookup
            // failures also give true.
            if (!Ufida.T.EAP.FormReport.UI.PageCommon.IsGuidValidate(typeId))
            {
                return true;
            }
            try
            {
                if (reportTypeService == null)
                {
                    reportTypeService = ServiceFactory.getService(typeof(IReportType)) as IReportType;
                }
                List<ReportTypeDTO> reportTypeSubDtoList = reportTypeService.GetReportTypeByParentID(new Guid(typeId));
                if (reportTypeSubDtoList.Count > 0)
                {
                    return true;
                }
                return false;
            }
            catch (Exception)
            {
                return true;
            }
        }
        /// <summary>
        /// 判断是否为系统内置模板(不能删除,只能还原)
        /// </summary>
        /// <param name="templateId"></param>
        /// <returns></returns>
        [AjaxPro.AjaxMethod()]
        public bool IsSystemTemplate(string templateId)
        {
            // A template counts as system when its type has IsSystem == 1. A non-Guid id also
            // returns true, so DelTemplate treats it as system and skips it.
            if (Ufida.T.EAP.FormReport.UI.PageCommon.IsGuidValidate(templateId))
            {
                ReportTemplateBasicDTO dto = templateService.GetTemplateBasicByID(new Guid(templateId));
                ReportTypeDTO typeDto = reportTypeService.GetReportTypeByID(new Guid(dto.TypeID));
                if (typeDto.IsSystem == 1)
                {
                    return true;
                }
                return false;
            }
            return true;
        }
        /// <summary>
        /// 检查是否有非系统模板
        /// </summary>
        /// <param name="Ids"></param>
        /// <returns></returns>
        [AjaxPro.AjaxMethod()]
        public bool HasNotSystemTemplate(string Ids)
        {
            // Takes ';'-separated template ids and returns true at the first one that is not a
            // system template. Split always yields at least one element, so the length test never
            // fails. Empty segments, such as after a trailing ';', count as system through
            // IsSystemTemplate and do not change the result.
            string[] id = Ids.Split(';');
            if (id.Length > 0)
            {
                for (int i = 0; i < id.Length; i++)
                {
                    if (!IsSystemTemplate(id[i]))
                    {
                        return true;
                    }
                }
            }
            return false;
        }
        /// <summary>
        /// 还原已删除的模板
        /// </summary>
        /// <returns></returns>
        [AjaxPro.AjaxMethod()]
        public bool RestoreTemplate(string templateIds)
        {
            try
            {
                // Passes the raw id string straight to the template service; any exception becomes
                // false.
                return templateService.RestoreTemplate(templateIds);
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// 获取关键字的查询值,并转化关键字集合
        /// </summary>
        private void GetSearchList()
        {
            // Fills _KeyDict from the query string. When typeId is longer than one character,
            // every defined keyword is loaded so each can be read from a query parameter of the
            // same name. Otherwise only the fixed "find" fields can be added.
            List<Ufida.T.EAP.FormReport.DTO.ReportKeyWordsDTO> keywordsDTOList = new List<Ufida.T.EAP.FormReport.DTO.ReportKeyWordsDTO>();
            List<Ufida.T.EAP.FormReport.DTO.ReportKeyWordsDataDTO> keywordsDataDTOList = new List<Ufida.T.EAP.FormReport.DTO.ReportKeyWordsDataDTO>();
            System.Text.StringBuilder sql = new System.Text.StringBuilder();
            if (typeId.Length > 1)
            {
                keywordsDTOList = _IKeyWords.GetAllKeyWords();
                keywordsDataDTOList = _IKeyWords.GetTemplateKeyWords(new Guid(typeId));

            }
            // For searchType "find", in any case, the seven fixed search fields go in first. A
            // keyword with one of those names is then skipped by the ContainsKey check below
            // instead of throwing.
            if (searchType.ToLower() == "find")
            {
                _KeyDict.Add("reportName", HttpGetter.GetString("reportName"));
                _KeyDict.Add("createDate", HttpGetter.GetString("createDate"));
                _KeyDict.Add("createToDate", HttpGetter.GetString("createToDate"));
                _KeyDict.Add("createor", HttpGetter.GetString("createor"));
                _KeyDict.Add("templateClass", HttpGetter.GetString("templateClass"));
                _KeyDict.Add("templateName", HttpGetter.GetString("templateName"));
                _KeyDict.Add("ReportFlag", HttpGetter.GetString("ReportFlag"));
            }
            foreach (var key in keywordsDTOList)
            {
                if (!_KeyDict.ContainsKey(key.KeyName))
                {
                    //系统审批,暂时只是默认为不需要,如果是5的话,就默认值为N
                    if (HttpGetter.GetString("ReportFlag") == "5" && key.KeyName.ToLower() == "keyproof")
                    {
                        _KeyDict.Add(key.KeyName, "N");
                    }
                    else
                    {

                        _KeyDict.Add(key.KeyName, HttpGetter.GetString(key.KeyName));
                    }
                }
            }
        }

        /// <summary>
        /// 初始右边的表格
        /// </summary>
        private void LoadRight()
        {
            // Builds the first-load grid. It reads searchType and page, rebuilds the columns and
            // fills _KeyDict when a search type is given. It then lists everything for the
            // subsystem through CreateListData("", 0) and adds the client extension script for the
            // current subsystem.
            searchType = HttpGetter.GetString("searchType");
            pageNumb = HttpGetter.GetInt("page", 1);
            InitGrid(templateList);
            if (searchType.Length > 0)
            {
                GetSearchList();
            }
            CreateListData("", 0);
            //加载编辑界面和下拉菜单
            GetExtendScript(CurrentSubSys, "", Report_ClientExtendDTO.ReportExtendType.ExtendControlList);
        }
        /// <summary>
        /// 初始列表
        /// </summary>
        /// <param name="typeId"></param>
        /// <param name="level"></param>
        private void CreateListData(string typeId, int level)
        {
            // Uses the page's own operator type.
            CreateListData(typeId, level, CurrentOperatorType);
        }
        /// <summary>
        /// 初始化表格
        /// </summary>
        /// <param name="typeId"></param>
        /// <param name="level"></param>
        /// <param name="CurrentOperatorType"></param>
        private void CreateListData(string typeId, int level, OperatorType CurrentOperatorType)
        {
            // clientTypeId keeps the id as passed. base.CurrentOperatorType is the page's mode,
            // not the parameter of the same name, which selects the branch further down. In
            // template mode a non-empty id switches the subsystem to the type's own. A root type
            // (TypeLevel 0) is then blanked so all templates of the subsystem are listed.
            clientTypeId = typeId;
            if (base.CurrentOperatorType == OperatorType.Template && typeId.Length > 0)
            {
                ReportTypeDTO dto = reportTypeService.GetReportTypeByID(new Guid(typeId));
                SetSubSys(dto.SubSysId);
                if (dto.TypeLevel == 0)
                {
                    typeId = "";
                }
            }
            System.Text.StringBuilder sql = new System.Text.StringBuilder();
            if (CurrentOperatorType == OperatorType.Template)
            {
                // Paging is reset to 50 rows on every call. pageNumb is only clamped to at least 1
                // and is not passed to the data calls below.
                PageSize = 50;
                if (templateList != null)
                {
                    templateList.PageSize = PageSize;
                }
                if (reportTypeService == null)
                {
                    reportTypeService = ServiceFactory.getService(typeof(IReportType)) as IReportType;
                }
                if (pageNumb < 1)
                {
                    pageNumb = 1;
                }
                DataTable data = GetTemplateData(CurrentSubSys.ToString(), typeId);
                templateList.DataSource = data;
            }
            else
            {
                //得到所有的数据.
                List<ReportKeyWordsDataDTO> keyDataDTOList = _IKeyWords.GetAllReportKeyValue();
                DataTable data = new DataTable();

                PageSize = 50;
                if (templateList != null)
                {
                    templateList.PageSize = PageSize;
                }
                templateList.PageSize = PageSize;
                List<ReportBasicDTO> reportBasicDTOList = new List<ReportBasicDTO>();
                if (reportService == null)
                {
                    reportService = ServiceFactory.getService(typeof(IReportInterface)) as IReportInterface;
                }
                if (pageNumb < 1)
                {
                    pageNumb = 1;
                }
                // Only "find", in any case, builds a filtered query from _KeyDict. Any other
                // searchType longer than one character leaves data as the empty DataTable created
                // above.
                if (searchType.Length > 1)
                {
                    //判断是模板数据还是报表数据
                    if (searchType.ToLower() == "find")
                    {
                        string constQuery, keyQuery;
                        constQuery = keyQuery = "";
                        GetQuery(ref constQuery, ref keyQuery);
                        reportBasicDTOList = reportService.GetReportBasicByWhere(constQuery, keyQuery, CurrentSubSys);
                        data = CreateReportData(reportBasicDTOList, keyDataDTOList);
                    }
                }
                else if (IsTemplateNode(typeId))
                {
                    //模板节点
                    data = GetReportData(CurrentSubSys.ToString(), typeId, "nodeFont", level);
                }
                else
                {
                    // Plain listing: when no search filled _KeyDict, the default year and month
                    // are seeded, so the list is limited to that period.
                    SetReportDataFirstCondition();
                    string constQuery, keyQuery;
                    constQuery = keyQuery = "";
                    //加上默认的查询条件,年于月
                    GetQuery(ref constQuery, ref keyQuery);
                    reportBasicDTOList = reportService.GetReportBasicByWhere(constQuery, keyQuery, CurrentSubSys);
                    data = CreateReportData(reportBasicDTOList, keyDataDTOList);
                }
                templateList.DataSource = data;

            }
            SetListStyle();
        }
        /// <summary>
        /// 系统内置关键字,"年,月"
        /// </summary>
        private void SetReportDataFirstCondition()
        {
            // Runs only while _KeyDict is empty, then adds KeyYear and KeyMonth. The enabled
            // period string is split on '.', and both parts are converted to int, so it must hold
            // a year and a period separated by a dot. If that year is not after the account's
            // current year, the account's current year and period are used. Otherwise the parsed
            // year is kept with the account's current period.
            if (_KeyDict.Count == 0)
            {
                string EnablePeriod = periodService.GetEnableYearAndPeriod();
                string[] periods = EnablePeriod.Split('.');
                int accountYear = -1;
                int accountPeriod = -1;
                if (periods.Length > 0)
                {
                    accountYear = Convert.ToInt32(periods[0]);
                    accountPeriod = Convert.ToInt32(periods[1]);
                }
                Ufida.T.SM.PeriodSetting.DTO.PeriodDTO enablePeriod = new Ufida.T.SM.PeriodSetting.DTO.PeriodDTO();
                Ufida.T.SM.AccountInfo.DTO.AccInformationDTO accInfo = new Ufida.T.SM.AccountInfo.DTO.AccInformationDTO();
                accInfo = PageCommon.GetAccount();
                enablePeriod = accInfo.EnablePeriod;
                if (accountYear <= enablePeriod.CurrentYear)
                {
                    accountYear = enablePeriod.CurrentYear;
                    accountPeriod = enablePeriod.CurrentPeriod;
                }
                else
                {
                    accountPeriod = enablePeriod.CurrentPeriod;
                }
                //年
                string EnableYear = "";
                if (periodService.GetYear(CurrentUser.LoginDate) < accountYear)
                {
                    EnableYear = accountYear.ToString();
                }
                else
                {
                    int year = periodService.GetYear(CurrentUser.LoginDate);
                    EnableYear = year.ToString();
                }
                _KeyDict.Add("KeyYear", EnableYear);
                //月
                string EnableMonth = "";
                if (periodService.GetYear(CurrentUser.LoginDate) < accountYear)
                {
                    EnableMonth = accountPeriod.ToString();
                }
                else if (periodService.GetYear(CurrentUser.LoginDate) == accountYear)
                {
                    if (accountPeriod < periodService.GetPeriod(CurrentUser.LoginDate))
                    {
                        int period = periodService.GetPeriod(CurrentUser.LoginDate);
                        EnableMonth = period.ToString();
                    }
                    else
                    {
                        EnableMonth = accountPeriod.ToString();
                    }
                }
                else
                {
                    EnableMonth = periodService.GetPeriod(CurrentUser.LoginDate).ToString();
                }
                _KeyDict.Add("KeyMonth", EnableMonth);
            }
        } 
        /// <summary>
        /// 设置list样式
        /// </summary>
        private void SetListStyle()
        {
            // Makes the grid read-only, with no add, no delete and no pop-up toolbar;
            // CreateListData reapplies this after every data bind.
            templateList.ReadOnly = true;
            templateList.Enabled = true;
            templateList.AllowAdd = false;
            templateList.RowHeaderVisible = true;
            templateList.ColumnSizeable = true;
            templateList.AllowDelete = false;

            templateList.ShowPopToolBar = false;
        }
        /// <summary>
        /// 节点点击后得到模板的数据列表
        /// </summary>
        /// <param name="subSysId">子系统ID</param>
        /// <param name="typeId">类别id</param>
        /// <returns></returns>
        [AjaxPro.AjaxMethod()]
        public DataTable GetTemplateData(string subSysId, string typeId)
        {
            // Ajax method returning the template rows for a node. It lists the templates of the
            // given type, or of the whole subsystem when typeId is empty. CreateTemplateData
            // converts them to rows, looking up type names among the subsystem's types. subSysId
            // is converted by SubSysConvert and is also passed on for each row's subSys column.
            ReportSubSysDTO subSysEnum = base.SubSysConvert(subSysId);
            SetSubSys(typeId);
            List<ReportTypeDTO> reportTypeSubDtoList = reportTypeService.GetReportTypeBySubSysId(subSysEnum);
            List<ReportTemplateBasicDTO> tempDTO = null;
            if (typeId.Length > 0)
            {
                tempDTO = templateService.GetTemplateBasicByTypeID(subSysEnum, new Guid(typeId));
            }
            else
            {
                tempDTO = templateService.GetTemplateBasicBySubSys(subSysEnum);
            }
            return CreateTemplateData(tempDTO, reportTypeSubDtoList, subSysId);
        }
        /// <summary>
        /// 节点点击后得到报表的数据列表
        /// </summary>
        /// <param name="subSysId">子系统ID</param>
        /// <param name="typeId">类别ID</param>
        /// <param name="nodeCss">节点样式</param>
        /// <param name="level">当前节点的等级</param>
        /// <returns></returns>
        [AjaxPro.AjaxMethod()]
        public DataTable GetReportData(string subSysId, string typeId, string nodeCss, int level)
        {
            // Ajax method returning report rows. With a node level above 0 and an id longer than
            // one character, nodeCss "nodeFont" (any case) reads the template's reports and any
            // other value reads the type's reports. Otherwise all reports of the subsystem are
            // read. A report is kept only if the user has Read on its GetMenuCode(templateId,
            // "ReportData", subSysId) code. CreateReportData then checks Read again, with codes
            // computed for subsystem "GL".
            ReportSubSysDTO subSysEnum = base.SubSysConvert(subSysId);
            List<ReportBasicDTO> dto = new List<ReportBasicDTO>();
            List<ReportBasicDTO> rawDto = new List<ReportBasicDTO>();
            //得到所有的数据.
            List<ReportKeyWordsDataDTO> keyDataDTOList = _IKeyWords.GetAllReportKeyValue();
            //模板ID,level为0表示是节点
            if (typeId.Length > 1 && level > 0)
            {
                if (string.Compare(nodeCss, "nodeFont", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    rawDto = reportService.GetReportBasicByTemplateID(new Guid(typeId));
                }
                else
                {
                    rawDto = reportService.GetReportBasicByTypeID(new Guid(typeId));
                }
            }
            else
            {
                rawDto = reportService.GetReportBasicBySubSys(subSysEnum); 
            }
            //权限验证
            string CurMenuCode;
            foreach (ReportBasicDTO reportDto in rawDto)
            {
                  CurMenuCode = GetMenuCode(reportDto.TemplateId, "ReportData", subSysId);
                  if (HasReportAuth(CurMenuCode))
                  {
                    dto.Add(reportDto);
                  }
            }
            return CreateReportData(dto, keyDataDTOList);
        }
        //权限验证
        private bool HasReportAuth(string menucode)
        {
          // True when the current user holds the "Read" function right on the given menu code.
          IHoldFunctionAuthService holdFuncService = ServiceFactory.getService(typeof(IHoldFunctionAuthService)) as IHoldFunctionAuthService;
          return holdFuncService.IsHasAuth(CurrentUser.UserID, menucode, "Read");
        }
         
        /// <summary>
        /// 生成报表table
        /// </summary>
        /// <param name="dtoList"></param>
        /// <param name="keyList"></param>
        /// <returns></returns>
        private DataTable CreateReportData(List<ReportBasicDTO> dtoList, List<ReportKeyWordsDataDTO> keyList)
        {
            // Builds one grid row for each report the user may read. Template names come from a
            // list fetched once; year, month and department come from GetCurReportKeyValue. Null
            // or empty input yields the table with its columns but no rows, so the grid keeps its
            // layout. Dates are stored as yyyy-MM-dd text because every column is a string column.
            DataTable dt = CreateReportTable();
            //得到所有的模板
            List<ReportTemplateBasicDTO> templateDtoList = templateService.GetAllTemplateBasic();
            if (dtoList != null && dtoList.Count > 0)
            {
                string[] keyValue = new string[3];
                
                //权限验证
                string CurMenuCode;
                foreach(var dto in dtoList)
                { 
                    CurMenuCode = GetMenuCode(dto.TemplateId, "ReportData", "GL");
                    if (HasReportAuth(CurMenuCode))
                    {
                        //匹配关键字
                        keyValue = GetCurReportKeyValue(dto.ReportID, keyList);
                        DataRow row = dt.NewRow();
                        row["DataId"] = dto.ReportID;
                        row["reportType"] = GetTemplateName(dto.TemplateId, templateDtoList);
                        row["ReportCode"] = dto.ReportCode;
                        row["reportName"] = dto.ReportName;
                        row["creator"] = dto.Createor;
                        row["createDate"] = dto.CreateDate.ToString("yyyy-MM-dd");
                        row["reportFlag"] = Ufida.T.EAP.FormReport.UI.FormReportCommon.ReportTypeName(dto.ReportFlag);
                        row["memo"] = dto.Memo;
                        row["TypeId"] = dto.TypeID;
                        row["TemplateId"] = dto.TemplateId;
                        row["year"] = keyValue[0];
                        row["month"] = keyValue[1];
                        row["depart"] = keyValue[2];
                        dt.Rows.Add(row);
                    }
                }
            }
            return dt;
        }

        /// <summary>
        /// 取模板名称
        /// </summary>
        /// <param name="templateId"></param>
        /// <param name="source"></param>
        /// <returns></returns>
        private string GetTemplateName(string templateId, List<ReportTemplateBasicDTO> source)
        {
            // Linear, case-insensitive search by TemplateID; an unknown id gives an empty name,
            // not an error.
            foreach (var dto in source)
            {
                if (string.Compare(dto.TemplateID, templateId, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return dto.TemplateName;
                }
            }
            return "";
        }
        /// <summary>
        /// 生成模板相关数据列表
        /// </summary>
        /// <param name="dtoList"></param>
        /// <param name="dtoListType"></param>
        /// <returns></returns>
        private DataTable CreateTemplateData(List<ReportTemplateBasicDTO> dtoList, List<ReportTypeDTO> dtoListType, string CurrentSubSys)
        {
            // The CurrentSubSys parameter shadows the page property of the same name. Here it is
            // the subsystem string passed to GetTemplateData, and GetSubSysName shows it in every
            // row.
            DataTable dt = CreateTemplateTable();
            if (dtoList != null)
            {
                string typeName = "";
                foreach (ReportTemplateBasicDTO dto in dtoList)
                {
                    DataRow row = dt.NewRow();
                    typeName = GetTypeNameTypeID(dto.TypeID, dtoListType);
                    row["templateType"] = typeName;
                    row["DataId"] = dto.TemplateID;
                    row["Code"] = dto.Code;
                    row["templateName"] = dto.TemplateName;
                    row["subSys"] = GetSubSysName(CurrentSubSys);
                    row["creator"] = dto.Creator;
                    row["updater"] = dto.Updater;
                    // Compares the ToString forms with DateTime.MaxValue. An update date equal to
                    // MaxValue is shown blank; any other is shown as yyyy-MM-dd.
                    if (dto.UpdateDate.ToString() == DateTime.MaxValue.ToString())
                    {
                        row["updateDate"] = "";
                    }
                    else
                    {
                        row["updateDate"] = dto.UpdateDate.ToString("yyyy-MM-dd");
                    }
                    // An InSubSys of 1 selects resource FP0023; any other value selects FP0024.
                    row["inSubSys"] = dto.InSubSys == 1 ? GetResourceName("FP0023") : GetResourceName("FP0024");
                    row["TypeId"] = dto.TypeID.ToString();
                    dt.Rows.Add(row);
                }
            }
            return dt;
        }
        /// <summary>
        /// 搜索出机构,年,月
        /// </summary>
        /// <param name="reportId"></param>
        /// <param name="keyList"></param>
        /// <returns></returns>
        private string[] GetCurReportKeyValue(string reportId, List<ReportKeyWordsDataDTO> keyList)
        {
            // Returns [year, month, department] for a report. It scans all keyword values and
            // keeps those whose ID equals reportId, ignoring case. KeyYear, KeyMonth and
            // KeyDeptName, in any case, go to slots 0, 1 and 2, and the scan stops once three
            // matches are counted. A keyword the report lacks leaves its slot null.
            string[] keyValue = new string[3];
            int j = 0;
            foreach (ReportKeyWordsDataDTO dto in keyList)
            {
                if (string.Compare(Convert.ToString(dto.ID), reportId, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    if (string.Compare(dto.KeyName, "keyyear", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        keyValue[0] = dto.KeyValue;
                        j++;
                    }
                    if (string.Compare(dto.KeyName, "KeyMonth", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        keyValue[1] = dto.KeyValue;
                        j++;
                    }
                    if (string.Compare(dto.KeyName, "KeyDeptName", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        keyValue[2] = dto.KeyValue;
                        j++;
                    }
                    if (j == 3)
                    {
                        break;
                    }
                }
            }
            return keyValue;
        }
        /// <summary>
        /// 通过类别ID取类别名称
        /// </summary>
        /// <param name="typeID"></param>
        /// <param name="dtoList"></param>
        /// <returns></returns>
        private string GetTypeNameTypeID(string typeID, List<ReportTypeDTO> dtoList)
        {
            // Linear, case-insensitive lookup of a type name by id; an unknown id gives an empty
            // string.
            foreach (ReportTypeDTO dto in dtoList)
            {
                if (string.Compare(dto.TypeID, typeID, StringComparison.OrdinalIgnoreCase) == 0)
                {
                    return dto.TypeName;
                }
            }
            return "";
        }
        /// <summary>
        /// 初始化模板的工具条
        /// </summary>
        private void InitTemplateToolBar()
        {
            InitImgToolBar();
            InitTemplateMenu();
        }

        /// <summary>
        /// Menu code for the page's own mode and subsystem, used for the toolbar buttons and
        /// RegTask. ReportData on a Ledger account uses the MenuCode of the template named by the
        /// query-string typeId; without one it gives "FIR20" for QT or the subsystem name plus
        /// "02". Other ReportData gives "FIR20". Template mode gives "FIR01" for QT or the
        /// subsystem name plus "01", so a subsystem named X gives "X01". This overload does not
        /// refresh accountType first.
        /// </summary>
        private string GetMenuCode()
        {
            string tempId = typeId;
            string CurMenuCode = "";
            if (CurrentOperatorType == OperatorType.ReportData)
            {
                if (accountType == AccountType.Ledger)
                {
                    ReportTemplateBasicDTO model = new ReportTemplateBasicDTO();
                    if (PageCommon.IsGuidValidate(tempId))
                    {
                        model = templateService.GetTemplateBasicByID(new Guid(tempId));
                    }
                    if (model == null || model.MenuCode.Length < 1)
                    {
                        if (CurrentSubSys == ReportSubSysDTO.QT)
                        {
                            CurMenuCode = "FIR20";
                        }
                        else
                        {

                            CurMenuCode = CurrentSubSys + "02";
                        }
                    }
                    else
                    {
                        CurMenuCode = model.MenuCode;
                    }
                }
                else
                {
                    CurMenuCode = "FIR20";
                }
            }
            else
            {
                if (CurrentSubSys == ReportSubSysDTO.QT)
                {
                    CurMenuCode = "FIR01";
                }
                else
                {
                    CurMenuCode = CurrentSubSys + "01";
                }
            }
            return CurMenuCode;
        }

        /// <summary>
        /// Same decision as GetMenuCode(), but with the mode and subsystem passed as strings and
        /// accountType refreshed first. The subsystem is lowercased, so non-QT codes come out in
        /// lower case: subsystem "X" gives "x01" in Template mode and "x02" in ledger ReportData
        /// mode without a template menu code. Any mode string other than "ReportData" follows the
        /// Template branch.
        /// </summary>
        private string GetMenuCode(string typeid, string CurrentOperatorType, string CurrentSubSys)
        {
            string tempId = typeid;
            GetAccountState();
            string CurMenuCode = "";
            CurrentSubSys = CurrentSubSys.ToLower();
            if (CurrentOperatorType == OperatorType.ReportData.ToString())
            {
                if (accountType == AccountType.Ledger)
                {
                    ReportTemplateBasicDTO model = new ReportTemplateBasicDTO();
                    if (PageCommon.IsGuidValidate(tempId))
                    {
                        model = templateService.GetTemplateBasicByID(new Guid(tempId));
                    }
                    if (model == null || model.MenuCode.Length < 1)
                    {
                        if (CurrentSubSys == ReportSubSysDTO.QT.ToString().ToLower())
                        {
                            CurMenuCode = "FIR20";
                        }
                        else
                        {

                            CurMenuCode = CurrentSubSys + "02";
                        }
                    }
                    else
                    {
                        CurMenuCode = model.MenuCode;
                    }
                }
                else
                {
                    CurMenuCode = "FIR20";
                }
            }
            else
            {
                if (CurrentSubSys == ReportSubSysDTO.QT.ToString().ToLower())
                {
                    CurMenuCode = "FIR01";
                }
                else
                {
                    CurMenuCode = CurrentSubSys + "01";
                }
            }
            return CurMenuCode;
        }
       
        /// <summary>
        /// Takes the mode as a string and the subsystem from the page property, so its non-QT codes
        /// keep the enum's spelling, such as "X02". It refreshes accountType first.
        /// </summary>
        private string GetMenuCode(string typeId, string CurrentOperatorType)
        {
            string tempId = typeId;
            GetAccountState();
            string CurMenuCode = "";
            if (CurrentOperatorType == OperatorType.ReportData.ToString())
            {
                if (accountType == AccountType.Ledger)
                {
                    ReportTemplateBasicDTO model = new ReportTemplateBasicDTO();
                    if (PageCommon.IsGuidValidate(tempId))
                    {
                        model = templateService.GetTemplateBasicByID(new Guid(tempId));
                    }
                    if (model == null || model.MenuCode.Length < 1)
                    {
                        if (CurrentSubSys == ReportSubSysDTO.QT)
                        {
                            CurMenuCode = "FIR20";
                        }
                        else
                        {

                            CurMenuCode = CurrentSubSys + "02";
                        }
                    }
                    else
                    {
                        CurMenuCode = model.MenuCode;
                    }
                }
                else
                {
                    CurMenuCode = "FIR20";
                }
            }
            else
            {
                if (CurrentSubSys == ReportSubSysDTO.QT)
                {
                    CurMenuCode = "FIR01";
                }
                else
                {
                    CurMenuCode = CurrentSubSys + "01";
                }
            }
            return CurMenuCode;
        }
        /// <summary>
        /// 初始表格工具条
        /// </summary>
        /// <param name="typeId"></param>
        /// <returns></returns>
        [AjaxPro.AjaxMethod()]
        public object[] SetReportToolBar(string typeId)
        {
            // Ajax method returning the toolbar button names for a report node. An empty typeId,
            // or any failure while reading the buttons, gives the fixed pair "Import" and "Exit".
            // The menu code is computed before the empty check, so that lookup runs, and may read
            // a template, even when its result is not used.
            ArrayList list = new ArrayList();
            string CurMenuCode = GetMenuCode(typeId, "ReportData");
            if (typeId.Length < 1)
            {
                object[] strMenu1 = new object[2];
                strMenu1[0] = "Import";
                strMenu1[1] = "Exit";
                return strMenu1;
            }
            else
            {
                try
                {
                    IBusinessAdpterService bisnessAdpter = ServiceFactory.getService(typeof(IBusinessAdpterService)) as IBusinessAdpterService;

                    IList<ToolButtonInfo> toolBarInfoList = bisnessAdpter.getToolBarButtons(CurMenuCode, 1);

                    foreach (ToolButtonInfo toolInfo in toolBarInfoList)
                    {
                        list.Add(toolInfo.Name);
                    }
                }
                catch
                {
                    object[] strMenu1 = new object[2];
                    strMenu1[0] = "Import";
                    strMenu1[1] = "Exit";
                    return strMenu1;
                }
                return list.ToArray();
            }
        }
        /// <summary>
        /// 删除选中的模板
        /// </summary>
        /// <param name="templateId"></param>
        /// <returns></returns>
        [AjaxPro.AjaxMethod()]
        public string DelTemplate(string templateId)
        {
            // Ajax delete of ';'-separated template ids. A template with reports (HasReportData
            // with "nodeFont") or a system template is skipped with a resource message whose {0}
            // becomes the template name. Other templates are deleted and logged. The result
            // gathers messages, each preceded by "\r\n", and failed ids joined by ';'; an empty
            // string means everything was removed. An exception stops the loop and appends one
            // more message for the template being handled.
            string delId = "";
            string message = ResourceHelper.GetResourceValue("FormReport", "FPT0001").Trim();
            //判断是否为系统内置的模板
            ReportTemplateBasicDTO dto = new ReportTemplateBasicDTO();
            bool blresult = false;
            String[] templateIds = templateId.Split(';');
            try
            {
                for (int i = 0; i < templateIds.Length; i++)
                {
                    if (templateIds[i].Length > 0)
                    {
                        dto = templateService.GetTemplateBasicByID(new Guid(templateIds[i]));
                            if (HasReportData(templateIds[i], "nodeFont", CurrentSubSys.ToString()))
                        {                
                            //有数据不能删除
                            message = ResourceHelper.GetResourceValue("FormReport", "FPT0001").Trim();
                            message = message.Replace("{0}", dto.TemplateName);
                            delId += "\r\n" + message;
                            continue;
                        }
                        else if (IsSystemTemplate(templateIds[i]))
                        {
                            message = ResourceHelper.GetResourceValue("FormReport", "FPTool0050").Trim();
                            message = message.Replace("{0}", dto.TemplateName);
                            delId += "\r\n" + message;
                            continue;
                        }
                        else
                        {
                            blresult = templateService.DelTemplate(new Guid(templateIds[i]));
                        }
                    }
                    if (!blresult)
                    {
                        //删除失败.
                        delId += delId.Length > 1 ? ";" + templateIds[i] : templateIds[i];
                    }
                    else
                    {
                        // Only successful deletions are logged, with the template's code and name
                        // in the log texts.
                        operationService.AddLog(BringType.UI, "FIR01", "Delete", "删除T-UFO模板" + dto.Code, Status.SUCESS, dto.MenuCode, "删除T-UFO模板" + dto.TemplateName);
                    }
                }
            }
            catch (Exception)
            {
                message = ResourceHelper.GetResourceValue("FormReport", "FPT0001").Trim();
                message = message.Replace("{0}", dto.TemplateName);
                delId += "\r\n" + message;
            }
            return delId;
        }
        /// <summary>
        /// 删除报表
        /// </summary>
        /// <param name="reportIds"></param>
        /// <returns></returns>
        [AjaxPro.AjaxMethod()]
        public string DelReport(string reportIds)
        {
            // Ajax delete of ';'-separated report ids: each report is deleted, then its rows in
            // the formula-value store. Failed ids are joined with ';' in the result, and an empty
            // string means all succeeded. Nothing here catches exceptions, so a non-Guid id makes
            // new Guid throw to the AjaxPro caller.
            string delId = "";
            bool blresult = false;
            String[] reportId = reportIds.Split(';');
            if (reportService == null)
            {
                reportService = ServiceFactory.getService(typeof(IReportInterface)) as IReportInterface;
            }

            //删除报表时删除报表公式值表中的数据
            IReportFormulaValue reportformulaservice = ServiceFactory.getService(typeof(IReportFormulaValue)) as IReportFormulaValue;


            for (int i = 0; i < reportId.Length; i++)
            {
                if (reportId[i].Length > 0)
                {
                    //报表删除
                    blresult = reportService.DelReportByID(new Guid(reportId[i]));
                    //删除报表公式值表中的关于报表的数据
                    blresult = reportformulaservice.DelReportFormulaValueByReportId(new Guid(reportId[i]));
                }
                if (!blresult)
                {
                    //删除失败.
                    delId += delId.Length > 1 ? ";" + reportId[i] : reportId[i];
                }
            }
            return delId;
        }
        /// <summary>
        /// 生成模板表
        /// </summary>
        /// <returns></returns>
        private DataTable CreateTemplateTable()
        {
            // Column names match the template-mode grid columns in InitGrid. All columns are
            // strings, so values are formatted before they are stored.
            DataTable dt = new DataTable();
            DataColumn colDataId = new DataColumn("DataId", typeof(string));
            dt.Columns.Add(colDataId);
            DataColumn colinput = new DataColumn("Code", typeof(string));
            dt.Columns.Add(colinput);
            DataColumn coltemplateName = new DataColumn("templateName", typeof(string));
            dt.Columns.Add(coltemplateName);
            DataColumn coltemplatetype = new DataColumn("templateType", typeof(string));
            dt.Columns.Add(coltemplatetype);
            DataColumn colsubSys = new DataColumn("subSys", typeof(string));
            dt.Columns.Add(colsubSys);
            DataColumn colCreator = new DataColumn("creator", typeof(string));
            dt.Columns.Add(colCreator);
            DataColumn colupdater = new DataColumn("updater", typeof(string));
            dt.Columns.Add(colupdater);
            DataColumn colupdateDate = new DataColumn("updateDate", typeof(string));
            dt.Columns.Add(colupdateDate);
            DataColumn colinSubSys = new DataColumn("inSubSys", typeof(string));
            dt.Columns.Add(colinSubSys);
            DataColumn colTypeId = new DataColumn("TypeId", typeof(string));
            dt.Columns.Add(colTypeId);
            return dt;
        }
        /// <summary>
        /// 生成报表表
        /// </summary>
        /// <returns></returns>
        private DataTable CreateReportTable()
        {
            // Column names match the report-mode grid columns and the keys CreateReportData
            // writes. DataTable falls back to a case-insensitive lookup when a name is unique, so
            // "ReportCode" there resolves to reportCode here.
            DataTable dt = new DataTable();
            DataColumn colDataId = new DataColumn("DataId", typeof(string));
            dt.Columns.Add(colDataId);
            DataColumn colreportCode = new DataColumn("reportCode", typeof(string));
            dt.Columns.Add(colreportCode);
            DataColumn colreportName = new DataColumn("reportName", typeof(string));
            dt.Columns.Add(colreportName);
            DataColumn colreportType = new DataColumn("reportType", typeof(string));
            dt.Columns.Add(colreportType);
            DataColumn colCreator = new DataColumn("creator", typeof(string));
            dt.Columns.Add(colCreator);
            DataColumn colCreateDate = new DataColumn("createDate", typeof(string));
            dt.Columns.Add(colCreateDate);
            DataColumn colReportFlag = new DataColumn("reportFlag", typeof(string));
            dt.Columns.Add(colReportFlag);
            DataColumn colMemo = new DataColumn("memo", typeof(string));
            dt.Columns.Add(colMemo);
            DataColumn colYear = new DataColumn("year", typeof(string));
            dt.Columns.Add(colYear);
            DataColumn colMonth = new DataColumn("month", typeof(string));
            dt.Columns.Add(colMonth);
            DataColumn colDepart = new DataColumn("depart", typeof(string));
            dt.Columns.Add(colDepart);
            DataColumn colTypeId = new DataColumn("TypeId", typeof(string));
            dt.Columns.Add(colTypeId);
            DataColumn colTemplateId = new DataColumn("TemplateId", typeof(string));
            dt.Columns.Add(colTemplateId);
            return dt;
        }
        /// <summary>
        /// 生成还原模板的数据集
        /// </summary>
        /// <returns></returns>
        private DataTable CreateRestoreTable()
        {
            DataTable dt = new DataTable();
            DataColumn colDataId = new DataColumn("DataId", typeof(string));
            dt.Columns.Add(colDataId);
            DataColumn colOldTemplageName = new DataColumn("OldTemplageName", typeof(string));
            dt.Columns.Add(colOldTemplageName);
            DataColumn colNewTemplateName = new DataColumn("NewTemplateName", typeof(string));
            dt.Columns.Add(colNewTemplateName);
            return dt;
        }
        /// <summary>
        /// 转义SQL字符串中的单引号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeSqlValue(string value)
        {
            // Doubles every single quote so a value can sit inside a quoted SQL literal; it's
            // becomes it''s, and null becomes an empty string.
            return value == null ? "" : value.Replace("'", "''");
        }
        /// <summary>
        /// 生成查询条件
        /// </summary>
        /// <param name="constQuery"></param>
        /// <param name="keyQuery"></param>
        private void GetQuery(ref string constQuery, ref string keyQuery)
        {
            // Turns _KeyDict into two strings for GetReportBasicByWhere. constQuery holds
            // conditions on report columns joined with And; keyQuery is a nested select of report
            // IDs from EAP_ReportKeyWordsData. Keys and values are lowercased first, and entries
            // with empty values are skipped. Keys starting with "key" become keyword conditions, a
            // fixed set of field names become column conditions, and any other key is ignored.
            string constWhere = "";
            string sqlwhere = "";
            // As a side effect, defaultTypeId is refreshed from the query string.
            defaultTypeId = HttpGetter.GetString("typeId");
            //分两步 
            //第一步先排除掉查询是普通字段的数据 常量的 描述 录入人 创建时间
            int queryIndex = 1;
            string curKey = "";
            string curValue = "";
            string tempSql = "";
            foreach (var key in _KeyDict)
            {
                curValue = key.Value.ToLower();
                curKey = key.Key.ToLower();
                //对审批进行特殊处理
                if (curKey.ToLower() == "keyproof")
                {
                    //将1转为Y
                    if (curValue == "1")
                    {
                        curValue = "Y";
                    }
                    //将0转为N
                    if (curValue == "0")
                    {
                        curValue = "N";
                    }
                }
                if (curValue.Length > 0)
                {
                    // Each keyword narrows the previous set of IDs. For KeyMonth "6" then
                    // KeyDeptName "Ab", the first yields select ID from EAP_ReportKeyWordsData
                    // Where (KeyName='keymonth' And KeyValue like '%6%'). The second wraps it:
                    // select distinct ID from EAP_ReportKeyWordsData where ID in( first ) And
                    // KeyName='keydeptname' And KeyValue like '%ab%'.
                    if (curKey.StartsWith("key"))
                    {
                        if (queryIndex == 1)
                        {
                            tempSql = " select ID from EAP_ReportKeyWordsData Where  (KeyName='" + EscapeSqlValue(curKey) + "' And KeyValue like '%" + EscapeSqlValue(curValue) + "%') ";
                            sqlwhere = tempSql;
                        }
                        else
                        {
                            tempSql = "  KeyName='" + EscapeSqlValue(curKey) + "' And KeyValue like '%" + EscapeSqlValue(curValue) + "%'";
                            sqlwhere = @" select distinct ID  from EAP_ReportKeyWordsData where ID in( " + sqlwhere + ")  And " + tempSql;
                        }
                        queryIndex++;
                    }
                    else if (curKey.ToLower() == "templateclass" && curValue.Length > 0)
                    {
                        // templateclass holds comma-separated type ids, and templates of those
                        // types or of their child types qualify. For "a,b" the condition is TypeID
                        // IN('a','b') or TypeID in(SELECT ID FROM eap_reporttype WHERE IdParent in
                        // ('a','b')).
                        string curSql = "";
                        foreach (string str in curValue.Split(','))
                        {
                            if (curSql != "") curSql = curSql + ",";
                            curSql = curSql + "'" + EscapeSqlValue(str) + "'";
                        }
                        tempSql = "TemplateId in (SELECT TemplateID FROM EAP_ReportTemplateBasic WHERE TypeID IN("
                            + curSql
                            + ") or TypeID in(SELECT ID FROM eap_reporttype WHERE IdParent in (" + curSql + ")))";
                        constWhere = constWhere + (constWhere.Length > 0 ? " And " + tempSql : tempSql);
                    }
                    else if (curKey.ToLower() == "templatename" && curValue.Length > 0)
                    {
                        // templatename holds comma-separated template ids, not names, and becomes
                        // TemplateId in ('id1','id2').
                        string curSql = "";
                        foreach (string str in curValue.Split(','))
                        {
                            if (curSql != "") curSql = curSql + ",";
                            curSql = curSql + "'" + EscapeSqlValue(str) + "'";
                        }
                        tempSql = "TemplateId in (" + curSql + ")";
                        constWhere = constWhere + (constWhere.Length > 0 ? " And " + tempSql : tempSql);
                    }
                    else if (curKey.ToLower() == "createor" && curValue.Length > 0)
                    {
                        tempSql = curKey + " like '%" + EscapeSqlValue(curValue) + "%'";
                        constWhere = constWhere + (constWhere.Length > 0 ? " And " + tempSql : tempSql);
                    }
                    else if (curKey.ToLower() == "reportname" && curValue.Length > 0)
                    {
                        tempSql = curKey + " like '%" + EscapeSqlValue(curValue) + "%'";
                        constWhere = constWhere + (constWhere.Length > 0 ? " And " + tempSql : tempSql);
                    }
                    else if (curKey.ToLower() == "createdate" && curValue.Length > 0)
                    {
                        tempSql = curKey + " >= '" + EscapeSqlValue(curValue) + "'";
                        constWhere = constWhere + (constWhere.Length > 0 ? " And " + tempSql : tempSql);
                    }
                    else if (curKey.ToLower() == "createtodate" && curValue.Length > 0)
                    {
                        // One day is added to the end date, so a report created at any time on
                        // that day still satisfies <=.
                        tempSql = " createdate<=dateAdd(d,1,'" + EscapeSqlValue(curValue) + "')";
                        constWhere = constWhere + (constWhere.Length > 0 ? " And " + tempSql : tempSql);
                    }
                    else if (curKey.ToLower() == "reportflag" && curValue.Length > 0 && curValue != "0")
                    {
                        int reportFlag;
                        if (int.TryParse(curValue, out reportFlag))
                        {
                            tempSql = " ReportFlag=" + reportFlag;
                            constWhere = constWhere + (constWhere.Length > 0 ? " And " + tempSql : tempSql);
                        }
                    }

                }
            }
            // Callers pass an empty constQuery, so the result is constWhere alone; a non-empty
            // constQuery would be joined to it with " and ".
            constQuery = constQuery + (constQuery.Length > 0 && constWhere.Length > 0 ? " and " + constWhere : constWhere);
            keyQuery = sqlwhere;
        }
        /// <summary>
        /// 支持查询的字段
        /// </summary>
        /// <param name="field"></param>
        /// <returns></returns>
        private bool ContainField(string field)
        { 
            if (string.Compare(field, "CreateDate".ToLower(), StringComparison.OrdinalIgnoreCase) == 0)
            {
                return true;
            }
            if (string.Compare(field, "Createor".ToLower(), StringComparison.OrdinalIgnoreCase) == 0)
            {
                return true;
            }
            if (string.Compare(field, "Memo".ToLower(), StringComparison.OrdinalIgnoreCase) == 0)
            {
                return true;
            }
            if (string.Compare(field, "ReportName".ToLower(), StringComparison.OrdinalIgnoreCase) == 0)
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 检查一组报表能否合并
        /// </summary>
        /// <param name="reportIds"></param>
        /// <returns></returns>
        [AjaxPro.AjaxMethod()]
        public bool CheckCombineReport(string reportIds, string templateId)
        {
            // Ajax check that all listed reports share one template. It is true when every
            // report's TemplateId equals the first one's, ignoring case, and also true when no
            // report is found.
            List<string> ids = Ufida.T.EAP.FormReport.UI.FormReportCommon.DealId(reportIds);
            string[] rids = ids.ToArray();
            List<ReportBasicDTO> srcDTO = reportService.GetReportBasicByIds(rids);
            string tempId = "";
            if (srcDTO != null && srcDTO.Count > 0)
            {
                tempId = srcDTO[0].TemplateId;
                foreach (ReportBasicDTO dto in srcDTO)
                {
                    if (string.Compare(dto.TemplateId, tempId, StringComparison.OrdinalIgnoreCase) != 0)
                    {
                        return false;
                    }
                }
                templateId = srcDTO[0].TemplateId;
            }
            return true;
        }
        /// <summary>
        /// 将一组报表合并
        /// </summary>
        /// <param name="reportIds"></param>
        /// <returns></returns>
        [AjaxPro.AjaxMethod()]
        public string CombineReport(string reportIds, string templateId)
        {
            // Ajax merge of several reports into one Combine report. It returns the resulting
            // report id on success and "" on any failure. For an invalid template id, or reports
            // from different templates, it returns fixed message text, so the client has to tell
            // an id from a message.
            List<string> ids = Ufida.T.EAP.FormReport.UI.FormReportCommon.DealId(reportIds);
            string[] rids = ids.ToArray();
            string reportId = ObjectID.NewObjectID().ToString();
            bool bIsExist = false;
            ReportTemplateBasicDTO templateBasic = null;
            ReportTemplateFormatDTO templateFormat = new ReportTemplateFormatDTO();
            ReportBasicDTO reportBasic = new ReportBasicDTO();
            if (!PageCommon.IsGuidValidate(templateId))
            {
                return "模板错误";
            }
            if (reportService == null)
            {
                reportService = ServiceFactory.getService(typeof(IReportInterface)) as IReportInterface;
            }
            List<ReportBasicDTO> srcDTO = reportService.GetReportBasicByIds(rids);
            string tempId = "";
            if (srcDTO != null && srcDTO.Count > 0)
            {
                // When reports are found, the template of the first one replaces the templateId
                // argument.
                tempId = srcDTO[0].TemplateId;
                if (!CheckCombineReport(reportIds, templateId))
                {
                    return "不同模板的报表不能合并";
                }
                templateId = srcDTO[0].TemplateId;
            }
            if (templateService == null)
            {
                templateService = ServiceFactory.getService(typeof(ITemplateInterface)) as ITemplateInterface;
            }
            templateBasic = templateService.GetTemplateBasicByID(new Guid(templateId));
            SetSubSys(templateBasic.SubSysId);
            List<ReportKeyWordsDataDTO> keyDataList = new List<ReportKeyWordsDataDTO>();
            // The new report's key values start from the template's keyword list. Department is
            // set to the FPTool0063 resource text, and any KeyProof entry is removed, to be added
            // back below as "N".
            SetKeyList(keyDataList, templateId);
            ReportKeyWordsDataDTO delKeyProof = new ReportKeyWordsDataDTO();
            foreach (ReportKeyWordsDataDTO dto in keyDataList)
            {
                if (string.Compare(dto.KeyName.ToLower(), "KeyDeptName", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    dto.KeyValue = GetResourceName("FPTool0063");
                }
                if (string.Compare(dto.KeyName.ToLower(), "KeyProof", StringComparison.OrdinalIgnoreCase) == 0)
                {
                    delKeyProof = dto;
                }
            }
            // If no KeyProof entry existed, delKeyProof is a fresh object not in the list, and
            // Remove does nothing.
            keyDataList.Remove(delKeyProof);
            // HasSameReport returns "false" unless a report already exists for the login year, the
            // login period and the same department text. If one exists, the report matching the
            // template and key values is looked up. When found, its id and record are reused, so
            // the merge updates it instead of creating a new one. Duplicate key names make
            // Dictionary.Add throw, outside the try block.
            if (HasSameReport(templateId) != "false")
            {
                Dictionary<string, ReportKeyWordsDataDTO> keyDataDictionary = new Dictionary<string, ReportKeyWordsDataDTO>();
                foreach (ReportKeyWordsDataDTO dto in keyDataList)
                {
                    keyDataDictionary.Add(dto.KeyName, dto);
                }
                string constQuery = "TemplateId='" + templateId + "'";
                string keyQuery = reportService.CreateKeyQuery(keyDataDictionary);
                List<ReportBasicDTO> commonCombine = reportService.GetReportBasicByWhere(constQuery, keyQuery, CurrentSubSys);
                if (commonCombine.Count > 0)
                {
                    reportId = commonCombine[0].ReportID;
                    reportBasic = commonCombine[0];
                }
                bIsExist = true;
            }
            List<ReportTemplateModelDTO> templateModel = new List<ReportTemplateModelDTO>();
            templateModel = templateService.GetTemplateModelByID(new Guid(templateId));
            templateFormat = templateService.GetTemplateFormatByID(new Guid(templateId));
            // SumReportData returns summed cell data per sheet number; only template sheets
            // present in it are written.
            Dictionary<int, DataTable> source = reportService.SumReportData(rids);
            ReportKeyWordsDataDTO keyDataDTO = new ReportKeyWordsDataDTO();
            keyDataDTO.ID = reportId;
            keyDataDTO.KeyDataType = ReportKeyWordsDataTypeDTO.Const;
            keyDataDTO.KeyName = "KeyProof";
            keyDataDTO.KeyValue = "N";
            // Every keyword row, including the new KeyProof "N", is re-stamped with the final
            // report id.
            keyDataList.Add(keyDataDTO);
            foreach (ReportKeyWordsDataDTO dto in keyDataList)
            {
                dto.ID = reportId;
            }
            try
            {
                // With no summed data nothing is written, and the result is an empty string.
                if (source.Count > 0)
                {
                    reportBasic.ReportID = reportId;
                    reportBasic.ReportFlag = ReportFlagDTO.Combine;
                    reportBasic.Memo = GetResourceName("FPTool0016");
                    reportBasic.Createor = CurrentUser.PersonName;
                    reportBasic.CreateDate = CurrentUser.LoginDate;
                    reportBasic.TemplateId = templateId;
                    reportBasic.ReportName = GetResourceName("FPTool0016");
                    reportBasic.UpdateID = reportId;
                    reportBasic.SubSysId = templateBasic.SubSysId;
                    List<ReportDataDTO> sourceData = new List<ReportDataDTO>();
                    foreach (ReportTemplateModelDTO dto in templateModel)
                    {
                        if (!source.ContainsKey(dto.Sheet))
                        {
                            continue;
                        }
                        ReportDataDTO reportData = new ReportDataDTO();
                        reportData.ReportID = reportId;
                        reportData.TemplateChanged = TemplateChangeFlagDTO.Equal;
                        // Each sheet's summed DataTable is turned into report XML sized by the
                        // template sheet's rows and columns.
                        reportData.ReportData = new FormReportCommon().CreateFormReportXml(source[dto.Sheet], dto.Sheet, dto.Rows, dto.Cols);
                        reportData.Rows = dto.Rows;
                        reportData.Cols = dto.Cols;
                        reportData.Sheet = dto.Sheet;
                        reportData.SheetName = dto.SheetName;
                        reportData.TemplateId = templateId;
                        reportData.UpdateID = reportId;
                        sourceData.Add(reportData);
                    }
                    ReportFormatDTO formatDTO = new ReportFormatDTO();
                    formatDTO.ReportID = reportId;
                    // The format data is copied unchanged from the template.
                    formatDTO.FormatData = templateFormat.TemplateData;
                    formatDTO.UpdateID = reportId;
                    if (reportService == null)
                    {
                        reportService = ServiceFactory.getService(typeof(IReportInterface)) as IReportInterface;
                    }
                    // A new id goes through CreateReport and a reused existing report through
                    // UpdateReport. Either returns reportId on success and an empty string
                    // otherwise.
                    if (!bIsExist)
                    { 
                        if (reportService.CreateReport(reportBasic, formatDTO, sourceData, keyDataList, ReportFlagDTO.Combine))
                        {
                            return reportId;
                        }
                        return "";
                    }
                    else
                    {
                        reportBasic.ReportFlag = ReportFlagDTO.Combine;
                        if (reportService.UpdateReport(reportBasic, formatDTO, sourceData, keyDataList))
                        {
                            return reportId;
                        }
                        return "";
                    }
                }
                else
                {
                    return "";
                }
            }
            catch (Exception)
            {
                return "";
            }
        }
        /// <summary>
        /// 检查模板是否存在
        /// </summary>
        /// <param name="templateId"></param>
        /// <returns></returns>
        [AjaxPro.AjaxMethod()]
        public bool CheckTemplate(string templateId)
        {
            // Ajax check: false for a non-Guid id; otherwise true when the template found has a
            // non-empty name.
            if (!Ufida.T.EAP.FormReport.UI.PageCommon.IsGuidValidate(templateId))
            {
                return false;
            }
            ReportTemplateBasicDTO model = new ReportTemplateBasicDTO();
            if (templateService == null)
            {
                templateService = ServiceFactory.getService(typeof(ITemplateInterface)) as ITemplateInterface;
            }
            model = templateService.GetTemplateBasicByID(new Guid(templateId));
            if (model.TemplateName.Length > 0)
            {
                return true; 
            }
            return false;
        }
        protected override void OnPreRender(EventArgs e)
        {
             base.OnPreRender(e);
         }

        /// <summary>
        /// 左侧树的节点点击后
        /// </summary>
        /// <param name="value">节点Value</param>
        /// <param name="level">节点等级</param>
        /// <param name="CurrentOperatorType">表示左侧树是报表还是模板</param>
        [AjaxPro.AjaxMethod()]
        public void NodeClicked(string value, int level, string CurrentOperatorType)
        {
            // Ajax handler for a tree click. It applies the node's subsystem through
            // SetCurrentContext, then rebuilds the list. Any mode string other than "ReportData"
            // is treated as Template.
            if (CurrentOperatorType == OperatorType.ReportData.ToString())
            {
                SetCurrentContext(value);
                CreateListData(value, level, OperatorType.ReportData);
            }
            else
            {
                SetCurrentContext(value);
                CreateListData(value, level, OperatorType.Template);
            }
        }
        /// <summary>
        /// 刷新Subsys的Cookier
        /// </summary>
        /// <param name="nodeValue"></param>
        private void SetCurrentContext(string nodeValue)
        {
            // Applies the subsystem of the clicked node, ignoring non-Guid values. In Template
            // mode, for a leaf node, or when the hidden selectedNodeLevel is "0", the value is
            // read as a report type id. Otherwise it is read as a template id, and an unknown
            // template leaves the subsystem unchanged.
            if(!PageCommon.IsGuidValidate(nodeValue))
            {
                return;
            }
            if (CurrentOperatorType == OperatorType.Template || IsLeafNode(nodeValue, CurrentOperatorType.ToString()) || this.selectedNodeLevel.Value == "0")
            {
                if (nodeValue.Length > 0)
                {
                    ReportTypeDTO typeDTO = reportTypeService.GetReportTypeByID(new Guid(nodeValue));
                    SetSubSys(typeDTO.SubSysId);
                }
            }
            else
            {
                ReportTemplateBasicDTO tempDTO = templateService.GetTemplateBasicByID(new Guid(nodeValue));
                if (tempDTO == null)
                {
                    return;
                }
                SetSubSys(tempDTO.SubSysId);
            }
        }
        /// <summary>
        /// 判断是否已经存在相同的报表,即查询该关键字条件下的报表的数目
        /// </summary>
        /// <returns></returns>
        [AjaxPro.AjaxMethod()]
        public string HasSameReport(string templateId)
        {
            // Returns the string "false", or a name FormReportCommon builds from the keywords when
            // the report service finds a report of the template. The keywords are the login year,
            // the login period and the department text from resource FPTool0063. Callers compare
            // the result with "false", not with a bool.
            string reportName = "false";
            List<ReportKeyWordsDataDTO> keyList = new List<ReportKeyWordsDataDTO>();
            ReportKeyWordsDataDTO dto = new ReportKeyWordsDataDTO();
            dto.KeyName = "KeyYear";
            dto.KeyValue = CurrentUser.LoginDate.Year.ToString();
            dto.KeyDataType = ReportKeyWordsDataTypeDTO.Const;
            keyList.Add(dto);
            dto = new ReportKeyWordsDataDTO();
            dto.KeyName = "KeyMonth";
            dto.KeyValue = periodService.GetPeriod(CurrentUser.LoginDate).ToString();
            dto.KeyDataType = ReportKeyWordsDataTypeDTO.Const;
            keyList.Add(dto);
            dto = new ReportKeyWordsDataDTO();
            dto.KeyName = "KeyDeptName";
            dto.KeyValue =  GetResourceName("FPTool0063");
            dto.KeyDataType = ReportKeyWordsDataTypeDTO.Const;
            keyList.Add(dto);
            if (reportService.HasSameReport(templateId, keyList))
            {
                reportName = FormReportCommon.CreateKeyReportName(keyList);
            }
            return reportName;
        }
        /// <summary>
        /// 检查当前操作权限,目前只能控制查看
        /// </summary>
        /// <returns></returns>
        [AjaxPro.AjaxMethod()]
        public bool HasExitRight(string reportId, string operateType)
        {
            // Standard accounts always pass; otherwise the id must be a Guid. In ReportData mode
            // the menu code comes from the report's template, and a missing template id or any
            // failure gives false. In any other mode the menu code stays empty. The result is true
            // when GetButtons returns at least one button for that code.
            GetAccountState();
            if (accountType == AccountType.Standard)
            {
                return true;
            }
            IOperationService operation = ServiceFactory.getService(typeof(IOperationService)) as IOperationService;
            string menuCode = "";
            if (!PageCommon.IsGuidValidate(reportId))
            {
                return false;
            }
            if (string.Compare(operateType, OperatorType.ReportData.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
            {
                try
                {
                    if (reportId.Length > 0)
                    {
                        ReportBasicDTO rptDTO = reportService.GetReportBasicByID(new Guid(reportId));
                        ReportTemplateBasicDTO rptTemDTO = new ReportTemplateBasicDTO();
                        if (PageCommon.IsGuidValidate(rptDTO.TemplateId))
                        {
                            rptTemDTO = templateService.GetTemplateBasicByID(new Guid(rptDTO.TemplateId));
                        }
                        else
                        {
                            return false;
                        }
                        menuCode = rptTemDTO.MenuCode;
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
            List<ToolButtonInfo> _MenuData = operation.GetButtons(menuCode, 1) as List<ToolButtonInfo>;
            if (_MenuData == null)
            {
                return false;
            }
            if (_MenuData.Count <= 0)
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// 检查超级用户权限
        /// </summary>
        /// <param name="templateIds"></param>
        /// <param name="funName"></param>
        /// <param name="operateType"></param>
        /// <returns></returns>
        [AjaxPro.AjaxMethod()]
        public bool CheckFunRight(string templateIds, string funName, string operateType)
        {
            // Ajax check of a function right over ';'-separated ids, only in ReportData mode;
            // other modes return false. For funName "Delete" the ids are report ids and are mapped
            // to their templates; otherwise they are template ids. Every template with a menu code
            // must grant funName to the session user, and templates without one are not checked.
            // Each segment goes through new Guid, so an empty segment, as after a trailing ';',
            // throws FormatException.
            UserInfo userInfo = (Ufida.T.EAP.DataStruct.Context.UserInfo)this.Session["UserInfo"];
            String[] templateId = templateIds.Split(';');
            if (string.Compare(operateType, OperatorType.ReportData.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
            {
                foreach (var curtempId in templateId)
                {
                    string tempId = curtempId;
                    if (funName == "Delete")
                    {
                        //如果是删除报表,需要根据报表ID找到模板ID
                        ReportBasicDTO reptDto = reportService.GetReportBasicByID(new Guid(curtempId));
                        if (reptDto != null)
                        {
                            tempId = reptDto.TemplateId;
                        }
                    }
                    ReportTemplateBasicDTO rptTemDTO = templateService.GetTemplateBasicByID(new Guid(tempId));
                    if (rptTemDTO != null && !string.IsNullOrEmpty(rptTemDTO.MenuCode))
                    {
                        if (!holdFunService.IsHasHoldFunctionAuth(userInfo.UserID, rptTemDTO.MenuCode, funName))
                        {
                            return false;
                        }
                    }
                }
                return true;
            }
            return false;
        }
        /// <summary>
        /// 检测当前节点是否存在记录
        /// </summary>
        /// <param name="recordId"></param>
        /// <param name="operateType"></param>
        /// <returns></returns>
        [AjaxPro.AjaxMethod()]
        public bool ExistRecord(string recordId, string operateType)
        {
            // In ReportData mode it is true when the report exists with a non-empty name, and
            // false on an empty id or any exception. In Template mode it is true when a template
            // with a non-empty name exists for a valid Guid. Any other mode gives false.
            if (string.Compare(operateType, OperatorType.ReportData.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
            {
                try
                {
                    if (recordId.Length > 0)
                    {
                        ReportBasicDTO rptDTO = reportService.GetReportBasicByID(new Guid(recordId));
                        if (rptDTO != null && rptDTO.ReportName.Length > 0)
                        {
                            return true;
                        }
                        return false;
                    }
                    return false;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            else if (string.Compare(operateType, OperatorType.Template.ToString(), StringComparison.OrdinalIgnoreCase) == 0)
            {
                if (Ufida.T.EAP.FormReport.UI.PageCommon.IsGuidValidate(recordId))
                {
                    ReportTemplateBasicDTO rptTemDTO = templateService.GetTemplateBasicByID(new Guid(recordId));
                    if (rptTemDTO != null && rptTemDTO.TemplateName.Length > 0)
                    {
                        return true;
                    }
                    return false;
                }
                return false;
            }
            return false;
        }
        /// <summary>
        /// True when a report type with a non-empty name exists for the id; an empty id, a non-Guid
        /// id or any failure gives false.
        /// </summary>
        [AjaxPro.AjaxMethod()]
        public bool ExistType(string recordId)
        {
            try
            {
                if (recordId.Length > 0)
                {
                    ReportTypeDTO typeDto = reportTypeService.GetReportTypeByID(new Guid(recordId));
                    if (typeDto != null && typeDto.TypeName.Length > 0)
                    {
                        return true;
                    }
                    return false;
                }
                return false;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
