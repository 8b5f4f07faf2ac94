/*
 * Runs a batch write-off page in one of two modes chosen by the Code request value. Code 28 runs
 * advance receipts against receivables; any other value runs advance payments against payables.
 * Page_Load picks the matching search plan, builds the SearchControlManager over s and wires the
 * buttons. On OK, btnOK_Click builds two SQL filters from the search plan, a date cut-off and the
 * user's marketing organ, and passes them with the code to IArapStrikeBalance.AutomaticWriteOff.
 * It then shows a client alert and releases the function mutex through CancelMutex.
 */
using System;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using Ufida.T.EAP.QueryExt.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.Interface;
using Ufida.T.CodeRule.Interface;
using Ufida.T.SM.PeriodSetting.Interface;
using System.Collections.Generic;
using Ufida.T.EAP.Web.QueryCommon;
using Ufida.T.LANVAVIA.Base.Web.Script;
using Ufida.T.EAP.Environment.Web.Query;
using Ufida.T.EAP.Web.Navigator;
using Ufida.T.BAP.Web.Manager;
using Ufida.T.LANVAVIA.Base;
using Ufida.T.EAP.Interface.Operation;
using Ufida.T.EAP.Web.Operation;
using Ufida.T.EAP.Web.UI;
using Ufida.T.EAP.Web.Service;
using Ufida.T.EAP.Web.ExportDisplay;
using Ufida.T.Base.Web;
using Ufida.T.BAP.Web.BatchCallBack;
using Ufida.T.BAP.Web.BatchDataCheck;
using Ufida.T.BAP.Web.SearchLayout;
using Ufida.T.BAP.Web;
using Ufida.T.CodeRule.Const;
using Ufida.T.BAP.Base;
using Ufida.T.CodeRule.DTO;
using System.Web.Profile;
using System.Threading;

using Ufida.T.BAP.Interface;
using Ufida.T.ARAP.Interface;

/// <summary>
/// Every method here reads Request["Code"] again rather than storing it, so the mode always follows
/// the current request.
/// </summary>
public class ARAP_ArapAdvReceiveArPage : System.Web.UI.Page
{
    protected System.Web.UI.HtmlControls.HtmlHead Head1;
    protected Ufida.T.EAP.SearchControl.SimpleSearchControl s;
    protected System.Web.UI.WebControls.Button btnOK;
    protected System.Web.UI.WebControls.Button btnCancle;
    protected System.Web.UI.HtmlControls.HtmlInputHidden hiddenVoucherDate;
    protected System.Web.UI.HtmlControls.HtmlForm form1;

    /// <summary>
    /// These services are resolved when the page object is built, and ASP.NET builds a new page
    /// object for every request.
    /// </summary>
    public Ufida.T.EAP.Interface.IEnumService enumService =
        ServiceFactory.getService(typeof(Ufida.T.EAP.Interface.IEnumService)) as Ufida.T.EAP.Interface.IEnumService;
    public IPeriodService periodService =
        ServiceFactory.getService(typeof(IPeriodService)) as IPeriodService;
    public ISearchService searchService =
        ServiceFactory.getService(typeof(ISearchService)) as ISearchService;
    #region 属性
    protected new DefaultProfile Profile
    {
        get
        {
            return (DefaultProfile)this.Context.Profile;
        }
    }

    protected System.Web.HttpApplication ApplicationInstance 
    { 
        get
        {
            return this.Context.ApplicationInstance;
        }
    }
    
	private SearchPlanInfo currentSearchPlanInfo;

    /// <summary>
    /// Loads the plan on first read and caches it for this page instance; it always uses the
    /// advance-receive plan, whatever the Code value is.
    /// </summary>
    public SearchPlanInfo CurrentSearchPlanInfo //查询方案数据
    {
        get
        {
            if (currentSearchPlanInfo == null)
            {
                currentSearchPlanInfo = searchService.GetCurrentSearchPlan("ARAP_StrikeBalanceAdvReceiveList01", SearchStyle.Normal);
            }
            return currentSearchPlanInfo;
        }
        set
        {
            currentSearchPlanInfo = value;
        }
    }

	private SearchControlManager searchManager;

    /// <summary>
    /// Page_Load assigns the field directly, so after loading this getter returns the Code-specific
    /// manager; the fallback built here always uses the advance-receive plan.
    /// </summary>
    protected SearchControlManager SearchManager//查询管理类
    {
        get
        {
            if (searchManager == null)
            {
                searchManager = new SearchControlManager(s, "ARAP_StrikeBalanceAdvReceiveList01", SearchStyle.Normal);
            }
            return searchManager;
        }
    }
    #endregion
    #region Page_Load，InitCulture，RegisterEvent

