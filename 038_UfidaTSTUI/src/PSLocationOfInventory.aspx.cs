/*
 * Serves a no-cache page for filtering inventory records, with an inventory picker, a code box and
 * an audit-status choice. Page_Load first fills the captions and the audit-status items through
 * InitControls, then sets up the inventory reference combo box. It sets the combo box's filter SQL
 * and category tree, and its add button, which depends on the user's rights and the account state.
 * Last, it reads the cached drop-down column set and match mode for the combo box and passes a
 * de-duplicated list of field names to DropDownGrid1. Any exception raised during loading goes to
 * the handler chosen for that exception.
 */
namespace Ufida.T.ST.UI
{
    using System;
    using System.Collections.Generic;
    using System.Web;
    using System.Web.Profile;
    using System.Web.Security;
    using System.Web.SessionState;
    using System.Web.UI;
    using System.Web.UI.HtmlControls;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using Ufida.T.EAP.Aop;
    using Ufida.T.EAP.Domains;
    using Ufida.T.EAP.Privilege.Interface;
    using Ufida.T.EAP.LANVAVIA;
    using Ufida.T.EAP.LANVAVIA.Base;
    using Ufida.T.EAP.WebControls;
    using Ufida.T.EAP.WebController;
    using Ufida.T.SM.LANVAVIA.Base;
    using Ufida.T.ST.LANVAVIA;
    using Ufida.T.LANVAVIA;
    using Ufida.T.LANVAVIA.Util;

    public class PSLocationOfInventory : Page, IRequiresSessionState
    {
        /// <summary>
        /// Resolved once, when the page is constructed, and used only for the "AA1081" / "Add"
        /// permission check in Page_Load.
        /// </summary>
        private IOperationAuthService operationAuthService = ServiceFactory.getService(typeof(IOperationAuthService)) as IOperationAuthService;
        protected HtmlHead Head1;
        protected Label LabAuditStatus;
        protected Label LabCode;
        protected Label LabInventory;
        protected Button btnCancel;
        protected Button btnOK;
        protected Ufida.T.EAP.WebControls.DropDownGrid DropDownGrid1;
        protected Ufida.T.EAP.WebControls.DropDownGrid DropDownGrid2;
        protected Ufida.T.EAP.WebControls.DropDownComboList DropDownComboList1;
        protected HtmlForm form1;
        protected Ufida.T.EAP.WebControls.RefComboBox rcbAuditStatus;
        protected Ufida.T.EAP.WebControls.DropDownComboList rcbList;
        protected TextBox txtCode;
        protected Ufida.T.EAP.WebControls.RefComboBox txtInventory;

        protected HttpApplication ApplicationInstance
        {
            get
            {
                return this.Context.ApplicationInstance;
            }
        }

        protected DefaultProfile Profile
        {
            get
            {
                return (DefaultProfile) this.Context.Profile;
            }
        }

