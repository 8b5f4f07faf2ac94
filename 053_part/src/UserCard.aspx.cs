/*
 * Drives the user card used to add or modify a user: on load it reads the action, user id and
 * group from the query string and resolves the user's current group. It then builds the toolbar
 * and the voucher form, and fills the form either from the stored user (modify) or from a fresh
 * one with a default group and organ (add). The browser then calls the AjaxPro methods. SaveCard
 * turns the posted voucher DTO into a UserDTO through ConvertFromVoucher, validates it, and
 * creates or updates the user. The Check methods return an empty string when there is nothing to
 * report, an error text, or a message prefixed with confirm:. State such as udto, group and
 * marketDto lives in page fields, so order matters: ConvertFromVoucher loads the stored user and
 * group before SaveCard reads them.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web.UI;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.EAP;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.UFWeb.UI;
using Ufida.T.EAP.Privilege;
using Ufida.T.EAP.DataStruct.Context;
using System.Text.RegularExpressions;
using System.Data;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.SystemObject;

using AjaxPro;
using Ufida.T.EAP.CommonInterface.SystemManagement;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.WF.Interface;
using Ufida.T.EAP.CommonDTO;
using Ufida.T.EAP.WebController;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.BAP.Web;
using Ufida.T.BAP.Web.ClientComponent;
using Ufida.T.AA.Interface;
using Ufida.T.AA.DTO;
using Ufida.T.AA.Interface.UserDefineArticle; 

using Ufida.T.SM.CommonInterface;
using Ufida.T.SM.Login.Interface;
using Ufida.T.SM.FunctionEnableSetting.Interface;
using Ufida.T.SM.AccountOption.Interface;


/// <summary>
/// 新增账套用户卡片设置权限界面及界面逻辑
/// </summary>
[AjaxNamespace("UserCard")]
public partial class SM_Privilege_UserCard : PrivilegePageBase
{
    #region Private Fields
    /// <summary>
    /// userid and action come from the query string in Page_Load; the Ajax methods overwrite action
    /// from the posted DTO's action field, so the value only holds for the current request.
    /// </summary>
    protected string userid = string.Empty;
    protected string action = string.Empty;
    /// <summary>
    /// The user shown on the card; Page_Load, LoadDTO and ConvertFromVoucher replace it, so it
    /// stays an empty UserDTO only for requests that are neither add nor modify.
    /// </summary>
    private UserDTO udto = new UserDTO();
    /// <summary>
    /// Group of the user being edited, set by InitParameters or LoadUserGroup; SaveCard's modify
    /// branch reads it as the original group and later overwrites its ID with the newly chosen one.
    /// </summary>
    private GroupDTO group = new GroupDTO();
    private MarketingOrganDTO marketDto = new MarketingOrganDTO();
    /// <summary>
    /// Fallback group id: used when a user has no group row or no IsGroup is given, and always
    /// offered in the group drop-down.
    /// </summary>
    private String dlGroupId = "A3CEC8DC-257F-4DE9-80B1-D09E2D73135F";
    //用户组 主管组
    private string masterGroupId = "F4CD8148-6B07-4E49-97DA-BC3C97049CA2";
    /// <summary>
    /// Services are resolved once per page instance by field initializers, so they are ready before
    /// Page_Load and before any Ajax method runs.
    /// </summary>
    private IOperationService _IOperationService = ServiceFactory.getService(typeof(IOperationService)) as IOperationService;
    private IFunctionAuthService functionAuth = (IFunctionAuthService)ServiceFactory.getService(typeof(IFunctionAuthService));
    protected VoucherHelper voucherHelper;

    #endregion

    #region protected Fields
    /// <summary>
    /// Group id taken from the IsGroup query value; it may stay empty, in which case InitParameters
    /// resolves the group from the user.
    /// </summary>
    protected string IsGroup = "";
    /// <summary>
    /// Refreshed by InitEnableMarket at the start of Page_Load, CheckUserGroup and
    /// ConvertFromVoucher, so every reader sees the current setting rather than the initial true.
    /// </summary>
    private Boolean isEnabledMarketingOrgan = true;
    protected string pwd = string.Empty;
    /// <summary>
    /// First group id found for the query-string user, or empty; InitToolbar,
    /// SetLabelControlInfoReadOnly and InitVoucher compare it case-insensitively with one fixed
    /// group id to restrict the card.
    /// </summary>
    private string PartGroupId = "";
    #endregion

    #region Page_Load
    /// <summary>
    /// Order matters: the marketing switch and PartGroupId must be known before InitVoucher and
    /// InitToolbar read them, and InitVoucher must create voucherHelper before the add or modify
    /// branch passes a DTO to it.
    /// </summary>
    protected void Page_Load(object sender, EventArgs e)
    {
        InitEnableMarket();
        // Lower-casing lets the action match modify or add in any casing; any other value only
        // builds the form.
        action = HttpGetter.GetString("Action").ToLower();
        userid = HttpGetter.GetString("UserID");
        IsGroup = HttpGetter.GetString("IsGroup");
        PartGroupId = GetGroupByUserId(userid);
        InitForm();
        InitParameters(IsGroup, userid);//因为没有去自然用户组，在这里要更新一下当前人的用户组
        InitVoucher();

        InitToolbar();

        if (action == "modify")
        {
            LoadDTO(userid);
            // A missing or deleted user yields a null or id-less DTO; the script shows a message
            // and closes the window on confirmation, and the early return skips binding and the
            // pwd copy.
            if (udto == null || udto.ID == null)
            {
                string StrJavaScript = @"
            <script>
             void function(){
                Talert('该用户不存在或已经被删除', 5);
                 clickok = function () {
                    window.close();
                }
            }();
            </script>
            ";
                ClientScript.RegisterStartupScript(Page.ClientScript.GetType(), "close", StrJavaScript);
                return;
            }
            BindData(udto);
        }
        else if (action == "add")
        {
            // For add, the user is a fresh DTO with its group and, for a headquarters group, a
            // headquarters marketing organ already filled in.
            udto = (UserDTO)LoadDto(IsGroup, userid);
            voucherHelper.SetDTO(udto);
        }
        // For any action other than modify or add, this reads the password of the empty UserDTO
        // the field started with.
        pwd = udto.Password;
    }

    /// <summary>
    /// Returns the GroupId of the first row found for the user, or an empty string when the id is
    /// empty or no group row exists.
    /// </summary>
    private string GetGroupByUserId(string userId)
    {
        if (userId != "")
        {
            DataTable dt = us.FindUserGroup(userId).DataTable;
            if (dt.Rows.Count > 0)
            {
                return Convert.ToString(dt.Rows[0]["GroupId"]);
            }
        }

        return "";
    }

    private void InitEnableMarket()
    {
        // 初始化判断是够启用营销开关
        isEnabledMarketingOrgan = functionAuth.IsSetupMarketOrgan();
    }

    /// <summary>
    /// Called by Page_Load and also exposed to the client; it reruns InitParameters so a browser
    /// call can pass another group. For a headquarters group, marketDto becomes the first organ
    /// with IsHeaderQuaters = 1; if there is none, the earlier marketDto value (at first an empty
    /// MarketingOrganDTO) is set instead.
    /// </summary>
    [AjaxMethod]
    public DTO LoadDto(string IsGroup, string userid)
    {
        InitParameters(IsGroup, userid);
        udto.SetFieldValue("GroupDTOs", group);

        //设置默认的管理中心
        if (group.IsHeadQuarters)
        {
            IList marketList = marketSerivce.FindList("*", "MarketingOrganDTO.IsHeaderQuaters = 1");
            if (marketList.Count > 0)
            {
                marketDto = marketList[0] as MarketingOrganDTO;
            }
            udto.SetFieldValue("IdMarketingOrgan", marketDto);
        }

        return udto;
    }

    #endregion

    #region InitForm
    protected void InitForm()
    {
        Page.Title = ResourceHelper.GetResourceValue("Privilege", "UserManager");
        // An expiry in the past plus no-cache makes the browser fetch the card afresh each time it
        // is opened.
        Response.Expires = -1;
        Response.ExpiresAbsolute = System.DateTime.Now.AddSeconds(-1);
        Response.CacheControl = "no-cache";

        // Registers this class with AjaxPro so that the page's script can call its [AjaxMethod]
        // members under the UserCard namespace.
        AjaxPro.Utility.RegisterTypeForAjaxNonDefaultScript(typeof(SM_Privilege_UserCard));
    }
    #endregion

    #region bind data
    /// <summary>
    /// 初始化加载对象，从modify时候，不能直接用iGroup去加载
    /// </summary>
    /// <param name="IsGroup"></param>
    /// <param name="userid"></param>
    private void InitParameters(string IsGroup, string userid)
    {
        // IsGroup here is the parameter, not the field. When it is empty and a user is known, it
        // is filled from the user's first group row. Example: empty IsGroup and a user in group G
        // gives G; a user without rows falls through to dlGroupId.
        if (string.IsNullOrEmpty(IsGroup) && userid != "")
        {
            DataTable dt = us.FindUserGroup(userid).DataTable;
            if (dt.Rows.Count > 0)
            {
                IsGroup = Convert.ToString(dt.Rows[0]["GroupId"]);
            }
        }

        if (string.IsNullOrEmpty(IsGroup))
        {
            IsGroup = dlGroupId;
        }

        // new Guid throws on a value that is not a GUID, so by now IsGroup must hold a GUID
        // string.
        group = gs.FindById(new Guid(IsGroup));
        // When no group matches the id, an unsaved group carrying the dlGroupId id is built in
        // memory instead.
        if (group == null)
        {
            group = new GroupDTO();
            group.ID = dlGroupId;
            group.Code = "000";//group不能为null，因为这个用户组一定是独立用户
            group.Name = "--独立用户--";
        }
    }
    #endregion

    #region Voucher
    /// <summary>
    /// The card control the voucher is rendered into.
    /// </summary>
    protected Control DivVoucher
    {
        get
        {
            return card;
        }
    }

    /// <summary>
    /// Builds one toolbar item per button configured for unit SYS0501. It then registers a startup
    /// script that creates the client toolbar in toolbarContainer, with OnToolerClickedHander as
    /// the click handler.
    /// </summary>
    protected void InitToolbar()
    {
        string unitCode = "SYS0501";

        List<ToolButtonInfo> toolbuttons = _IOperationService.GetButtons(unitCode, 1) as List<ToolButtonInfo>;

        CustomItemUiFunction customToolbarItems = new CustomItemUiFunction();
        if (toolbuttons != null && toolbuttons.Count > 0)
        {
            foreach (ToolButtonInfo btn in toolbuttons)
            {
                Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo toolbarItem = new Ufida.T.BAP.Web.Base.ObjectInfo.ToolbarItemInfo();
                // SaveNew is disabled, and every other button enabled, only when the user belongs
                // to that fixed group; both comparisons ignore case.
                if (string.Compare(btn.Name, "SaveNew", true) == 0 && string.Compare(PartGroupId, "DC438894-8C7C-4A36-9435-4120FC004E40", true) == 0)
                {
                    toolbarItem.Enable = false;
                }
                else
                {
                    toolbarItem.Enable = true;
                }
                toolbarItem.HasEvent = true;
                toolbarItem.Id = btn.Name;
                toolbarItem.Text = btn.Title;
                toolbarItem.Visible = true;

                customToolbarItems.AddItem(toolbarItem);
            }
        }

        // With no configured buttons, the script is still registered with whatever GetScript
        // returns for an empty item set.
        string ts = customToolbarItems.GetScript();

        string script = @"$T.Bap.UI.Toolbar.Create('toolbarContainer','OnToolerClickedHander',{0});";
        script = string.Format(script, ts);

        Page.ClientScript.RegisterStartupScript(Page.GetType(), "__toolbar", script, true);
    }

    /// <summary>
    /// 如果当前用户属于指定用户组，则除用户名和停用外的字段均为只读
    /// </summary>
    /// <param name="lcinfo"></param>
    private void SetLabelControlInfoReadOnly(LabelControlInfo lcinfo)
    {
        // Users outside this group keep the voucher's own Enable and AddReadOnly settings; inside
        // it, only code and isstoped (matched in lower case) stay editable.
        if (string.Compare(PartGroupId, "DC438894-8C7C-4A36-9435-4120FC004E40", true) == 0)
        {
            List<string> UnEnableInfos = new List<string>() { "code", "isstoped" };
            if (UnEnableInfos.Contains(lcinfo.FieldName.ToLower()))
            {
                lcinfo.Enable = true;
                lcinfo.AddReadOnly = false;
                return;
            }

            lcinfo.Enable = false;
            lcinfo.AddReadOnly = true;
        }
    }

    private void InitVoucher()
    {
        // Loads the voucher layout named User into the card control; every label control is
        // adjusted below before LoadVoucher renders it.
        voucherHelper = new VoucherHelper(DivVoucher, "User");

        VoucherInfo vouch = voucherHelper.Voucher;
        IList<LabelControlInfo> lcs = vouch.LabelControls;

        foreach (LabelControlInfo lc in lcs)
        {
            //设置界面标签属性
            SetLabelControlInfoReadOnly(lc);

            // Any field whose lower-cased name contains password gets a length hint built from its
            // MaxLength; for a MaxLength of 20 the title reads 可录入20个字符.
            if (lc.FieldName.ToLower().IndexOf("password") != -1)
            {
                lc.SetFieldValue("FormatTitle", "可录入" + lc.MaxLength + "个字符");
            }
            // Every field whose name contains code, not only Code itself, gets the CodeChanged
            // client handler for both reference click and reference change.
            if (lc.FieldName.ToLower().IndexOf("code") != -1)
            {
                lc.SetFieldValue("OnRefClicked", "CodeChanged");
                lc.SetFieldValue("OnRefChanged", "CodeChanged");
            }
        }

        LabelControlInfo personCode = voucherHelper.Voucher.FindLabelControl("Code");
        //检查用户名是否存在
        if (personCode != null)
            personCode.SetFieldValue("OpenCheck", false);

        // The group reference only lists existing groups: column setup, column editing and adding
        // groups from the field are all turned off.
        LabelControlInfo grb = voucherHelper.Voucher.FindLabelControl("GroupDTOs");
        if (grb != null)
        {
            grb.SetFieldValue("AllowColumnSet", false);
            grb.SetFieldValue("AllowEditColumn", false);
            grb.SetFieldValue("AllowAdd", false);

            //限制那些用户组可以分配
            if (string.Compare(PartGroupId, "DC438894-8C7C-4A36-9435-4120FC004E40", true) == 0)
            {
                //查看时，可以查看自已的用户组
                grb.DropDownWhere = "IsSystem=0 or (id='" + dlGroupId + "')";
            }
            else
            {
                // Outside the fixed group, the drop-down offers non-system groups except that
                // fixed group, plus dlGroupId; inside it, that exclusion is dropped.
                grb.DropDownWhere = " (IsSystem=0 and id!='DC438894-8C7C-4A36-9435-4120FC004E40') or (id='" + dlGroupId + "')";
            }
        }

        LabelControlInfo marketingOrg = voucherHelper.Voucher.FindLabelControl("IdMarketingOrgan");
        if (marketingOrg != null)
        {
            marketingOrg.SetFieldValue("AllowColumnSet", false);
            marketingOrg.SetFieldValue("AllowEditColumn", false);
            marketingOrg.SetFieldValue("AllowAdd", false);

            // The marketing organ field is shown only when the marketing switch is on, and it
            // lists only organs with disabled = 0.
            marketingOrg.Visible = isEnabledMarketingOrgan;
            marketingOrg.DropDownWhere = "MarketingOrganDTO.disabled=0";
        }

        voucherHelper.LoadVoucher();
    }

    /// <summary>
    /// Replaces udto with the stored user and this.group with that user's group; ConvertFromVoucher
    /// and SaveCard rely on both side effects.
    /// </summary>
    private void LoadDTO(string uid)
    {
        udto = us.FindById(new Guid(uid));
        LoadUserGroup(uid);
    }

    /// <summary>
    /// The local string named group shadows the field, hence this.group; a user without group rows
    /// gets the dlGroupId group.
    /// </summary>
    private void LoadUserGroup(string uid)
    {
        DataTable dt = us.FindUserGroup(uid).DataTable;
        string group = "";
        if (dt.Rows.Count > 0)
        {
            group = Convert.ToString(dt.Rows[0]["GroupId"]);
            this.group = gs.FindById(new Guid(group));
        }
        else
        {
            this.group = gs.FindById(new Guid(dlGroupId));
        }
    }

    /// <summary>
    /// Copies Code, name and id from the DTO's field values into its properties; Code and name must
    /// be present, because ToString is called on them directly. It then attaches the loaded group
    /// and, when an organ id exists, the organ object, before handing the DTO to the voucher. In
    /// Page_Load, dto and udto are the same object.
    /// </summary>
    private void BindData(DTO dto)
    {
        if (dto != null)
        {
            dto.Code = dto.GetFieldValue("Code").ToString();
            dto.Name = dto.GetFieldValue("name").ToString();
            dto.ID = dto.GetFieldValue("id");
            udto.SetFieldValue("GroupDTOs", group);
            //设置营销组织的DTO对象
            object objMarkting = dto.GetFieldValue("IdMarketingOrgan");
            if (objMarkting != null && objMarkting.ToString() != "")
            {
                marketDto = marketSerivce.FindById(new Guid(objMarkting.ToString())) as MarketingOrganDTO;
                udto.SetFieldValue("IdMarketingOrgan", marketDto);
            }
            voucherHelper.SetDTO(dto);
        }
    }
    #endregion

    #region 检查重码

    /// <summary>
    /// True when any user with this name exists; used for add, where the new user has no row yet.
    /// </summary>
    private bool CheckReUserExist(string userName)
    {
        bool b = false;
        UFTable udt = new UFTable();
        udt = us.GetUserByName(userName);
        if (udt.Count > 0)
        {
            b = true;
        }
        return b;
    }
    /// <summary>
    /// For modify, a row with the same Name only counts when its id differs from the DTO's id.
    /// Example: rows with ids A and B and DTO id A give i = 1 and true; a single row with id A
    /// gives i = 0 and false.
    /// </summary>
    private bool CheckReUserExist(UserDTO dto)
    {
        UFTable udt = new UFTable();
        udt = us.GetUserByName(dto.Name);
        if (udt.Count > 0)
        {
            int i = 0;//list中与dto相同code却id不同的数量
            foreach (DataRow row in udt.DataTable.Rows)
            {
                if (!row["id"].ToString().Equals(dto.ID.ToString()))
                {
                    i++;
                }
            }
            if (i > 0)//有相同code却id不同的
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

    #region 停用图标
    /// <summary>
    /// Returns the Error005 resource text when the user still has unhandled workflow tasks,
    /// otherwise an empty string.
    /// </summary>
    [AjaxMethod]
    public string StopedBeforeChecked(string userId)
    {
        IWFAuditService wfService = (IWFAuditService)ServiceFactory.getService(typeof(IWFAuditService));
        bool b = wfService.CheckHasUnHandledWFTasksByUserID(userId);
        if (b)
        {
            return Resources.Privilege.Error005;
        }
        else
        {
            return "";
        }
    }

    #endregion

    #region 检查用户关联
    /// <summary>
    /// 检查用户关联
    /// </summary>
    /// <param name="dto"></param>
    /// <returns></returns>
    [AjaxMethod]
    public string CheckUserRef(DTO dto)
    {
        // Only modify is checked. The submitted organ id must differ (ignoring case) from the
        // stored user's organ before CheckUserRefed is asked, and the method returns 1 when that
        // call reports true.
        action = dto.GetFieldValue("action").ToString();

        if (action.ToLower() == "modify")
        {
            ConvertFromVoucher(dto);
            if (dto.GetFieldValue("IdIdMarketingOrgan") == null)
            {
                return "";
            }

            UserDTO udto = us.FindById(new Guid(dto.ID.ToString()));
            if (udto != null && udto.IdMarketingOrgan.ToString().Equals(dto.GetFieldValue("IdIdMarketingOrgan").ToString(), StringComparison.CurrentCultureIgnoreCase))
            {
                return "";
            }
            string[] errors = null;
            if (us.CheckUserRefed(dto.ID.ToString(), errors))
            {
                return "1";
            }
        }
        return "";
    }
    #endregion

    #region 去除UC的关系
    /// <summary>
    /// 去除UC的关系
    /// </summary>
    /// <param name="uid"></param>
    /// <returns></returns>
    [AjaxMethod]
    public string UnbindSpace(string uid)
    {
        // Returns 0 when SSORemoveAssociateForEsn reports failure and 1 otherwise.
        ILogin accountService = ServiceFactory.getService(typeof(ILogin)) as ILogin;
        if (!accountService.SSORemoveAssociateForEsn(uid))
        {
            return "0";
        }
        return "1";
    }

    #endregion

    #region 检查用户组情况
    /// <summary>
    /// 检查用户组情况
    /// </summary>
    /// <param name="dto"></param>
    /// <returns></returns>
    [AjaxMethod]
    public string CheckUserGroup(DTO dto)
    {
        // With marketing organs switched off there is nothing to check, so an empty string is
        // returned at once.
        InitEnableMarket();

        if (!isEnabledMarketingOrgan) return "";

        action = dto.GetFieldValue("action").ToString();



        // ConvertFromVoucher also reloads the stored user into the page fields.
        UserDTO uDTO = ConvertFromVoucher(dto);

        if (action.ToLower() == "modify")
        {
            if (uDTO.Idgroup == null)
            {
                return "";
            }
            UserDTO ouser = us.FindById(new Guid(uDTO.ID.ToString()));
            if (ouser == null || ouser.ID == null)
            {
                return "";
            }
            // The user's current groups; the first one is taken as the old group.
            List<GroupDTO> oldGroups = us.FindGroupObjects(ouser.ID.ToString());
            if (oldGroups.Count == 0)
            {
                return "";
            }


            // Choosing dlGroupId never prompts. Otherwise, a move between groups whose
            // IsHeadQuarters flags differ returns confirm: followed by Error004.
            if (!uDTO.Idgroup.ToString().Equals(dlGroupId, StringComparison.CurrentCultureIgnoreCase))
            {
                GroupDTO group = gs.FindById(new Guid(uDTO.Idgroup.ToString()));
                if (group != null && group.IsHeadQuarters != oldGroups[0].IsHeadQuarters)
                {
                    return "confirm:" + Resources.Privilege.Error004;
                }
            }

        }

        return "";
    }
    #endregion

    #region 检查管理中心情况
    /// <summary>
    /// 检查管理中心
    /// </summary>
    /// <param name="dto"></param>
    /// <returns></returns>
    [AjaxMethod]
    public string CheckHeadQuarters(DTO dto)
    {
        action = dto.GetFieldValue("action").ToString();

        UserDTO uDTO = ConvertFromVoucher(dto);

        if (action.ToLower() == "modify")
        {
            if (uDTO.IdMarketingOrgan == null)
            {
                return "";
            }
            UserDTO ouser = us.FindById(new Guid(uDTO.ID.ToString()));
            if (ouser.IdMarketingOrgan == null)
            {
                return "";
            }

            // Prompts only when the user moves from a headquarters organ to a non-headquarters
            // one. The flags are compared as the strings True and False that bool.ToString
            // produces. Example: old True and new False give confirm: plus Error001; an old value
            // of False never prompts.
            DTO odto = this.userDefine.GetInstanceById("MarketingOrganDTO", ouser.IdMarketingOrgan);
            if (odto != null && odto.GetFieldValue("IsHeaderQuaters").ToString() == true.ToString())
            {
                DTO mdto = this.userDefine.GetInstanceById("MarketingOrganDTO", uDTO.IdMarketingOrgan);
                if (mdto != null && mdto.GetFieldValue("IsHeaderQuaters").ToString() == Boolean.FalseString)
                {
                    return "confirm:" + Resources.Privilege.Error001;
                }
            }
        }
        return "";
    }
    #endregion

    #region 验证是否是Email
    /// <summary>
    /// Accepts a local part made of word characters, dots and hyphens, then either a bracketed
    /// prefix of three dotted numbers or one or more dot-terminated labels. It must end with 2 to 4
    /// letters or 1 to 3 digits and an optional closing bracket, so a value with no dot after the @
    /// fails.
    /// </summary>
    public bool IsEmail(string sEmail)
    {
        return Regex.IsMatch(sEmail, @"^([\w.-]+)@((\[[0-9]{1,3}\.[0-9]{1,3}\.[0-9]{1,3}\.)|(([\w-]+\.)+))([a-zA-Z]{2,4}|[0-9]{1,3})(\]?)$");
    }
    #endregion

    #region SaveCard
    /// <summary>
    /// SaveCard
    /// </summary>
    /// <param name="dto"></param>
    /// <returns></returns>
    [AjaxMethod]
    public string SaveCard(DTO dto)
    {
        // Returns success for a saved change, the error text of the first failed check, or an
        // empty string when nothing was done, as with an add posted without IdGroupDTOs. The
        // checks run in the order below and stop at the first failure.
        string err = "";

        action = dto.GetFieldValue("action").ToString();

        // uDTO is the stored user overlaid with the posted fields; for modify this also sets the
        // page's group field to the user's current group.
        UserDTO uDTO = ConvertFromVoucher(dto);

        if (uDTO.Memo != null && uDTO.Memo.Length > 50)
        {
            err = ResourceHelper.GetResourceValue("Privilege", "Error008");
            return string.Format(err, 50);
        }
        //判断Email格式是否正确
        if (!string.IsNullOrEmpty(uDTO.Email) && !IsEmail(uDTO.Email))
        {
            err = ResourceHelper.GetResourceValue("Privilege", "EmailNotValid");
            return err;
        }
        //检查用户名是否为空
        if (string.IsNullOrEmpty(uDTO.Code))
        {
            err = ResourceHelper.GetResourceValue("Privilege", "Error009");
            return err;
        }
        //检查域账号是否为空
        if (string.IsNullOrEmpty(uDTO.Name))
        {
            err = ResourceHelper.GetResourceValue("Privilege", "Error010");
            return err;
        }
        //检查域账号是否超长
        if (!string.IsNullOrEmpty(uDTO.Name) && uDTO.Name.Length > 50)
        {
            err = ResourceHelper.GetResourceValue("Privilege", "Error011");
            return string.Format(err, 50);
        }
        //检查用户名是否超长
        if (!string.IsNullOrEmpty(uDTO.Code) && uDTO.Code.Length > 50)
        {
            err = ResourceHelper.GetResourceValue("Privilege", "Error012");
            return string.Format(err, 50);
        }
        // A code made only of spaces, such as three blanks, passes the empty check above but is
        // rejected here.
        if (uDTO.Code != null && uDTO.Code.Replace(" ", "").Length == 0)
        {
            err = ResourceHelper.GetResourceValue("Privilege", "CantSpecialChar");
            return err;
        }
        if (!string.IsNullOrEmpty(uDTO.EsnAccount) && uDTO.EsnAccount.Length > 100)
        {
            err = ResourceHelper.GetResourceValue("Privilege", "Error013");
            return string.Format(err, 100);
        }
        // The raw posted password is checked here, and the stored, possibly encrypted, form in the
        // next check; both allow 50 characters.
        if (dto.GetFieldValue("password") != null && dto.GetFieldValue("password").ToString().Length > 50)
        {
            err = ResourceHelper.GetResourceValue("Privilege", "Error014");
            return string.Format(err, 50);
        }
        //检查密码是否超长
        if (!string.IsNullOrEmpty(uDTO.Password) && uDTO.Password.Length > 50)
        {
            err = ResourceHelper.GetResourceValue("Privilege", "Error014");
            return string.Format(err, 50);
        }
        // ConvertFromVoucher fills a missing organ with the first headquarters organ, so this
        // error appears only when no such organ exists.
        if (uDTO.IdMarketingOrgan == null)
        {
            err = ResourceHelper.GetResourceValue("Privilege", "Commom002");
            return err;
        }
        DTO marketDTO = this.userDefine.GetInstanceById("MarketingOrganDTO", uDTO.IdMarketingOrgan);
        if (uDTO.Idgroup != null)
        {
            GroupDTO group = gs.FindById(new Guid(uDTO.Idgroup.ToString()));
            if (!uDTO.EnabledMarketingOrganId) group.IsHeadQuarters = true;

            if (marketDTO == null)
            {
                err = ResourceHelper.GetResourceValue("Privilege", "Commom002");
                return err;
            }

            // A user assigned to the masterGroupId group must belong to a headquarters organ,
            // whatever the marketing switch says.
            if (group.ID.ToString().Equals(this.masterGroupId, StringComparison.CurrentCultureIgnoreCase) && marketDTO.GetFieldValue("IsHeaderQuaters").ToString() == Boolean.FalseString)
            {
                err = ResourceHelper.GetResourceValue("Privilege", "Commom005");
                return err;
            }

            // With marketing organs on and a group other than dlGroupId, group and organ must
            // agree: a headquarters group with a non-headquarters organ gives Commom003, and a
            // non-headquarters group with a headquarters organ gives Commom004.
            if (uDTO.EnabledMarketingOrganId && !group.ID.ToString().Equals(dlGroupId, StringComparison.CurrentCultureIgnoreCase))
            {
                if (group.IsHeadQuarters && marketDTO.GetFieldValue("IsHeaderQuaters").ToString() == Boolean.FalseString)
                {
                    err = ResourceHelper.GetResourceValue("Privilege", "Commom003");
                    return err;
                }

                if (!group.IsHeadQuarters && marketDTO.GetFieldValue("IsHeaderQuaters").ToString() == Boolean.TrueString)
                {
                    err = ResourceHelper.GetResourceValue("Privilege", "Commom004");
                    return err;
                }
            }
        }

        if (action.ToLower() == "add")
        {
            // A new id replaces the one ConvertFromVoucher assigned, before the group assignment
            // and Create use it.
            uDTO.ID = Guid.NewGuid();

            // Any existing user with the same Name blocks the add.
            if (CheckReUserExist(uDTO.Name))
            {
                err = ResourceHelper.GetResourceValue("Privilege", "AccCodeExist");
                return err;
            }

            // Without IdGroupDTOs nothing is created and err stays empty, yet Saved still runs
            // below.
            if (dto.GetFieldValue("IdGroupDTOs") != null)
            {
                string groupId = dto.GetFieldValue("IdGroupDTOs").ToString();
                IList<GroupDTO> groups = new List<GroupDTO>();
                GroupDTO group = new GroupDTO();
                group.ID = groupId;
                groups.Add(group);

                // AssignUserToGroup receives the DTO and a group object carrying only the id,
                // before Create is called.
                us.AssignUserToGroup(uDTO, groups);

                if (us.Create(uDTO))
                {
                    oprtLog.AddLog(BringType.Self, "SYS", "SYS05", ResourceHelper.GetResourceValue("Privilege", "UserAdd"), Status.Success, "", "");
                    err = "success";
                }
                else
                    err = ResourceHelper.GetResourceValue("Privilege", "CreateFailure");

            }
        }
        else if (action.ToLower() == "modify")
        {
            // A user with the same Name but a different id blocks the update.
            if (CheckReUserExist(uDTO))
            {
                err = ResourceHelper.GetResourceValue("Privilege", "AccCodeExist");
                return err;
            }

            // The signed-in user may not move themselves to another group; bUserGroupIsChange
            // compares the posted group with the stored one.
            UserInfo userInfo = System.Web.HttpContext.Current.Session["UserInfo"] as UserInfo;
            if (String.Compare(uDTO.ID.ToString(), userInfo.UserID, true) == 0 && bUserGroupIsChange(uDTO))
            {
                err = ResourceHelper.GetResourceValue("Privilege", "Error015");
                return err;
            }

            if (dto.GetFieldValue("IdGroupDTOs") != null)
            {
                // group is the page field loaded by ConvertFromVoucher, so this is the user's
                // group before the change.
                string _originalGroupId = group.ID.ToString();
                string groupId = dto.GetFieldValue("IdGroupDTOs").ToString();
                
                // When neither the new nor the old group is masterGroupId, a plain update is
                // enough; otherwise the master-group rules below apply.
                if (!(groupId.Equals(masterGroupId, StringComparison.CurrentCultureIgnoreCase)) && !(group.ID.ToString().Equals(masterGroupId, StringComparison.CurrentCultureIgnoreCase)))
                {
                    if (us.Update(uDTO))
                    {
                        err = "success";
                    }
                }
                else
                {
                    // Leaving the master group is refused while the user appears as cAcc_MasterID
                    // of any account returned by GetAccounts.
                    if (!groupId.Equals(masterGroupId, StringComparison.CurrentCultureIgnoreCase))
                    {
                        IAccount accountService = (IAccount)ServiceFactory.getService(typeof(IAccount));
                        UFTable table = accountService.GetAccounts();
                        if (table.DataTable != null)
                        {
                            foreach (DataRow row in table.DataTable.Rows)
                            {
                                if (row["cAcc_MasterID"].ToString().Equals(uDTO.ID.ToString(), StringComparison.CurrentCultureIgnoreCase))
                                {
                                    err = ResourceHelper.GetResourceValue("Privilege", "AccountAdminNoModify");
                                    return err;
                                }
                            }
                        }
                    }
                    // lastuid receives the last active member counted in the master group.
                    string lastuid = "";
                    bool last = IsLastAccountManager(ref lastuid);
                    if (last)
                    {
                        // If at most one active master user remains and it is this user, they may
                        // neither leave the group nor be stopped. A successful update then also
                        // pushes the name to the account service.
                        if ((groupId.ToUpper() != masterGroupId) && lastuid.Equals(uDTO.ID.ToString(), StringComparison.CurrentCultureIgnoreCase))
                        {
                            err = ResourceHelper.GetResourceValue("Privilege", "LastAccountManager");
                            return err;
                        }
                        if (lastuid.Equals(uDTO.ID.ToString(), StringComparison.CurrentCultureIgnoreCase) && uDTO.IsStoped)
                        {
                            return "最后一个主管不能停用";
                        }
                        if (us.Update(uDTO))
                        {
                            this.accountService.UpdateUserName(uDTO.ID.ToString(), uDTO.Name);
                            err = "success";
                        }
                        else
                        {
                            err = ResourceHelper.GetResourceValue("Privilege", "FailureAndRetry");
                            return err;
                        }
                    }
                    else
                    {
                        if (us.Update(uDTO))
                        {
                            err = "success";
                        }
                    }
                }
                // The group is reassigned only when the posted id differs from the current one.
                // The field's ID is overwritten with it, and a user coming from dlGroupId goes
                // through AssignDLUserToGroup instead of AssignUserToGroup.
                if (group != null && group.ID != null && !group.ID.ToString().Equals(groupId, StringComparison.CurrentCultureIgnoreCase))
                {
                    IList<GroupDTO> groups = new List<GroupDTO>();
                    group.ID = groupId;
                    groups.Add(group);
                    if (_originalGroupId.Equals(dlGroupId, StringComparison.CurrentCultureIgnoreCase))
                    {
                        us.AssignDLUserToGroup(uDTO, groups);
                    }
                    else
                    {
                        us.AssignUserToGroup(uDTO, groups);
                    }
                }

                // Every modify that reaches this point clears the user's function-auth cache and
                // pushes the trimmed name to the account service.
                iholdFunAuth.ClearAuthCache(uDTO.ID.ToString());

                this.accountService.UpdateUserName(uDTO.ID.ToString(), uDTO.Name.Trim());
                oprtLog.AddLog(BringType.Self, "SYS", "SYS05", ResourceHelper.GetResourceValue("Privilege", "UserEdit"), Status.Success, "", "");
            }
        }

        // Runs for every action and result; it throws SessionException when the session has
        // expired.
        Saved(uDTO);

        return err;
    }

    /// <summary>
    /// 判断：用户对应的用户组是否发生变化
    /// </summary>
    /// <param name="userDto"></param>
    /// <returns></returns>
    private bool bUserGroupIsChange(UserDTO userDto)
    {
        // The old group is the first group row's GroupId, or dlGroupId when there is none; it is
        // compared with Idgroup ignoring case. Example: a stored row g1 and a posted G1 give
        // false.
        IUserService _userService = ServiceFactory.getService(typeof(IUserService)) as IUserService;

        string oldUserGroupID = string.Empty;
        DataTable dtOldGroup = _userService.FindUserGroup(userDto.ID.ToString()).DataTable;
        oldUserGroupID = (dtOldGroup != null && dtOldGroup.Rows.Count > 0) ? Convert.ToString(dtOldGroup.Rows[0]["GroupId"]) : dlGroupId;

        if (String.Compare(userDto.Idgroup.ToString(), oldUserGroupID, true) == 0)
        {
            return false;
        }
        return true;
    }

    #endregion

    #region 保存时后面动作
    /// <summary>
    /// 保存时后面动作
    /// </summary>
    /// <param name="dto"></param>
    private void Saved(UserDTO dto)
    {
        // A lost session raises SessionException before any cache is cleared.
        UserInfo userinfo = (Ufida.T.EAP.DataStruct.Context.UserInfo)this.Session["UserInfo"];
        if (userinfo == null)
        {
            throw new SessionException();
        }
        // Clears the edited user's session cache, then the whole privilege cache.
        us.ClearUserSessionCache(dto.ID.ToString());//清空登录信息缓存

        IPrivilegeCacheService ipcService = ServiceFactory.getService(typeof(IPrivilegeCacheService)) as IPrivilegeCacheService;
        ipcService.ClearPrivilegeCache();
        //判断当前用户是否是将自己修改了
        if (dto.ID != null && userinfo.UserID.ToLower() == dto.ID.ToString().ToLower())
        {
            // When users edit themselves, the session's PersonName is refreshed from the DTO.
            userinfo.PersonName = dto.PersonName;
        }
    }

    /// <summary>
    /// 判断Session是否超时
    /// </summary>
    /// <returns></returns>
    [AjaxMethod(HttpSessionStateRequirement.ReadWrite)]
    public string CheckSessionTimeout()
    {
        // The attribute requests read-write session access for this Ajax call; the method reports
        // sessionnull or sessionnotnull.
        UserInfo userinfo = (UserInfo)this.Session["UserInfo"];
        if (userinfo == null)
        {
            return "sessionnull";
        }
        else
        {
            return "sessionnotnull";
        }
    }

    /// <summary>
    /// 判断是否是最后一个账套管理员
    /// </summary>
    /// <param name="lastuid"></param>
    /// <returns></returns>
    private bool IsLastAccountManager(ref string lastuid)
    {
        // Counts members of masterGroupId that exist, are not stopped and do not carry one fixed
        // Code, returning true for a count of 0 or 1. Example: two active members give false; one
        // gives true with lastuid set to that user; none gives true with lastuid empty.
        lastuid = "";
        UFTable manageGroupUsers = gs.FindUser(masterGroupId);
        int i = 0;
        if (manageGroupUsers.DataTable != null)
        {
            foreach (DataRow row in manageGroupUsers.DataTable.Rows)
            {
                if (row["UserID"] != null && row["UserID"] != DBNull.Value)
                {
                    string uid = row["UserID"].ToString();
                    UserDTO user = us.FindById(new Guid(uid));
                    if (user != null && !user.IsStoped && user.Code != "6B7812AA-4BD8-4FEF-BE47-3BBEFB0FC49D")
                    {
                        i++;
                        lastuid = uid;
                    }
                }
            }
        }
        return i <= 1;
    }
    #endregion

    #region 从voucher转化为Dto对象
    /// <summary>
    /// 从voucher转化为Dto对象
    /// </summary>
    /// <param name="dto"></param>
    /// <returns></returns>
    private UserDTO ConvertFromVoucher(DTO dto)
    {
        // An id longer than 10 characters is taken as a stored user's id and loaded, which also
        // sets udto and group; otherwise a new UserDTO with a fresh object id is used.
        UserDTO u = null;
        if (dto.ID.ToString().Length > 10)//表示id
        {
            LoadDTO(dto.ID.ToString());
            u = udto;
            if (u.ID == null)
            {
                u.ID = dto.ID;
            }
        }
        if (u == null)
        {
            u = new UserDTO();
            u.ID = ObjectID.NewObjectID();
        }
        bool b = false;
        IPersonService personService = ServiceFactory.getService(typeof(IPersonService)) as IPersonService;
        // The person link comes from IdCode when present, otherwise from the typed code_name.
        if (dto.GetFieldValue("IdCode") != null)//表示按id建立关系
        {
            string perId = "";
            perId = dto.GetFieldValue("IdCode").ToString();
            Guid gUID;
            // Only a value that parses as a GUID is placed into the filter string.
            if (Guid.TryParse(perId, out gUID))
            {
                IList list = personService.FindList("id='" + perId + "'");
                if (list.Count > 0)
                {
                    PersonDTO person = list[0] as PersonDTO;
                    if (person != null)
                    {
                        //给user赋值人员id
                        u.PersionId = gUID;
                        u.Code = person.Name;
                        u.PersionName = u.Code;
                        u.IdPerson = gUID;
                        b = true;
                    }
                }
            }
        }
        else if (dto.GetDynamicFieldValue("code_name") != null)
        {
            string name = dto.GetDynamicFieldValue("code_name").ToString();
            // Single quotes in the typed name are doubled inside the filter. If no person has that
            // name, the typed name becomes the code and the person id is Guid.Empty.
            IList list = personService.FindList("name='" + name.Replace("'", "''") + "'");
            if (list.Count > 0)
            {
                PersonDTO person = list[0] as PersonDTO;
                if (person != null)
                {
                    //给user赋值人员id
                    u.PersionId = new Guid(person.ID.ToString());
                    u.Code = person.Name;
                    u.PersionName = u.Code;
                    u.IdPerson = new Guid(person.ID.ToString());
                    b = true;
                }
            }
            else
            {
                u.Code = name;
                u.PersionName = u.Code;
                u.PersionId = Guid.Empty;
                b = false;
            }
        }
        // IdPerson is cleared whenever no person was matched.
        if (!b)
        {
            u.IdPerson = null;
        }
        if (dto.GetFieldValue("Name") != null)
        {
            u.Name = dto.GetFieldValue("Name").ToString();
        }
        if (dto.GetFieldValue("EsnAccount") != null)
        {
            u.EsnAccount = dto.GetFieldValue("EsnAccount").ToString();
        }
        // Code is always reset from PersionName: the person's name when matched, the typed text
        // when unmatched, and the stored value when neither field was posted.
        u.Code = u.PersionName;
        if (dto.GetFieldValue("Memo") != null)
        {
            u.Memo = dto.GetFieldValue("Memo").ToString();
        }
        if (dto.GetFieldValue("password") != null)
        {
            string sourcepwd = dto.GetFieldValue("password").ToString();
            // A submitted value equal to the stored password is kept as is; any other value, or
            // any value when the stored one is empty, is passed through EncryptPass first.
            if (u.Password == "" || sourcepwd != u.Password)
            {
                Ufida.T.EAP.Login.UserManager manager = new Ufida.T.EAP.Login.UserManager();
                manager.EncryptPass(ref sourcepwd);
                u.Password = sourcepwd;

            }
        }
        else
        {
            // Without a posted password, a user who has none gets the EncryptPass result of an
            // empty string.
            if (string.IsNullOrEmpty(u.Password))
            {
                string pas = "";
                Ufida.T.EAP.Login.UserManager manager = new Ufida.T.EAP.Login.UserManager();
                manager.EncryptPass(ref pas);

                u.Password = pas;
            }
        }
        if (dto.GetFieldValue("idgroupdtos") != null)
        {
            u.Idgroup = dto.GetFieldValue("idgroupdtos");
        }

        if (dto.GetFieldValue("IsStoped") != null)
        {
            // true in any casing marks the user as stopped; any other value, such as 1, counts as
            // not stopped.
            u.IsStoped = dto.GetFieldValue("IsStoped").ToString().ToLower() == bool.TrueString.ToLower();
        }

        InitEnableMarket();
        u.EnabledMarketingOrganId = isEnabledMarketingOrgan;

        if (dto.GetFieldValue("IdIdMarketingOrgan") != null)
        {
            u.IdMarketingOrgan = dto.GetFieldValue("IdIdMarketingOrgan").ToString();
        }

        // A user without an organ gets the first headquarters organ, which is also kept in
        // marketDto.
        if (u.IdMarketingOrgan == null)
        {
            IList marketList = marketSerivce.FindList("*", "MarketingOrganDTO.IsHeaderQuaters = 1");
            if (marketList.Count > 0)
            {
                marketDto = marketList[0] as MarketingOrganDTO;
                u.IdMarketingOrgan = marketDto.ID;
            }
        }

        return u;
    }
    #endregion

    /// <summary>
    /// Resolved per page instance like the fields above; accountService and oprtLog are used by
    /// SaveCard, and marketSerivce by LoadDto, BindData and ConvertFromVoucher.
    /// </summary>
    IAccountOptionService iaccountoption = (IAccountOptionService)ServiceFactory.getService(typeof(IAccountOptionService));
    private IFunctionEnable ifun = (IFunctionEnable)ServiceFactory.getService(typeof(IFunctionEnable));
    private IUserDefineArticleService userDefine = (IUserDefineArticleService)ServiceFactory.getService(typeof(IUserDefineArticleService));
    private IMarketingOrganService marketSerivce = (IMarketingOrganService)ServiceFactory.getService(typeof(IMarketingOrganService));
    private IAccount accountService = (IAccount)ServiceFactory.getService(typeof(IAccount));
    private IOperationLogService oprtLog = (IOperationLogService)ServiceFactory.getService(typeof(IOperationLogService));
    private IHoldFunctionAuthService iholdFunAuth = (IHoldFunctionAuthService)ServiceFactory.getService(typeof(IHoldFunctionAuthService));

}
