/*
 * Lets the user move the enumeration items of a free item between an available list and a chosen
 * list for one inventory record, using the query values "id" and "idInventory". Page_Load turns
 * off caching, registers the page for AjaxPro calls and sets localized texts. On the first request
 * it fills both list boxes through ListBox_DataBind, which also writes the same items into the
 * page as the JavaScript arrays LeftArray and RightArray. Button1_Click sends the two hidden field
 * values to the inventory service, then rebuilds both lists. Each inventory service call is keyed
 * by "enumfreeitem" followed by the id query value.
 */
using System.Collections.Generic;
using System.Text;

namespace Ufida.T.AA.UI
{
    using System;
    using System.Web;
    using System.Web.SessionState;
    using System.Web.Security;
    using System.Web.Profile;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using System.Web.UI.HtmlControls;
    using Ufida.T.EAP.WebController;
    using Ufida.T.EAP.DataStruct;
    using Ufida.T.EAP.LANVAVIA.Base;

    /// <summary>
    /// Lets client script call the public members marked AjaxMethod under the FreeitemsEnum name.
    /// </summary>
    [AjaxPro.AjaxNamespace("FreeitemsEnum")]
    public class FreeitemsEnum : System.Web.UI.Page, System.Web.SessionState.IRequiresSessionState
    {

        #region 自动属性

        /// <summary>
        /// Holds the items returned by GetFreeEnumAvail, and ListBox_right holds those returned by
        /// GetFreeEnumGotten.
        /// </summary>
        protected System.Web.UI.WebControls.ListBox ListBox_left;

        protected System.Web.UI.WebControls.ListBox ListBox_right;

        protected System.Web.UI.WebControls.Button Button1;

        protected System.Web.UI.WebControls.Button Button2;

        protected System.Web.UI.WebControls.Button Button0;

        /// <summary>
        /// HiddenField1 and HiddenField2 are passed unchanged as the first two arguments of
        /// SetFreeItemsAvailable.
        /// </summary>
        protected System.Web.UI.WebControls.HiddenField HiddenField1;

        protected System.Web.UI.WebControls.HiddenField HiddenField2;

        protected System.Web.UI.HtmlControls.HtmlForm form1;

        /// <summary>
        /// First gets the filterAlert script and then the appended array script, so the order of
        /// these writes matters.
        /// </summary>
        protected System.Web.UI.HtmlControls.HtmlGenericControl hiddenScript;

        protected new System.Web.Profile.DefaultProfile Profile
        {
            get
            {
                return ((System.Web.Profile.DefaultProfile)(this.Context.Profile));
            }
        }


        protected new ASP.global_asax ApplicationInstance
        {
            get
            {
                return ((ASP.global_asax)(this.Context.ApplicationInstance));
            }
        }

        #endregion

        public string filterAlert = "输入新值按Enter过滤...";

        protected void Page_Load(object sender, EventArgs e)
        {
            // The expiry is set one day in the past and storage is disabled, so the browser has to
            // fetch the page again instead of showing old list state.
            Response.Buffer = true;
            Response.ExpiresAbsolute = DateTime.Now.AddDays(-1d);
            Response.Cache.SetExpires(DateTime.Now.AddDays(-1d));
            Response.Expires = 0;
            Response.CacheControl = "no-cache";
            Response.Cache.SetNoStore();
            AjaxHelper.Register();
            AjaxPro.Utility.RegisterTypeForAjax(typeof (FreeitemsEnum));
            this.Button1.Text = this.GetGlobalResourceObject("AA", "AA_ReplacePartner_Confirm").ToString();
            this.Button2.Text = this.GetGlobalResourceObject("AA", "AA_ReplacePartner_Cancel").ToString();
            this.Button0.Text = this.GetGlobalResourceObject("AA", "AA_EnumAdd").ToString();
            this.filterAlert = GetGlobalResourceObject("AA", "AA_SelectFreeItem_FilterAlert").ToString();
            // Assigning InnerHtml replaces any earlier content, so this must run before
            // ListBox_DataBind appends the arrays.
            this.hiddenScript.InnerHtml = "<script type='text/javascript' language='javascript'>var filterAlert='" + filterAlert + "';</script>";

            if (!IsPostBack)
            {
                ListBox_DataBind();
            }
            Ufida.T.EAP.BasePage basePage = new Ufida.T.EAP.BasePage();
            ((Ufida.T.EAP.LANVAVIA.Base.BasePage)basePage).RegCtlCss(this);
        }

        [AjaxPro.AjaxMethod]
        public void ListBox_DataBind()
        {
            string leftarray = "var LeftArray = [{0}];";
            string rightarray = "var RightArray = [{0}];";
            StringBuilder leftdata = new StringBuilder();
            StringBuilder rightdata = new StringBuilder();
            // With id=3 this gives "enumfreeitem3". A missing id joins as an empty string and
            // leaves "enumfreeitem".
            string codeFrom = "enumfreeitem" + Request.QueryString["id"];
            string id = Request.QueryString["idInventory"];
            Ufida.T.AA.Interface.IInventoryService inv = (Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(Ufida.T.AA.Interface.IInventoryService)) as Ufida.T.AA.Interface.IInventoryService);
            IList<Ufida.T.AA.DTO.FreeItemsAvailableDTO> AvailableList = new List<Ufida.T.AA.DTO.FreeItemsAvailableDTO>();
            // The service result replaces the empty list created on the line above.
            AvailableList = inv.GetFreeEnumAvail(codeFrom, id);

