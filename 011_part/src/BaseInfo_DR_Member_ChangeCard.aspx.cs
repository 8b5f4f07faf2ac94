/*
 * Shows a dialog for changing a member's card. Page_Load sets the captions, wires the buttons and
 * builds the form through VoucherHelper, then fills the form from the member id and ts in the
 * request. On confirm, the change-card record is created, the new card data is handed to the
 * opening window and the dialog closes. InitControl has to run before SetMemberChangeCard and
 * btnOK_Click, because it is what creates voucherHelper.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using AjaxPro;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DR.Interface;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.Web.Util;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.SystemObject;
using Ufida.T.EAP.WebController;
using Ufida.T.LANVAVIA.Base.ExceptionHandler;
using System.Web.Profile;

[AjaxPro.AjaxNamespace("MemberChangeCard")]
public partial class BaseInfo_DR_Member_ChangeCard : System.Web.UI.Page
{
    #region ServiceRegion

    /// <summary>
    /// MemberChangeCard 服务对象
    /// </summary>
    private IMemberChangeCard memberChangeCardService = ServiceFactory.getService(typeof(IMemberChangeCard)) as IMemberChangeCard;

    #endregion

    public VoucherHelper voucherHelper;

    public VoucherInfo voucherInfo;

    protected void Page_Load(object sender, EventArgs e)
    {
        InitCulture();
        RegisterEvent();
        // This must come before SetMemberChangeCard, which calls SetDTO on the voucherHelper
        // created here.
        InitControl();
        // 设置单据上的值
        SetMemberChangeCard();
        // Lets client script call GetICAccinformation through AjaxPro under the MemberChangeCard
        // namespace.
        AjaxPro.Utility.RegisterTypeForAjax(this.GetType());
    }

    private void InitCulture()
    {
        //设置页面大标题
        Title = GetGlobalResourceObject("AADR", "AADR_Member_00004").ToString();
        var resource = GetGlobalResourceObject("AADR", "btnReadCard");
        if (resource != null)
        {
            btnReadCard.Text = resource.ToString();
            btnReadCard.ToolTip = resource.ToString() + "(Alt+B)";
            // The read-card button is shown only when the option value is exactly "1"; an empty
            // string, returned when no option exists, hides it.
            if (GetICAccinformation("RE", "ICCardServer") == "1")
            {
                btnReadCard.Visible = true;
            }
            else
            {
                btnReadCard.Visible = false;
            }
        }
        resource = GetGlobalResourceObject("UA", "btnOK");
        if (resource != null)
        {
            btnOK.Text = resource.ToString();
            btnOK.ToolTip = resource.ToString() + "(Alt+O)";
        }
        resource = GetGlobalResourceObject("UA", "btnCancel");
        if (resource != null)
        {
            btnCancle.Text = resource.ToString();
            btnCancle.ToolTip = resource.ToString() + "(Alt+C)";
        }
    }

    //注册各控件的事件
    protected void RegisterEvent()
    {
        btnOK.Click += new EventHandler(btnOK_Click);
        // Cancel is handled in client script; the handler's return value decides whether a
        // postback happens.
        btnCancle.OnClientClick = "return btnCancel_Click()";
    }

    /// <summary>
    /// 确定按钮单击事件
    /// </summary>
    private void btnOK_Click(object sender, EventArgs e)
    {
        try
        {
            // The DTO is built from the values posted in the form controls.
            var dto = voucherHelper.GetDTO() as MemberChangeCardDTO;
            memberChangeCardService.Create(dto);

            // Runs only if Create did not throw. JavaScriptStringEncode keeps quotes in the codes
            // from breaking the string literals passed back in window.returnValue.
            ClientScript.RegisterStartupScript(GetType(), "__CloseWindow", "<script>window.returnValue = eval({CardCode:'" + HttpUtility.JavaScriptStringEncode(dto.NewCardCode) + "',Code:'" + HttpUtility.JavaScriptStringEncode(dto.NewCode) + "',Ts:'" + HttpUtility.JavaScriptStringEncode(dto.Member.Ts) + "'}); window.close()</script>");
        }
        catch (Exception ex)
        {
            //异常处理
            ExceptionHandlerFactory.GetExceptionHandler(ex).Handle(this);
        }
    }

    /// <summary>
    /// 初始化控件
    /// </summary>
    protected void InitControl()
    {
        voucherHelper = new VoucherHelper(voucherContainer, "MemberChangeCard");
        voucherHelper.LoadVoucher();
        voucherInfo = voucherHelper.Voucher;
        HelpControl.PutContainer(form1, Request.Url.ToString());
        // The member's identifying fields and the handler are only shown here, so their labels are
        // made read-only.
        var codeControl = new[] { "Member_Code", "Member_Name", "Member_CardCode", "Member_IdentificationCode", "HandPerson" };
        foreach (var labelContorl in voucherInfo.LabelControls)
        {
            if (codeControl.Contains(labelContorl.Name))
            {
                labelContorl.AddReadOnly = true;
            }
        }

        // Hides the help icon container that PutContainer adds to the form.
        ClientScript.RegisterStartupScript(GetType(), "__hiddenHelp", "<script>document.getElementById('imgHelpContainer').style.display = 'none';</script>");
    }

    private MemberDTO GetMemberDTO()
    {
        var memberDTO = new MemberDTO();
        // Request looks in the query string, form, cookies and server variables; a missing key
        // leaves the field null.
        memberDTO.ID = Request["id"];
        memberDTO.Ts = Request["ts"];
        return memberDTO;
    }

    /// <summary>
    /// 根据传入的DTO来赋值
    /// </summary>
    private void SetMemberChangeCard()
    {
        try
        {
            var memberDTO = GetMemberDTO();
            // Any failure here, such as an unknown id, goes to the page's exception handler and
            // leaves the form unfilled.
            var changeCardDTO = memberChangeCardService.GetInstance(memberDTO);
            voucherHelper.SetDTO(changeCardDTO);
        }
        catch (Exception ex)
        {
            //异常处理
            ExceptionHandlerFactory.GetExceptionHandler(ex).Handle(this);
        }
    }


    [AjaxPro.AjaxMethod]
    public string GetICAccinformation(string sysID, string name)
    {
        IAccountOptionService service = ServiceFactory.getService(typeof(IAccountOptionService)) as IAccountOptionService;
        AccInformationDTO accInformation = service.GetAccountInfo(sysID, name);
        // A missing option gives an empty string rather than null, so callers can compare it
        // without a null check.
        if (accInformation != null)
        {
            return accInformation.Value;
        }
        return string.Empty;
    }
}