    protected void Page_Load(object sender, EventArgs e)
    {
      new Ufida.T.SM.LANVAVIA.Base.BasePage().RegCtlCss(this);
      try
      {
                Response.Expires = 0;
                Response.Cache.SetNoStore();
                Response.AppendHeader("Pragma", "no-cache");
                this.InitControls();
                this.txtInventory.RefPage = "~/CommonPage/RefPage.aspx";
                this.txtInventory.RefDataSource = "RefInventoryDTO";
                AjaxHelper.Register();
                // The drop-down list and the reference page share the same filter SQL from
                // STUtil.GetInventorySQL.
                this.txtInventory.DropDownWhere = STUtil.GetInventorySQL();
                // When inventory is classified, the category tree is shown and RefWhere gets the
                // SQL prefixed with ": ". Otherwise the tree is hidden and RefWhere is the bare
                // SQL.
                if (GetSystemOption.HasInventoryClassified())
                {
                    this.txtInventory.RefCategoryTreeVisible = true;
                    this.txtInventory.RefWhere = string.Format(": {0}", STUtil.GetInventorySQL());
                }
                else
                {
                    this.txtInventory.RefCategoryTreeVisible = false;
                    this.txtInventory.RefWhere = STUtil.GetInventorySQL();
                }
                // The add button is shown only if the user holds the permission and
                // IsCurrentAccountTransfer returns false. Lacking the permission, or a true
                // result, hides it and disables adding.
                bool hasAddAuth = false;
                hasAddAuth = this.operationAuthService.IsHasAuth(Ufida.T.AA.LANVAVIA.Privilige.PreviligeControl.GetUserID(), "AA1081", "Add");
                // The null checks below guard only the add settings. The code after them uses
                // control and grid1 directly.
                Ufida.T.EAP.WebControls.RefComboBox control = this.FindControl("txtInventory") as Ufida.T.EAP.WebControls.RefComboBox;
                Ufida.T.EAP.WebControls.DropDownGrid grid1 = this.FindControl("DropDownGrid1") as Ufida.T.EAP.WebControls.DropDownGrid;
                if (!hasAddAuth)
                {
                    if (control != null)
                    {
                        control.AllowAdd = false;
                        control.RefAddButtonVisible = false;
                    }
                }
                else
                {
                    bool closed = GetSystemOption.IsCurrentAccountTransfer();
                    if (control != null)
                    {
                        control.AllowAdd = true;
                        control.RefAddButtonVisible = true;
                        if (closed)
                        {
                            control.AllowAdd = false;
                            control.RefAddButtonVisible = false;
                        }
                    }
                }
                // The key is lower-cased: a RefObject of "Inv" gives "dropdowngrid_inv", so cached
                // keys must match in lower case.
                string dropDownGridKey = ("DropDownGrid_" + control.RefObject).ToLower();
                // Called before the two cache dictionaries are read.
                VoucherHelper.InitDropDownGridColumns();
                Dictionary<string, string> refDropDownColumns = null;
                Dictionary<string, string> refDropDownMatchModes = null;
                refDropDownColumns = Ufida.T.EAP.DataStruct.DataCache.DropDownColumnSetCache.RefDropDownColumns;
                refDropDownMatchModes = Ufida.T.EAP.DataStruct.DataCache.DropDownColumnSetCache.RefDropDownMatchModes;
                if (refDropDownColumns.ContainsKey(dropDownGridKey))
                {
                    control.RefDropDownFields = refDropDownColumns[dropDownGridKey];
                }
                // A match mode of "2" adds no attribute. Any other cached value is passed to the
                // control as dropDownGridMatchMode.
                if (refDropDownMatchModes.ContainsKey(dropDownGridKey) && (refDropDownMatchModes[dropDownGridKey] != "2"))
                {
                    control.AddExtendAttribute("dropDownGridMatchMode", refDropDownMatchModes[dropDownGridKey]);
                }
                // The field list comes either from the cache entry set above or from the control's
                // own setting. Each comma-separated entry keeps the part before its first colon,
                // and a name is appended only if ",name," is not already present. For example,
                // "Code:C,Name:N,Name:M" yields "Code," then "Code,Name,", and the second Name is
                // skipped because ",Name," is found.
                string refDropDownFields = control.RefDropDownFields;
                // Stays empty when the control has no drop-down fields, so the grid then receives
                // "".
                string allRefDropDownFields = "";
                if (!string.IsNullOrEmpty(refDropDownFields))
                {
                    char[] separator = new char[] { ',' };
                    foreach (string refDropDownField in refDropDownFields.Split(separator))
                    {
                        char[] nameSeparator = new char[] { ':' };
                        // An entry without a colon is taken whole. The trailing comma is kept in
                        // the final string.
                        string fieldName = refDropDownField.Split(nameSeparator)[0] + ",";
                        if (allRefDropDownFields.IndexOf("," + fieldName) < 0)
                        {
                            allRefDropDownFields = allRefDropDownFields + fieldName;
                        }
                    }
                }
                grid1.AllRefDropDownFields = allRefDropDownFields;
            }
            catch (Exception exception)
            {
                // The factory picks a handler by the exception, and that handler receives this
                // page, so errors from any step above are handled there.
                Ufida.T.LANVAVIA.Base.ExceptionHandler.ExceptionHandlerFactory.GetExceptionHandler(exception).Handle(this);
            }
        }

