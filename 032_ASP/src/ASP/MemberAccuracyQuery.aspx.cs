/*
 * Serves a member lookup page. On first load it fills label and button texts from the ME global
 * resources, then shows or hides the read-card, search and add buttons based on an account option
 * and the current user's function rights. After Page_Load registers the page type with AjaxPro,
 * client script can call the three [AjaxMethod] methods: GetMemberRes, GetHoldFunctionAuth and
 * GetICAccinformation. Every service comes from ServiceFactory.getService and is cast with as.
 */
namespace ASP {
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Web;
    using System.Web.Caching;
    using System.Web.Profile;
    using System.Web.Security;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using Ufida.T.BAP.Base;
    using Ufida.T.AA.DR.Interface;
    using Ufida.T.AA.DR.DTO;
    using Ufida.T.SM.AccountInfo.DTO;
    using Ufida.T.SM.AccountOption.Interface;
    using Ufida.T.EAP.Privilege.Interface;
    
    
    /// <summary>
    /// The AjaxNamespace attribute sets the name under which AjaxPro exposes this page's Ajax
    /// methods to client script.
    /// </summary>
    [global::AjaxPro.AjaxNamespaceAttribute("MemberAccuracyQuery")]
    public class DR_Member_MemberAccuracyQuery_MemberAccuracyQuery : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState {
        
        protected global::System.Web.UI.HtmlControls.HtmlHead Head1;
        
        protected global::System.Web.UI.WebControls.Label lab_codeno;
        
        protected global::System.Web.UI.WebControls.TextBox codeno;
        
        protected global::System.Web.UI.WebControls.Label lab_cardno;
        
        protected global::System.Web.UI.WebControls.TextBox cardno;
        
        protected global::System.Web.UI.WebControls.Label lab_cellphoneno;
        
        protected global::System.Web.UI.WebControls.TextBox cellphone;
        
        protected global::System.Web.UI.WebControls.Button btnReadCard;
        
        protected global::System.Web.UI.WebControls.Button btnSearch;
        
        protected global::System.Web.UI.WebControls.Button btnAdd;
        
        protected global::System.Web.UI.HtmlControls.HtmlForm mqform;
        