            foreach(Ufida.T.AA.DTO.FreeItemsAvailableDTO dto in AvailableList){
                ListBox_left.Items.Add(new ListItem(dto.Name, dto.IdEnumitem.ToString()));
                // Each item adds an object literal followed by a comma. The name is
                // JavaScript-encoded and the value is the item id as text.
                leftdata.Append("{'text':'" + HttpUtility.JavaScriptStringEncode(dto.Name) + "','value':'" + dto.IdEnumitem.ToString() + "'},");
            }

            // Drops the trailing comma, so "{..},{..}," becomes "{..},{..}". With no items the
            // builder stays empty and the array becomes "[]".
            if (leftdata.Length > 0)
            {
                leftdata.Remove(leftdata.Length - 1, 1);
            }
            IList<Ufida.T.AA.DTO.FreeItemsAvailableDTO> GottenList = new List<Ufida.T.AA.DTO.FreeItemsAvailableDTO>();
            GottenList = inv.GetFreeEnumGotten(codeFrom, id);
            foreach (Ufida.T.AA.DTO.FreeItemsAvailableDTO dto in GottenList)
            {
                ListBox_right.Items.Add(new ListItem(dto.Name, dto.IdEnumitem.ToString()));
                rightdata.Append("{'text':'" + HttpUtility.JavaScriptStringEncode(dto.Name) + "','value':'" + dto.IdEnumitem.ToString() + "'},");
            }

            if (rightdata.Length > 0)
            {
                rightdata.Remove(rightdata.Length - 1, 1);
            }
            // For example, this gives "var LeftArray = [{'text':'A','value':'5'}];". Braces in the
            // argument are not treated as format items.
            leftarray = string.Format(leftarray, leftdata.ToString());
            rightarray = string.Format(rightarray, rightdata);
            // Appends with += so the filterAlert script written in Page_Load is kept.
            hiddenScript.InnerHtml +=
                "<script type='text/javascript' language='javascript'>" + leftarray +
                rightarray + "</script>";
        }

        /// <summary>
        /// Saves first, then clears both list boxes before binding again. ListBox_DataBind only
        /// adds items, so without the clear every item would appear twice.
        /// </summary>
        protected void Button1_Click(object sender, EventArgs e)
        {
            string codeFrom = "enumfreeitem" + Request.QueryString["id"];
            string id = Request.QueryString["idInventory"];
            Ufida.T.AA.Interface.IInventoryService inv = (Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(Ufida.T.AA.Interface.IInventoryService)) as Ufida.T.AA.Interface.IInventoryService);
            string a = HiddenField1.Value;
            string b = HiddenField2.Value;
            inv.SetFreeItemsAvailable(a, b, codeFrom, id);   
            ListBox_left.Items.Clear();
            ListBox_right.Items.Clear();
            ListBox_DataBind();
            // Uses the same script key "aaa" as OnClickEnumAdd. Only the first script registered
            // under a given type and key is emitted in a request.
            this.ClientScript.RegisterStartupScript(this.GetType(), "aaa", "SaveSuccess()", true);
            
        }


        /// <summary>
        /// 点击“枚举”按钮计事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void OnClickEnumAdd(object sender, EventArgs e)
        {
            string codeFrom = "enumfreeitem";
            // Unlike the other methods, this calls ToString on the query value, so it throws when
            // "id" is missing.
            codeFrom += Request.QueryString["id"].ToString();
            // Passes the JavaScript-encoded code to the client function ClickEnumAdd as a quoted
            // string.
            ClientScript.RegisterStartupScript(this.GetType(), "aaa", "ClickEnumAdd('" + HttpUtility.JavaScriptStringEncode(codeFrom) + "');", true); 
        }

        /// <summary>
        /// 判断操作人员是否具有指定的功能操作权限
        /// </summary>
        /// <param name="menuCode">菜单编码</param>
        /// <param name="privilegeName">操作权限名称</param>
        /// <returns>是否有菜单的这项操作权限</returns>
        [AjaxPro.AjaxMethod]
        public bool IsHasAuth(string menuCode, string privilegeName)
        {
            Ufida.T.EAP.Privilege.Interface.IHoldFunctionAuthService holdFunctionAuthService =
                (Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(Ufida.T.EAP.Privilege.Interface.IHoldFunctionAuthService)) as Ufida.T.EAP.Privilege.Interface.IHoldFunctionAuthService);

            // The check is made for the user ID of the current login, not for a user chosen by the
            // caller.
            return holdFunctionAuthService.IsHasAuth(Ufida.T.BAP.Base.Util.LoginInfoHelper.GetUserID(), menuCode, privilegeName);
        }

    }
}
