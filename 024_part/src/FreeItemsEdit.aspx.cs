/*
 * An ASP.NET page that loads the voucher layout keyed "FreeItemsInput" into an editor with
 * read-only header labels. On every request it registers itself for AjaxPro, turns off caching,
 * applies control styles and requires a user in the session. It builds and adjusts the voucher
 * only on the first, non-postback load, so postbacks keep their control state. Errors from both
 * steps go to the handler chosen by ExceptionHandlerFactory.
 */
using System;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Voucher.WebComponent;
using Ufida.T.EAP.WebController;
using AjaxPro;
using Ufida.T.EAP.WebControls.Grid;

public class CommonPage_FreeItemsEdit : Ufida.T.EAP.BasePage, System.Web.SessionState.IRequiresSessionState
{
    protected System.Web.UI.HtmlControls.HtmlHead Head1;
    protected WebVoucher WebVoucher1;
    protected System.Web.UI.WebControls.Button Button1;
    protected System.Web.UI.WebControls.Button btnSaveData;
    protected System.Web.UI.WebControls.Button btCancel;
    protected System.Web.UI.HtmlControls.HtmlForm frmMain;

    private VoucherHelper vh;
    public CommonPage_FreeItemsEdit()
    {
    }
    protected System.Web.Profile.DefaultProfile Profile
    {
        get
        {
            return (System.Web.Profile.DefaultProfile)this.Context.Profile;
        }
    }
    protected System.Web.HttpApplication ApplicationInstance
    {
        get
        {
            return this.Context.ApplicationInstance;
        }
    }

    Ufida.T.EAP.DataStruct.Context.UserInfo user;

    protected void Page_Load(object sender, EventArgs e)
    {
        // Registering on each request lets client script call this page's AjaxPro methods.
        Utility.RegisterTypeForAjax(typeof(CommonPage_FreeItemsEdit));
        this.ClearCache();
        this.RegCtlCss(this.Page);
        try
        {
            // Both a missing "UserInfo" entry and a value of another type raise an exception here,
            // and both go to the same handler.
            user = (Ufida.T.EAP.DataStruct.Context.UserInfo)Session["UserInfo"];
            if (user == null)
            {
                throw new Ufida.T.EAP.ErrorInfo.SessionException();
            }
        }
        catch (Exception ex)
        {
            Ufida.T.LANVAVIA.Base.ExceptionHandler.ExceptionHandlerFactory.GetExceptionHandler(ex).Handle(this);
        }
        if (!IsPostBack)
        {
            try
            {
                DTO dto = new DTO();
                // The new DTO is used only for its runtime type, which VoucherHelper takes along
                // with the voucher control.
                vh = new VoucherHelper(WebVoucher1, dto.GetType());
                vh.LoadVoucher("FreeItemsInput");
                // Grids[0] expects the loaded voucher to contain at least one grid.
                this.WebVoucher1.Grids[0].EnableFreeItem = false;
                this.WebVoucher1.AfterLoadVoucherClientEvent = "AfterLoadGrid";
                this.WebVoucher1.getLabelControl("Code").ReadOnly = true;
                this.WebVoucher1.getLabelControl("Name").ReadOnly = true;
                this.WebVoucher1.getLabelControl("MainUnit").ReadOnly = true;
                this.WebVoucher1.Grids[0].QuickSum = false;
                // Only RefComboColumn columns change: they become editable, accept typed input and
                // auto-add enum values, yet stay hidden. Other column types keep their loaded
                // settings.
                foreach (TongColumn col in this.WebVoucher1.Grids[0].TongColumns)
                {
                    RefComboColumn currComboCol = col as RefComboColumn;
                    if (currComboCol != null)
                    {
                        currComboCol.ReadOnly = false;
                        currComboCol.AutoAddEnum = true;
                        currComboCol.AllowEdit = true;
                        currComboCol.AllowInput = true;
                        currComboCol.Visible = false;
                    }
                }
            }
            catch (Exception ex)
            {
                Ufida.T.LANVAVIA.Base.ExceptionHandler.ExceptionHandlerFactory.GetExceptionHandler(ex).Handle(this);
            }
        }
    }

    /// <summary>
    /// Sets expiry one day in the past through both the older Response properties and the
    /// HttpCachePolicy, plus no-store, so the browser always asks for a fresh page.
    /// </summary>
    private void ClearCache()
    {
        Response.Buffer = true;
        Response.ExpiresAbsolute = System.DateTime.Now.AddDays(-1);
        Response.Cache.SetExpires(System.DateTime.Now.AddDays(-1));
        Response.Expires = 0;
        Response.CacheControl = "no-cache";
        Response.Cache.SetNoStore();
    }
}
