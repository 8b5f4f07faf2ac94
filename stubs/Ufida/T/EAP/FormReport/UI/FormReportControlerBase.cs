// Stand-in for the base page of the form-report pages (Ufida.T.EAP.FormReport.UI.FormReportControlerBase): the signed-in user
// (Session["UserInfo"]), what the page works on (query OperatorType: template, report data, ...), the subsystem (query SubSysId; of the
// request, so that AJAX calls of a page read them too),
// resource texts of App_GlobalResources/FormReport, and the folder where uploads are unpacked.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Web.UI;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.FormReport.DTO;

namespace Ufida.T.EAP.FormReport.UI
{
    public class FormReportControlerBase : Page
    {
        /// <summary>The kind of account the report manager works in (which menus and rights it offers).</summary>
        public enum AccountType
        {
            Unknown,
            Other,
            Ledger,
            Standard,
            TUIIAccount,
            SystemAccount
        }

        public enum OperatorType
        {
            Design,
            Report,
            ReportData,
            Template
        }

        /// <summary>The query parameter that says what the page works on.</summary>
        protected string OperateTypeParaName = "OperatorType";

        private ReportSubSysDTO? subSys;

        protected virtual void InitForm()
        {
        }

        public UserInfo CurrentUser
        {
            get { return Session == null ? null : Session["UserInfo"] as UserInfo; }
        }

        private OperatorType? operatorType;

        public OperatorType CurrentOperatorType
        {
            get
            {
                OperatorType type;
                if (operatorType != null)
                    return operatorType.Value;
                return Enum.TryParse(System.Web.HttpContext.Current.Request.QueryString[OperateTypeParaName], true, out type) ? type : OperatorType.Design;
            }
            set { operatorType = value; }
        }

        public ReportSubSysDTO CurrentSubSys
        {
            get
            {
                ReportSubSysDTO value;
                if (subSys == null)
                    subSys = Enum.TryParse(System.Web.HttpContext.Current.Request.QueryString["SubSysId"], true, out value) ? value : ReportSubSysDTO.SYSTEM;
                return subSys.Value;
            }
        }

        public void SetSubSys(string subSysId)
        {
            ReportSubSysDTO value;
            if (Enum.TryParse(subSysId, true, out value))
                subSys = value;
        }

        /// <summary>Adds to the report's keywords those of the template that the list lacks (keyword rows of eap_reportkeywords).</summary>
        public void SetKeyList(List<ReportKeyWordsDataDTO> keyList, string templateId)
        {
            Dal.DBSession session = Dal.DBSessionFactory.getDBSession();
            session.addParamenter("templateid", templateId ?? "");
            foreach (System.Data.DataRow row in session.findDataTable("select keyname, keyvalue from eap_reportkeywords where templateid = @templateid").Rows)
            {
                string name = row["keyname"].ToString();
                if (!keyList.Exists(k => string.Equals(k.KeyName, name, StringComparison.OrdinalIgnoreCase)))
                    keyList.Add(new ReportKeyWordsDataDTO { KeyName = name, KeyValue = row["keyvalue"] as string, KeyDataType = ReportKeyWordsDataTypeDTO.KeyVariable });
            }
        }

        /// <summary>The text of the FormReport resources; the key itself where there is none.</summary>
        protected string GetResourceName(string key)
        {
            try
            {
                object text = GetGlobalResourceObject("FormReport", key);
                return text == null ? key : text.ToString();
            }
            catch (Exception)
            {
                return key;
            }
        }