        protected global::System.Web.Profile.DefaultProfile Profile {
            get {
                return ((global::System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }
        
        protected global::System.Web.HttpApplication ApplicationInstance {
            get {
                return this.Context.ApplicationInstance;
            }
        }
        
        /// <summary>
        /// All set-up runs only on the first request. On postbacks no service is called and the
        /// controls keep their state.
        /// </summary>
        protected void Page_Load(object sender, System.EventArgs e) {
            if ((this.Page.IsPostBack == false)) {
                // Registration must happen before the page renders, so that the client proxy for
                // the [AjaxMethod] members is written out.
                AjaxPro.Utility.RegisterTypeForAjax(this.GetType());
                lab_codeno.Text = this.GetGlobalResourceObject("ME","ME_MemberAccuracyQuery_codeno").ToString();
                lab_cardno.Text = this.GetGlobalResourceObject("ME","ME_MemberAccuracyQuery_cardno").ToString();
                lab_cellphoneno.Text = this.GetGlobalResourceObject("ME","ME_MemberAccuracyQuery_cellphone").ToString();
                btnSearch.Text = this.GetGlobalResourceObject("ME","ME_MemberAccuracyQuery_Query").ToString();
                // Each tooltip is the resource text with its keyboard shortcut appended, e.g. the
                // query text followed by (Alt+K).
                btnSearch.ToolTip = this.GetGlobalResourceObject("ME", "ME_MemberAccuracyQuery_Query").ToString() + "(Alt+K)";
                btnAdd.Text = this.GetGlobalResourceObject("ME","ME_MemberAccuracyQuery_Add").ToString();
                btnAdd.ToolTip= this.GetGlobalResourceObject("ME","ME_MemberAccuracyQuery_Add").ToString() + "(Alt+N)";
                btnReadCard.Text = this.GetGlobalResourceObject("ME","ME_MemberAccuracyQuery_ReadCard").ToString();
                btnReadCard.ToolTip = this.GetGlobalResourceObject("ME", "ME_MemberAccuracyQuery_ReadCard").ToString() + "(Alt+B)";
                // The read-card button is shown only when the RE option ICCardServer has the value
                // "1". A missing option gives an empty string, which hides the button.
                if (GetICAccinformation("RE", "ICCardServer") == "1")
                {
                    btnReadCard.Visible = true;
                }
                else
                {
                    btnReadCard.Visible = false;
                }
           
                // Query rights are checked on menu ME06 and add rights on aa1060. If either check
                // returns false, including when there is no user ID, its button is hidden and not
                // rendered.
                bool canQuery = GetHoldFunctionAuth("ME06", "AccuracyQuery");
                bool canAdd = GetHoldFunctionAuth("aa1060", "Add");
                if (!canQuery)
                {
                    btnSearch.Visible = false;
                }
                if (!canAdd)
                {
                    btnAdd.Visible = false;
                }
             }
        }
        
        [global::AjaxPro.AjaxMethodAttribute()]
        public System.Collections.Generic.List<MemberAccuracyQueryRes> GetMemberRes(string codeno, string cardno, string cellphone) {
            System.Collections.Generic.List<MemberAccuracyQueryRes> lstRes = new System.Collections.Generic.List<MemberAccuracyQueryRes>();
            System.Collections.Generic.List<string> lst = new System.Collections.Generic.List<string>();
            IMember ser = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IMember)) as IMember;
            // Each given value becomes one equality condition with its single quotes doubled, so
            // O'Neil is written as 'O''Neil'. With codeno A01 and cellphone 139 the joined filter
            // is code='A01' and mobilephone='139', padded with spaces.
            if (!string.IsNullOrEmpty(codeno)) { lst.Add(" code='" + codeno.Replace("'", "''") + "' "); }
            if (!string.IsNullOrEmpty(cardno)) { lst.Add(" cardcode='" + cardno.Replace("'", "''") + "' "); }
            if (!string.IsNullOrEmpty(cellphone)) { lst.Add(" mobilephone='" + cellphone.Replace("'", "''") + "' "); }
            // With no conditions the service is not queried at all.
            if (lst.Count != 0)
            {
                // Only these four columns are requested, which are all the result rows read.
                System.Collections.IList lstList = ser.FindList("ID,name,code,cardcode",string.Join(" and ",lst.ToArray()));
                if (lstList != null && lstList.Count!=0)
                {
                    // Whether there is one match or several, each MemberDTO is copied into a
                    // MemberAccuracyQueryRes with its ID turned into a string.
                    if (lstList.Count == 1)
                    {
                        MemberDTO memberDTO = lstList[0] as MemberDTO;
                        MemberAccuracyQueryRes mqr = new MemberAccuracyQueryRes();
                        mqr.Id = memberDTO.ID.ToString();
                        mqr.Name = memberDTO.Name;
                        mqr.Code = memberDTO.Code;
                        mqr.Cardcode = memberDTO.CardCode;
                        lstRes.Add(mqr);
                    }
                    else
                    {
                        foreach (MemberDTO memberDTO in lstList)
                        {
                            MemberAccuracyQueryRes mqr = new MemberAccuracyQueryRes();
                            mqr.Id = memberDTO.ID.ToString();
                            mqr.Name = memberDTO.Name;
                            mqr.Code = memberDTO.Code;
                            mqr.Cardcode = memberDTO.CardCode;
                            lstRes.Add(mqr);
                        }
                    }
                }
            }
            return lstRes;
        }
        
        [global::AjaxPro.AjaxMethodAttribute()]
        public bool GetHoldFunctionAuth(string menucode,string functionName)
        {
            IHoldFunctionAuthService ser = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IHoldFunctionAuthService)) as IHoldFunctionAuthService;
            bool flag = false;
            string userId = BusinessContext.Current.UserInfo.UserID;
            if (!string.IsNullOrEmpty(userId))
            {
                flag = ser.IsHasAuth(userId, menucode, functionName);
            }
            return flag;
        }

        [global::AjaxPro.AjaxMethodAttribute()]
        public string GetICAccinformation(string sysID, string name)
        {
            IAccountOptionService ser = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IAccountOptionService)) as IAccountOptionService;
            AccInformationDTO MDTO=ser.GetAccountInfo(sysID,name);
            if ( MDTO!= null) 
            {
                return MDTO.Value;
             }
             return string.Empty;
         }
    }
}