        /// <summary>
        /// Reads captions from the "ST" global resources. The title, the inventory and code labels
        /// and both buttons change only when their resource is found.
        /// </summary>
        private void InitControls()
        {
            object titleText = base.GetGlobalResourceObject("ST", "ClientTip_Common_PSLocationTitle");
            if (titleText != null)
            {
                this.Title = titleText.ToString();
            }
            object inventoryLabelText = base.GetGlobalResourceObject("ST", "ClientTip_Common_RatioDispatchInventory");
            if (inventoryLabelText != null)
            {
                this.LabInventory.Text = inventoryLabelText.ToString();
            }
            object codeLabelText = base.GetGlobalResourceObject("ST", "ClientTip_Common_PSLocationInventoryCode");
            if (codeLabelText != null)
            {
                this.LabCode.Text = codeLabelText.ToString();
            }
            object auditedText = base.GetGlobalResourceObject("ST", "ClientTip_Common_CompleteAudited");
            object notAuditedText = base.GetGlobalResourceObject("ST", "ClientTip_Common_NotCompleteAudited");
            object auditStatusText = base.GetGlobalResourceObject("ST", "ClientTip_Common_PSAuditStatus");
            // Fills the audit-status combo box with three items: "all" with empty code and name,
            // then two items whose Code equals their fixed Id, named with the audited and
            // not-audited texts. Value, Code and Text are cleared, so nothing is selected at
            // first.
            if (this.rcbAuditStatus != null)
            {
                this.LabAuditStatus.Text = auditStatusText.ToString();
                this.rcbAuditStatus.EnumItems = new List<EnumItem>();
                this.rcbAuditStatus.EnumItems.Clear();
                this.rcbAuditStatus.EnumName = "rcbAuditStatus";
                this.rcbAuditStatus.Value = "";
                this.rcbAuditStatus.Code = "";
                this.rcbAuditStatus.Text = "";
                EnumItem item = new EnumItem();
                item.Id = "all";
                item.Code = "";
                item.Name = "";
                this.rcbAuditStatus.EnumItems.Add(item);
                item = new EnumItem();
                item.Id = "CB61249F-8222-44E0-B177-61FBC108AB61";
                item.Code = item.Id;
                item.Name = auditedText.ToString();
                this.rcbAuditStatus.EnumItems.Add(item);
                item = new EnumItem();
                item.Id = "D6C5E975-900D-40D3-AEF0-5D189D230FB1";
                item.Code = item.Id;
                item.Name = notAuditedText.ToString();
                this.rcbAuditStatus.EnumItems.Add(item);
            }
            object okText = base.GetGlobalResourceObject("ST", "ClientTip_Common_OK");
            if (okText != null)
            {
                this.btnOK.Text = okText.ToString();
                // The tooltip is the caption plus "(Alt+O)". Cancel gets "(Alt+C)" the same way.
                this.btnOK.ToolTip = okText.ToString() + "(Alt+O)";
            }
            object cancelText = base.GetGlobalResourceObject("ST", "ClientTip_Common_Cancel");
            if (cancelText != null)
            {
                this.btnCancel.Text = cancelText.ToString();
                this.btnCancel.ToolTip = cancelText.ToString() + "(Alt+C)";
            }
            // This sets a handler name as a string, run when the inventory reference changes. It
            // is not a method of this class.
            this.txtInventory.OnRefChanged = "inventoryChanged";
        }
    }
}