        /// <summary>Checks a cell formula of a sheet (cols x rows): empty when every function it calls is in the function catalog
        /// (IReportFormula) and the project's report functions (098 ReportFormulaBP.VerifyFormula) find its arguments right, else the
        /// name of the first function that is not in the catalog, or of the first call when its arguments are wrong (the report functions'
        /// parameters throw on an argument they refuse); the formula itself when the engine cannot take it apart (a call left open).</summary>
        public string VeryFormula(string formula, int cols, int rows)
        {
            var engine = (Interface.IReportFormulaEngine)Aop.ServiceFactory.getService(typeof(Interface.IReportFormulaEngine));
            var catalog = (Interface.IReportFormula)Aop.ServiceFactory.getService(typeof(Interface.IReportFormula));
            var known = new HashSet<string>(catalog.GetAllFormula().ConvertAll(f => f.FormulaName ?? ""), StringComparer.OrdinalIgnoreCase);
            List<Dictionary<string, string[]>> calls;
            try { calls = engine.AnalyseFormula(formula ?? ""); }
            catch (FormatException) { return formula; }
            foreach (Dictionary<string, string[]> call in calls)
                foreach (string[] value in call.Values)
                    if (!known.Contains(value[value.Length - 2]))
                        return value[value.Length - 2];
            object formulaBP = Interface.ReportFormulaEngine.FormulaBP();
            bool right;
            try { right = (bool)formulaBP.GetType().GetMethod("VerifyFormula").Invoke(formulaBP, new object[] { formula ?? "" }); }
            catch (System.Reflection.TargetInvocationException) { right = false; }
            return right || calls.Count == 0 ? "" : calls[0].Values.First()[calls[0].Values.First().Length - 2];
        }

        /// <summary>The help layers of the page (declared by its view).</summary>
        protected System.Web.UI.HtmlControls.HtmlGenericControl DivHelp;
        protected System.Web.UI.HtmlControls.HtmlGenericControl DivHelp2;

        /// <summary>The subsystem of that name (any case); SYSTEM for a name that is none.</summary>
        protected ReportSubSysDTO SubSysConvert(string subSysId)
        {
            ReportSubSysDTO value;
            return Enum.TryParse(subSysId, true, out value) ? value : ReportSubSysDTO.SYSTEM;
        }

        /// <summary>The subsystem's name from the FormReport resources (key "SubSys" + code), the code where there is none.</summary>
        protected string GetSubSysName(string subSys)
        {
            string name = GetResourceName("SubSys" + subSys);
            return name == "SubSys" + subSys ? subSys : name;
        }

        /// <summary>Hooks in the client scripts that subsystems register for the page (rows of eap_reportclientextend: subsysid, pageid,
        /// extendtype, scripturl).</summary>
        protected void GetExtendScript(ReportSubSysDTO subSys, string pageId, Report_ClientExtendDTO.ReportExtendType extendType)
        {
            Dal.DBSession session = Dal.DBSessionFactory.getDBSession();
            session.addParamenter("subsysid", (int)subSys);
            session.addParamenter("pageid", pageId ?? "");
            session.addParamenter("extendtype", (int)extendType);
            foreach (System.Data.DataRow row in session.findDataTable("select scripturl from eap_reportclientextend where subsysid = @subsysid and pageid = @pageid and extendtype = @extendtype").Rows)
                ClientScript.RegisterClientScriptInclude(GetType(), "extend" + row["scripturl"], ResolveUrl(row["scripturl"].ToString()));
        }

        /// <summary>Whether the signed-in user is the account's manager.</summary>
        protected bool IsAccountManager()
        {
            var users = (Privilege.Interface.IUserService)Aop.ServiceFactory.getService(typeof(Privilege.Interface.IUserService));
            return CurrentUser != null && users.IsAccountManager(CurrentUser.UserID);
        }

        /// <summary>A formula checked as VeryFormula(formula, cols, rows) does, for any sheet size.</summary>
        public string VeryFormula(string formula)
        {
            return VeryFormula(formula, 0, 0);
        }

        /// <summary>No user signed in: to the sign-in page.</summary>
        protected void HandleException()
        {
            Response.Redirect("~/login.aspx", false);
        }

        /// <summary>Where uploaded templates and reports are unpacked (the system's temporary folder).</summary>
        protected string templeFileRoot
        {
            get { return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "FormReport")).FullName; }
        }
    }
}