    /// <summary>
    /// ASP.NET runs Load before postback events, so searchManager and the Click handler are set
    /// before btnOK_Click can run.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        try
        {
            InitCulture();
            string strPageCode = Request["Code"].ToString();
            //strPageCode=="28" 预收款转AR;
            if (strPageCode=="28")
            { 
              // The plan name chosen here decides which plan items btnOK_Click reads through
              // searchManager.CurrentSearchPlan.
              searchManager = new SearchControlManager(s, "ARAP_StrikeBalanceAdvReceiveList01", SearchStyle.Normal);
            }
            else
            {//29预提款冲销付款
              searchManager = new SearchControlManager(s, "ARAP_StrikeBalanceAdvPaymentList01", SearchStyle.Normal);
             }
            
            RegisterEvent();
        }
        catch (Exception)
        {
        }
    }
    protected void InitCulture()
    {
        // When a resource key is missing, the button keeps the text set in the markup.
        object objBtnOK = this.GetGlobalResourceObject("UA", "btnOK");
        if (null != objBtnOK)
        {
            this.btnOK.Text = objBtnOK.ToString();
            this.btnOK.ToolTip = objBtnOK.ToString() + "(Alt+O)";
        }
        object objBtnCancle = this.GetGlobalResourceObject("UA", "btnCancel");
        if (null != objBtnCancle)
        {
            this.btnCancle.Text = objBtnCancle.ToString();
            this.btnCancle.ToolTip = objBtnCancle.ToString() + "(Alt+C)";
        }
        //Title
        string strPageCode = Request["Code"].ToString();
        object objPageTitle=this.GetGlobalResourceObject("ARAP", "ARAP_BatchAdvReceiveAr_00001");
        // The title defaults to the advance-receive text, and any code other than 28 swaps in the
        // advance-payment text, matching the branch in Page_Load.
        if(!strPageCode.Equals("28"))
        {
          objPageTitle=this.GetGlobalResourceObject("ARAP", "ARAP_BatchAdvPaymentAp_00001");
        }
        if (null != objPageTitle)
        {
            this.Title = objPageTitle.ToString();
        }

    }
    protected void RegisterEvent()
    {
        this.btnOK.Click += new System.EventHandler(this.btnOK_Click);
        // Cancel is handled in the browser only, and a false return from the script stops the
        // postback.
        this.btnCancle.OnClientClick = "return btnCancel_Click()";


    }
    #endregion

    #region Event
    /// <summary>
    /// Validates the two begin dates, builds both filters, runs the write-off, reports through
    /// startup scripts and releases the mutex.
    /// </summary>
    protected void btnOK_Click(object sender, EventArgs e)
    {
      
        int nResult = 0;
        string strPageCode = Request["Code"].ToString();
        //strPageCode=="28" 预收款转AR;
        string strFunctionCode,strTaskId;
        // The function code and task id chosen here form the pair that CancelMutex receives on
        // both the success path and the error path.
        if(strPageCode=="28")
        {
          strFunctionCode="ARAP030606";
          strTaskId= this.GetGlobalResourceObject("ARAP", "ARAP_BatchAdvReceiveAr_00001").ToString();//"预收款转应收"
        }
        else
        {
            strFunctionCode = "ARAP030706";
            strTaskId = this.GetGlobalResourceObject("ARAP", "ARAP_BatchAdvPaymentAp_00001").ToString();//"预付款冲销应付");
        }
     

        try
        {
            IArapStrikeBalance advReceivePayment = ServiceFactory.getService(typeof(IArapStrikeBalance)) as IArapStrikeBalance;
            ServiceFactory.getService();
            Ufida.T.EAP.Privilege.Interface.IUserService userService =
            ServiceFactory.getService(typeof(Ufida.T.EAP.Privilege.Interface.IUserService)) as Ufida.T.EAP.Privilege.Interface.IUserService;

            // The login date, not the clock time, is the upper limit for both dates and the
            // default cut-off.
            DateTime currentTime =Ufida.T.BAP.Base.BusinessContext.Current.UserInfo.LoginDate;
            Ufida.T.EAP.Privilege.UserDTO currentUser = userService.GetCurrentUser();

            // Stays the Guid.Empty string when there is no current user or that user has no
            // marketing organ.
            string IdMarketingOrgan = System.Guid.Empty.ToString();
            if (currentUser != null)
            {
                Ufida.T.AA.DTO.MarketingOrganDTO organDTO = currentUser.MarketingOrganDTO;
                if (organDTO != null)
                {
                    IdMarketingOrgan = organDTO.ID.ToString();
                }
            }

            // Both plan items must exist in the chosen plan; only their BeginValue is used as a
            // cut-off.
            string StrikeDateFIsWrote = this.searchManager.CurrentSearchPlan.SearchPlanItems["ArapDetailDTO.VoucherDateAdv"].BeginValue;
            string strikedateSfIsWrote = this.searchManager.CurrentSearchPlan.SearchPlanItems["ArapDetailDTO.VoucherDate"].BeginValue;

            string strSqlWhereFIswrote = "1=1";
            string strSqlWhereSfIswrote = "1=1";

            //处理分组预收和转销在同一月的条件
            //预收转Ar
            if (StrikeDateFIsWrote != string.Empty)
            {
                // Appending a midnight time makes the cut-off the start of the chosen day;
                // Convert.ToDateTime parses the result with the current culture.
                StrikeDateFIsWrote = StrikeDateFIsWrote + " 00:00:00 ";
                DateTime dtFIsWrote = Convert.ToDateTime(StrikeDateFIsWrote);
                // A date later than the login date shows the alertDate script and stops the
                // handler before anything is written off.
                if (dtFIsWrote > currentTime)
                {
                    ClientScript.RegisterStartupScript(this.GetType(), "ARAP_StrikeBalanceAdv", "alertDate();", true);
                  return;
                }
                // The filter keeps the plan's own conditions and adds two limits: voucher date on
                // or before the cut-off, and rows of the user's marketing organ.
                strSqlWhereFIswrote = this.s.SearchPlanSQLWhere + " and ArapDetailDTO.VoucherDate <= '" + dtFIsWrote.ToString("yyyy-MM-dd HH:mm:ss") + "'";
                strSqlWhereFIswrote +=string.Format(" and ArapDetailDTO.IdMarketingOrgan = '{0}'",IdMarketingOrgan);
            }
            else 
            {
                   // With no date entered, the cut-off is midnight at the start of the login day.
                   strSqlWhereFIswrote = this.s.SearchPlanSQLWhere + " and ArapDetailDTO.VoucherDate <= '" + currentTime.ToString("yyyy-MM-dd 00:00:00") +
                    " '";
                    strSqlWhereFIswrote +=string.Format(" and ArapDetailDTO.IdMarketingOrgan = '{0}' ",IdMarketingOrgan);
            }

            //转销转AP
            if (strikedateSfIsWrote != string.Empty)
            {
                // This repeats the first filter's steps for the VoucherDate item, with the same
                // limit against the login date.
                strikedateSfIsWrote = strikedateSfIsWrote + " 00:00:00 ";
                DateTime dtSfIsWrote = Convert.ToDateTime(strikedateSfIsWrote);
                if (dtSfIsWrote > currentTime)
                {
                    ClientScript.RegisterStartupScript(this.GetType(), "ARAP_StrikeBalanceAdv", "alertDate();", true);
                    return;
                }
                strSqlWhereSfIswrote = this.s.SearchPlanSQLWhere + " and ArapDetailDTO.VoucherDate <= '" + dtSfIsWrote.ToString("yyyy-MM-dd HH:mm:ss") + "'";
                strSqlWhereSfIswrote += string.Format(" and ArapDetailDTO.IdMarketingOrgan = '{0}'",IdMarketingOrgan);
            }
            else
            {
                strSqlWhereSfIswrote = this.s.SearchPlanSQLWhere + " and ArapDetailDTO.VoucherDate <= '" + currentTime.ToString("yyyy-MM-dd 00:00:00") +
                  " '";
                strSqlWhereSfIswrote += string.Format(" and ArapDetailDTO.IdMarketingOrgan = '{0}' ",IdMarketingOrgan);
            }

                //把预收条件与常规条件拼接起来，然后传把条件传到后台
                object objResult = advReceivePayment.AutomaticWriteOff(strSqlWhereFIswrote, strSqlWhereSfIswrote, strPageCode);
                // A non-null result shows alertMessage, and null shows alertDateBug; all three
                // scripts share one key, so one alert is shown per postback.
                if (objResult != null)
                {
                    ClientScript.RegisterStartupScript(this.GetType(), "ARAP_StrikeBalanceAdv", "alertMessage();", true);

                }
                else
                {
                    ClientScript.RegisterStartupScript(this.GetType(), "ARAP_StrikeBalanceAdv", "alertDateBug();", true);
                }
            //释放互斥
                 this.CancelMutex(Request.Url.ToString(), strFunctionCode, strTaskId);
            // After this point the mutex counts as released, so the catch block does not release
            // it a second time.
            nResult = 1;

        }
        catch (Exception ex)
        {
            // Release happens here only if the try block failed before reaching the release line.
            if (nResult == 0)
            {
                //释放互斥
                this.CancelMutex(Request.Url.ToString(), strFunctionCode, strTaskId);
            }

            // The page's exception handler takes over reporting the error.
            Ufida.T.LANVAVIA.Base.ExceptionHandler.ExceptionHandlerFactory.GetExceptionHandler(ex).Handle(this);
        }

    }

     /// <summary>
     /// Wraps the single function code in a list and clears the mutex entries for that URL,
     /// function and task id.
     /// </summary>
     public void CancelMutex(string url, string functionTag,string taskID)
    {
        Ufida.T.EAP.Mutex.Interface.IMutex mutexService = ServiceFactory.getService(typeof(Ufida.T.EAP.Mutex.Interface.IMutex)) as Ufida.T.EAP.Mutex.Interface.IMutex;
        List<string> lstFuntion = new List<string>();
        lstFuntion.Add(functionTag);
        mutexService.ClearApplyAsFunctions(url,lstFuntion,taskID);
    
    }
    #endregion
}
