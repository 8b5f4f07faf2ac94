/*
 * Drives the member card page on the server. It extends the generic base-info card controller over
 * the member service and MemberDTO, orders the list query, loads the page scripts, and handles
 * member-specific Ajax actions: enable, record loss, undo loss, logout and logout balance storage.
 * Each of these calls the member service and then reloads the record. Once a record is current,
 * SetToolbarState and SetVoucherControlState read its status, member state id, member type flags
 * and the user's authorisations to show, hide, disable or make read-only buttons and fields.
 * Member codes come from the service through GetMemberCode, both for a new instance and on Load
 * when auto-encoding is on.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Text.RegularExpressions;
using System.Linq;

using AjaxPro;

using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.SM.VoucherSetting.Interface;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.EAP.Privilege.DTO;
using Ufida.T.SM.AccountInfo.DTO;

using Ufida.T.EAP.Aop;
using Ufida.T.SM.LANVAVIA.Vouchers;
using Ufida.T.BAP.Web.BaseInfo.Archive;
using Ufida.T.AA.Baseinfo.Interface;
using Ufida.T.AA.Baseinfo.DTO;


using Ufida.T.BAP.Web.Base;
using Ufida.T.BAP.Web.Base.Attribute;
using Ufida.T.BAP.Web.BaseInfo.Card.Attribute;
using Ufida.T.BAP.Web.BaseInfo.Card;
using Ufida.T.BAP.Web.Base.AjaxAction;
using Ufida.T.EAP.GlobalResource.Interface;

using Ufida.T.BAP.Base;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.AA.Interface;
using Ufida.T.AA.DR.DTO;

using Ufida.T.EAP.SystemObject.TongGrid;
using Ufida.T.EAP.SystemObject;

using Ufida.T.LANVAVIA.Util;
using Ufida.T.EAP.DataStruct;
using Ufida.T.AA.DR.Interface;


namespace Ufida.T.AA.DR.LANVAVIA
{
    /// <summary>
    /// Members used here but not declared here, such as CurrentService, CurrentDTO, Action, State
    /// and SetFunctionState, are reached through the base card controller. Methods marked
    /// AjaxMethod can be called straight from the client script.
    /// </summary>
    [ClientObject("Ufida.T.AA.DR.Client.MemberEdit")]
    public class MemberEditController : BaseInfoCardController<IMember, MemberDTO>
    {
        /// <summary>
        /// Resolved once per controller instance and used only by GetHoldFunctionAuth.
        /// SetToolbarState resolves its own instance for the ME26 and ME28 hold-function checks.
        /// </summary>
        private IHoldFunctionAuthService iHoldFunctionAuthService = ServiceFactory.getService(typeof(IHoldFunctionAuthService)) as IHoldFunctionAuthService;
        protected override void InitControl()
        {
            base.InitControl();

        }
        protected override void InitTemplateInfo()
        {
            // The test lowercases the query first, so an existing "ORDER BY" in any case also
            // counts and no second clause is appended. The amendment runs before the base call, so
            // anything the base does with SearchSql sees the ascending code order.
            if (!SearchSql.ToLower().Contains("order by"))
            {
                SearchSql += " order by MemberDTO.Code asc";
            }
            base.InitTemplateInfo();

        }
        protected override void ImportJsFile()
        {
            base.ImportJsFile();

            // Both scripts are added after the base scripts: the DR resource script first, then
            // this page's controller script.
            AddJsFile("BaseInfo/DR/Js/AADR-resx.js");
            AddJsFile("BaseInfo/DR/Member/Js/MemberEditController.js");
        }
        //用于处理非F8菜单打开的情况
        protected override void InitAjaxProcess(Dictionary<string, object> data)
        {

            // A NodeValue of "root" leaves InitArgument unchanged, while any other node value
            // becomes the init argument before base processing. A key that is present but holds
            // null would throw on ToString.
            if (data.ContainsKey("NodeValue") && data["NodeValue"].ToString() != "root")
            {
                InitArgument = data["NodeValue"];
            }
            base.InitAjaxProcess(data);
        }

        protected override void ExecuteAjaxAction(AjaxActionContext ctx)
        {
            ServiceFactory.getService();
            // On Save of a modified record whose dynamic isEnabled field is true, "isenabled" is
            // added to ChangedProperty before the base save runs. A non-bool dynamic value would
            // throw on the cast.
            if (Action == "Save")
            {
                MemberDTO dto = (ctx.RequestData as Dictionary<string, object>)["dto"] as MemberDTO;
                if (dto.Status == Ufida.T.EAP.Domains.DTOStatus.Modified && dto.GetDynamicFieldValue("isEnabled") != null && (bool)dto.GetDynamicFieldValue("isEnabled"))
                {
                    dto.ChangedProperty.Add("isenabled");
                }
            }
            // The base handles the standard actions first. The member actions below are separate
            // if tests, not an else chain, and each compares Action in turn.
            base.ExecuteAjaxAction(ctx);

            // Every member action below follows one pattern. It re-reads the record with
            // FindByIdNoAuth and returns silently if none is found. It then sets the finish tip
            // from the AADR resources, calls the service operation, reloads with FindById, pushes
            // the result through SetDTO and leaves the card in the Edited state.
            if (Action == "Enabled")
            {
                MemberDTO dto = (ctx.RequestData as Dictionary<string, object>)["dto"] as MemberDTO;
                MemberDTO memberDTO = CurrentService.FindByIdNoAuth(dto.ID);
                if (memberDTO == null)
                {
                    return;
                }
                ActionFinishTip = GetGlobalResourceObject("AADR", "AADR_Member_00001").ToString();
                dto = CurrentService.Enabled(dto);

                // The reload makes the page show what the service stored rather than the dto
                // returned by the operation.
                dto = CurrentService.FindById(dto.ID);
                SetDTO(dto);
                this.State = CommonVoucherState.Edited;

            }
            if (Action == "RecordLoss")
            {
                MemberDTO dto = (ctx.RequestData as Dictionary<string, object>)["dto"] as MemberDTO;
                MemberDTO memberDTO = CurrentService.FindByIdNoAuth(dto.ID);
                if (memberDTO == null)
                {
                    return;
                }
                ActionFinishTip = GetGlobalResourceObject("AADR", "AADR_Member_00002").ToString();
                dto = CurrentService.RecordLoss(dto);

                dto = CurrentService.FindById(dto.ID);
                SetDTO(dto);
                this.State = CommonVoucherState.Edited;

            }
            // This branch alone ends with a return, so the later Action tests are skipped. Since
            // Action can match only one name, the result is the same either way.
            if (Action == "UnRecordLoss")
            {
                MemberDTO dto = (ctx.RequestData as Dictionary<string, object>)["dto"] as MemberDTO;
                MemberDTO memberDTO = CurrentService.FindByIdNoAuth(dto.ID);
                if (memberDTO == null)
                {
                    return;
                }
                ActionFinishTip = GetGlobalResourceObject("AADR", "AADR_Member_00003").ToString();
                dto = CurrentService.UnRecordLoss(dto);

                dto = CurrentService.FindById(dto.ID);
                SetDTO(dto);
                this.State = CommonVoucherState.Edited;

                return;
            }
            if (Action == "Logout")
            {
                MemberDTO dto = (ctx.RequestData as Dictionary<string, object>)["dto"] as MemberDTO;
                MemberDTO memberDTO = CurrentService.FindByIdNoAuth(dto.ID);
                if (memberDTO == null)
                {
                    return;
                }
                ActionFinishTip = GetGlobalResourceObject("AADR", "AADR_Member_00008").ToString();
                dto = CurrentService.Logout(dto);

                dto = CurrentService.FindById(dto.ID);
                SetDTO(dto);
                this.State = CommonVoucherState.Edited;
            }
            // Besides the dto, this action needs an IncomeItem entry in the request data. It is
            // passed to the service as a string.
            if (Action == "LogoutBalanceStorage")
            {
                MemberDTO dto = (ctx.RequestData as Dictionary<string, object>)["dto"] as MemberDTO;
                MemberDTO memberDTO = CurrentService.FindByIdNoAuth(dto.ID);
                if (memberDTO == null)
                {
                    return;
                }
                ActionFinishTip = GetGlobalResourceObject("AADR", "AADR_Member_00011").ToString();
                object id = (ctx.RequestData as Dictionary<string, object>)["IncomeItem"];
                // A null or empty IncomeItem throws BusinessException AADR_Member_Error_00017. The
                // finish tip has already been set at that point, but no service call has been
                // made.
                if (id == null || id.ToString() == "")
                {
                    throw new BusinessException("AADR_Member_Error_00017");

                }
                dto = CurrentService.LogoutBalanceStorage(dto, id.ToString());

                dto = CurrentService.FindById(dto.ID);
                SetDTO(dto);
                this.State = CommonVoucherState.Edited;

            }
            // Codes are regenerated on Load only when AutoEncodingAction is "Add" and AA1060
            // auto-encodes. A request without that key leaves the action empty, so the code is
            // kept.
            if (Action == "Load")
            {
                string action = string.Empty;
                if ((ctx.RequestData as Dictionary<string, object>).ContainsKey("AutoEncodingAction"))
                {
                    action = (ctx.RequestData as Dictionary<string, object>)["AutoEncodingAction"] as string;
                }

                MemberDTO dto = CurrentDTO;
                // Each missing reference becomes "". For example, a null member type, store "S01"
                // and a null district call GetMemberCode("", "S01", ""). CardCode is then set to
                // the same value as Code.
                if (IsAutoEncoding() && action == "Add")
                {
                    //新建或编辑时，自动处理Code
                    dto.Code = GetMemberCode(dto.MemberType == null ? "" : dto.MemberType.Code,
                                            dto.Store == null ? "" : dto.Store.Code,
                                            dto.District == null ? "" : dto.District.Code);
                    dto.CardCode = dto.Code;
                }
            }
        }

        /// <summary>
        /// Builds the blank instance through the base, then fills Code and CardCode from the member
        /// service using the same empty-string fallbacks as Load.
        /// </summary>
        public override MemberDTO GetInstance(object args)
        {
            MemberDTO dto = base.GetInstance(args);

            string memberTypecode = dto.MemberType == null ? "" : dto.MemberType.Code;
            string storeCode = dto.Store == null ? "" : dto.Store.Code;
            string districtCode = dto.District == null ? "" : dto.District.Code;

            try
            {


                dto.Code = GetMemberCode(memberTypecode, storeCode, districtCode);
                dto.CardCode = dto.Code;
            }
            catch (BusinessException ex)
            {
                // When code generation fails with UA_OutOfMaxLength, an alert with the AA
                // AutoCodeIsNull text is queued for the client and the dto is returned with its
                // code untouched. Other BusinessException codes are swallowed without a message,
                // and other exception types propagate.
                if (ex.ErrorCode == "UA_OutOfMaxLength")
                {
                    JsRender.Add("MessageBox.Alert('d','" + GetGlobalResourceObject("AA", "AutoCodeIsNull").ToString() + "');");
                }
            }
            return dto;
        }

        /// <summary>
        /// The rules run in order and a later SetFunctionState call overrides an earlier one for
        /// the same button. For example, WriteCard may be made Available and then disabled again
        /// for a new record. A null MemberState returns early, which skips every later rule,
        /// including the ME26/ME28 checks and the hiding for sourced records.
        /// </summary>
        protected override void SetToolbarState()
        {
            // The MemberAccuracyQuery=query page parameter disables paging through records.
            string MemberAccuracyQuery = GetQueryString("MemberAccuracyQuery");
            if (MemberAccuracyQuery == "query")
            {
                this.SetFunctionState("PrevPage,NextPage", Ufida.T.BAP.Web.Base.FunctionState.DisAvailable);
            }
            // A user who may edit but not add cannot use SaveNew.
            if (GetHoldFunctionAuth("AA1060", "Edit") && !GetHoldFunctionAuth("AA1060", "Add"))
            {
                this.SetFunctionState("SaveNew", Ufida.T.BAP.Web.Base.FunctionState.DisAvailable);
            }
            // WriteCard is available only when the card has not been written yet and the user
            // holds Add on AA1060.
            if (!CurrentDTO.IsWritedCard && GetHoldFunctionAuth("AA1060", "Add"))
            {
                SetFunctionState("WriteCard", Ufida.T.BAP.Web.Base.FunctionState.Available);
            }
            else
            {
                SetFunctionState("WriteCard", Ufida.T.BAP.Web.Base.FunctionState.DisAvailable);
            }
            string extendExpiryDate = GetExtendExpiryDateString(RawUrl);
            // Any non-empty ExtendExpiryDate value in the raw URL also disables paging.
            if (!string.IsNullOrEmpty(extendExpiryDate))
            {
                this.SetFunctionState("PrevPage,NextPage", Ufida.T.BAP.Web.Base.FunctionState.DisAvailable);
            }

            bool isCurrentAccountTransfer = GetSystemOption.IsCurrentAccountTransfer();

            // When IsCurrentAccountTransfer is true, all member operations are disabled up front.
            // The state rules below then leave most of them that way, because the Readonly branch
            // is guarded by the same flag.
            if (isCurrentAccountTransfer)
            {
                SetFunctionState("Enabled,RecordLoss,ChangeCard,ChangePwd,Logout,ExtendExpiryDate,Storage,LogoutBalanceStorage,IntegralForStorage", Ufida.T.BAP.Web.Base.FunctionState.DisAvailable);
            }

            // A record not yet saved cannot be enabled, lost, charged or linked, so those buttons
            // are disabled or hidden.
            if (CurrentDTO.Status == Ufida.T.EAP.Domains.DTOStatus.New)
            {
                SetFunctionState("UnRecordLoss", Ufida.T.BAP.Web.Base.FunctionState.Hide);
                SetFunctionState("LogoutBalanceStorage", Ufida.T.BAP.Web.Base.FunctionState.Hide);
                SetFunctionState("Enabled,RecordLoss,ChangeCard,ChangePwd,Logout,ExtendExpiryDate,Storage,IntegralForStorage", Ufida.T.BAP.Web.Base.FunctionState.DisAvailable);

                SetFunctionState("AssociateChangeCard,AssociateRetail,AssociateIntegral,AssociateUpgrade,AssociateStorage", Ufida.T.BAP.Web.Base.FunctionState.DisAvailable);
                SetFunctionState("WriteCard,ReWriteCard", Ufida.T.BAP.Web.Base.FunctionState.DisAvailable);
            }

            if (CurrentDTO.MemberState == null)
            {
                return;
            }
            // The member state ids are compared ordinally and without case, so an id stored in
            // lower case still matches.
            if (CurrentDTO.MemberState.Id.Equals("4A9D4144-3986-4F26-A99E-BC30402BB06C", StringComparison.OrdinalIgnoreCase)) //正常，未启用
            {
                SetFunctionState("UnRecordLoss", Ufida.T.BAP.Web.Base.FunctionState.Hide);
                SetFunctionState("LogoutBalanceStorage", Ufida.T.BAP.Web.Base.FunctionState.Hide);
                SetFunctionState("RecordLoss,ChangeCard,ChangePwd,Logout,Storage,IntegralForStorage", Ufida.T.BAP.Web.Base.FunctionState.DisAvailable);
                SetFunctionState("AssociateChangeCard,AssociateRetail,AssociateIntegral,AssociateUpgrade,AssociateStorage", Ufida.T.BAP.Web.Base.FunctionState.DisAvailable);
                SetFunctionState("ExtendExpiryDate", Ufida.T.BAP.Web.Base.FunctionState.Readonly);
            }

            // For this state, the operations become Readonly unless account transfer is active, in
            // which case they keep the DisAvailable set above.
            if (CurrentDTO.MemberState.Id.Equals("C6CBFF38-386C-475C-ACAB-B60764F550DB", StringComparison.OrdinalIgnoreCase)) //正常，已启用
            {
                SetFunctionState("UnRecordLoss", Ufida.T.BAP.Web.Base.FunctionState.Hide);
                SetFunctionState("Enabled", Ufida.T.BAP.Web.Base.FunctionState.DisAvailable);
                if (!isCurrentAccountTransfer)
                {
                    SetFunctionState("ChangeCard,ChangePwd,Logout,ExtendExpiryDate,Storage,IntegralForStorage,LogoutBalanceStorage", Ufida.T.BAP.Web.Base.FunctionState.Readonly);
                    SetFunctionState("AssociateChangeCard,AssociateRetail,AssociateIntegral,AssociateUpgrade,AssociateStorage", Ufida.T.BAP.Web.Base.FunctionState.Readonly);
                }
            }
            // UnRecordLoss vanishes here only outside account transfer.
            if (CurrentDTO.MemberState.Id.Equals("1E9E9EC5-793B-476F-A685-B9BE37B922FD", StringComparison.OrdinalIgnoreCase)) //已注销
            {
                if (!isCurrentAccountTransfer)
                {
                    SetFunctionState("UnRecordLoss", Ufida.T.BAP.Web.Base.FunctionState.Vanish);
                }
                SetFunctionState("RecordLoss", Ufida.T.BAP.Web.Base.FunctionState.Hide);
                SetFunctionState("ChangeCard,ChangePwd,Logout,Enabled,ExtendExpiryDate,Storage,IntegralForStorage,LogoutBalanceStorage", Ufida.T.BAP.Web.Base.FunctionState.DisAvailable);
                SetFunctionState("AssociateChangeCard,AssociateRetail,AssociateIntegral,AssociateUpgrade,AssociateStorage", Ufida.T.BAP.Web.Base.FunctionState.DisAvailable);
            }

            // For this state, Save is disabled as well, so the record cannot be changed from the
            // card.
            if (CurrentDTO.MemberState.Id.Equals("3A0F52C4-CBD1-49BB-9B3E-8D71B0FD374B", StringComparison.OrdinalIgnoreCase)) //已挂失
            {
                SetFunctionState("UnRecordLoss", Ufida.T.BAP.Web.Base.FunctionState.Hide);
                SetFunctionState("LogoutBalanceStorage", Ufida.T.BAP.Web.Base.FunctionState.Hide);
                SetFunctionState("Save,Enabled,RecordLoss,ChangeCard,ChangePwd,Logout,ExtendExpiryDate,Storage,IntegralForStorage", Ufida.T.BAP.Web.Base.FunctionState.DisAvailable);
            }

            // ChangePwd is disabled only when a member type is set and needs no password. A null
            // member type leaves it alone.
            if (CurrentDTO.MemberType != null && CurrentDTO.MemberType.IsNeedPwd == false)
            {
                SetFunctionState("ChangePwd", Ufida.T.BAP.Web.Base.FunctionState.DisAvailable);
            }

            if (CurrentDTO.MemberState.Id.Equals("3A0F52C4-CBD1-49BB-9B3E-8D71B0FD374B", StringComparison.CurrentCultureIgnoreCase)
                || CurrentDTO.MemberState.Id.Equals("3A0F52C4-CBD1-49BB-9B3E-8D71B0FD374B", StringComparison.CurrentCultureIgnoreCase)
                || isCurrentAccountTransfer)        //含挂失
            {
                // Attachment is disabled for the state id tested here or whenever account transfer
                // is active.
                SetFunctionState("Attachment", Ufida.T.BAP.Web.Base.FunctionState.DisAvailable);
            }

            //充值判断 
            if ((CurrentDTO.MemberType != null && !CurrentDTO.MemberType.IsStorage) || CurrentDTO.ExpirationDate < BusinessContext.Current.UserInfo.LoginDate && CurrentDTO.ExpirationDate != DateTime.MinValue || CurrentDTO.EffectiveDate > BusinessContext.Current.UserInfo.LoginDate)
            {
                SetFunctionState("Storage", Ufida.T.BAP.Web.Base.FunctionState.Hide);
                SetFunctionState("LogoutBalanceStorage", Ufida.T.BAP.Web.Base.FunctionState.Hide);
            }

            //积分转储值判断
            if (CurrentDTO.MemberType != null && !CurrentDTO.MemberType.IsStorage || CurrentDTO.MemberType != null && !CurrentDTO.MemberType.IsIntegral || CurrentDTO.ExpirationDate < BusinessContext.Current.UserInfo.LoginDate && CurrentDTO.ExpirationDate != DateTime.MinValue || CurrentDTO.EffectiveDate > BusinessContext.Current.UserInfo.LoginDate)
            {
                SetFunctionState("IntegralForStorage", Ufida.T.BAP.Web.Base.FunctionState.Hide);
            }
            string user = this.UserInfo.UserID;
            IHoldFunctionAuthService functionAuthService = ServiceFactory.getService(typeof(IHoldFunctionAuthService)) as IHoldFunctionAuthService;
            // These two checks use IsHasHoldFunctionAuth on ME26 and ME28, not the IsHasAuth call
            // behind GetHoldFunctionAuth.
            bool flag = functionAuthService.IsHasHoldFunctionAuth(user, "ME26", "Add");

            if (!flag)
            {
                SetFunctionState("Storage", Ufida.T.BAP.Web.Base.FunctionState.Hide);
            }
            flag = functionAuthService.IsHasHoldFunctionAuth(user, "ME28", "Add");
            if (!flag)
            {
                SetFunctionState("IntegralForStorage", Ufida.T.BAP.Web.Base.FunctionState.Hide);
            }
            if (CurrentDTO.SourceVoucherType != null)
            {
                // A record that has a SourceVoucherType hides almost every toolbar function.
                // Running last, this overrides all earlier rules. SetVoucherState also puts such
                // records into Browsed.
                SetFunctionState("Copy,Save,SaveNew,Enabled,RecordLoss,UnRecordLoss,ChangeCard,ChangePwd,Logout,Attachment,CardManage,ExtendExpiryDate,Storage,IntegralForStorage,LogoutBalanceStorage,AssociateInfo,AssociateChangeCard,AssociateRetail,AssociateIntegral,AssociateUpgrade,AssociateStorage", Ufida.T.BAP.Web.Base.FunctionState.Hide);
            }
        }
        protected override void SetVoucherControlState()
        {
            // The Code field is hidden when the AA1060 voucher type does not allow editing its
            // code.
            if (!CodeCanBeChanged())
            {
                SetControlState("Code", ControlState.Hide);
            }
            string[] condName;
            if (CurrentDTO.Status == Ufida.T.EAP.Domains.DTOStatus.New)
            {
                //消费信息
                condName = new string[] { "ExpirationDate", "OpenIntegral", "OpenAmount", "OpenConsumTimes", "OpenStorage" };
                // For a new record, SetConState with false makes these fields Visible. Password
                // and the opening storage and integral fields then follow the member type.
                SetConState(condName, false);
                SetPasswordState();
                SetOpenStorageState();
                SetOpenIntegralState();
                //自动会员联动伙伴档案
                SetControlState("IsAutoPartner", ControlState.Enabled);
                // The partner-link checkbox is usable only on new records, and PartnerClass only
                // when that checkbox is ticked. Saved records lock both.
                if (CurrentDTO.IsAutoPartner)
                {
                    SetControlState("PartnerClass", ControlState.Enabled);
                }
                else
                {
                    SetControlState("PartnerClass", ControlState.Disabled);
                }
            }
            else
            {
                //自动会员联动伙伴档案
                SetControlState("PartnerClass", ControlState.Disabled);
                SetControlState("IsAutoPartner", ControlState.Disabled);

            }
            string[] condNameTempOne;
            if (CurrentDTO.MemberState != null && CurrentDTO.MemberState.Id.Equals("4A9D4144-3986-4F26-A99E-BC30402BB06C", StringComparison.OrdinalIgnoreCase)) //正常，未启用
            {
                condNameTempOne = new string[] { "CardPrintDate", "EffectiveDate", "TotalIntegral", "BalanceIntegral", "TotalAmount", "TotalConsumTimes", "LastConsumDate", "memberState" };

                // For this state id, these fields are hidden, because SetConState with true hides,
                // and then the type-dependent fields are set again.
                SetConState(condNameTempOne, true);

                SetPasswordState();
                SetOpenStorageState();
                SetOpenIntegralState();
            }

            string[] condNameTempTwo;
            if (CurrentDTO.MemberState != null && CurrentDTO.MemberState.Id.Equals("C6CBFF38-386C-475C-ACAB-B60764F550DB", StringComparison.OrdinalIgnoreCase)) //正常，已启用
            {
                condNameTempTwo = new string[] { "Code", "CardCode", "MemberType", "Password", "TotalIntegral", "BalanceIntegral", "TotalAmount", "TotalConsumTimes", "LastConsumDate", "memberState", "CardPrintDate", "EffectiveDate", "OpenIntegral", "OpenAmount", "OpenConsumTimes", "ExpirationDate", "OpenStorage" };

                // For this state id, nearly every card field is hidden through SetConState(true).
                SetConState(condNameTempTwo, true);
            }

            if (CurrentDTO.MemberState != null && CurrentDTO.MemberState.Id.Equals("1E9E9EC5-793B-476F-A685-B9BE37B922FD", StringComparison.OrdinalIgnoreCase)) //已注销
            {
                // For this state id and the one tested next, the card switches to Browsed.
                CardState=CommonVoucherState.Browsed;
            }

            if (CurrentDTO.MemberState != null && CurrentDTO.MemberState.Id.Equals("3A0F52C4-CBD1-49BB-9B3E-8D71B0FD374B", StringComparison.OrdinalIgnoreCase)) //已挂失
            {
                CardState=CommonVoucherState.Browsed;
            }
            IUserService userService = (IUserService)ServiceFactory.getService(typeof(IUserService));
            UserDTO user = userService.GetCurrentUser();
            // When the current user's marketing organ differs from the fixed id, OpenStorage is
            // hidden. This runs last, so it overrides the SetOpenStorageState results above.
            if (!user.IdMarketingOrgan.ToString().Equals("4AD74463-E871-4DC1-BEB0-6E6EAA0A6386", StringComparison.InvariantCultureIgnoreCase))
            {
                //不是总部，不能设置期初余额
                string[] condNameTempThree = new string[] { "OpenStorage" };
                SetConState(condNameTempThree, true);
            }
        }

        /// <summary>
        /// Exposed to the client and also used by GetInstance and the Load action. The code format
        /// is decided entirely by the member service.
        /// </summary>
        [AjaxMethod]
        public string GetMemberCode(string memberTypeCode, string storeCode, string districtCode)
        {
            return CurrentService.GetMemberCode(memberTypeCode, storeCode, districtCode);

        }

        [AjaxMethod]
        public bool GetHoldFunctionAuth(string menucode, string functionName)
        {

            bool result = false;
            string user = this.UserInfo.UserID;

            // A null or empty user id returns false without asking the authorisation service.
            if (!string.IsNullOrEmpty(user))
            {
                result = iHoldFunctionAuthService.IsHasAuth(user, menucode, functionName);
            }
            return result;
        }

        [AjaxMethod]
        public bool IsAutoEncoding()
        {
            // A fresh service is resolved on each call. The result reflects whether voucher type
            // AA1060 auto-encodes.
            Ufida.T.SM.VoucherSetting.Interface.IVoucherTypeService shows = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(Ufida.T.SM.VoucherSetting.Interface.IVoucherTypeService)) as Ufida.T.SM.VoucherSetting.Interface.IVoucherTypeService;
            return shows.IsAutoEncoding("AA1060");
        }

        /// <summary>
        /// 获取会员信息
        /// </summary>
        /// <param name="idMember">会员Id</param>
        /// <returns>存储会员Id,Code,Name,会员状态,储值余额</returns>
        [AjaxMethod]
        public MemberDTO GetMemberInfo(string idMember)
        {
            // Only the listed fields are requested, including the member state's ID, Code and
            // Name, so the client should read nothing else from this dto.
            MemberDTO getmember = CurrentService.FindById("ID,Code,Name,MemberState.{ID,Code,Name},BalanceStorage", idMember);
            return getmember;
        }

        //判断设置门店可用性
        [AjaxMethod]
        public bool IsHeadMarketingOrgan()
        {
            IUserService userService = (IUserService)ServiceFactory.getService(typeof(IUserService));
            UserDTO user = userService.GetCurrentUser();
            // Uses the same fixed organ id and invariant case-insensitive comparison as the
            // OpenStorage rule in SetVoucherControlState.
            if (user.IdMarketingOrgan.ToString().Equals("4AD74463-E871-4DC1-BEB0-6E6EAA0A6386", StringComparison.InvariantCultureIgnoreCase))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        [AjaxMethod]
        public bool ValidateBalanceContainForStorage(string idMember)
        {
            // Only BalanceInteForStorage is requested, and the result is true only when it is
            // greater than zero.
            MemberDTO dto = CurrentService.FindById("BalanceInteForStorage", idMember);
            if (dto.BalanceInteForStorage > 0 && dto.BalanceInteForStorage != null)
            {
                return true;
            }
            return false;
        }

        private bool CodeCanBeChanged()
        {
            bool result = false;
            IVoucherTypeService typeService = ServiceFactory.getService(typeof(IVoucherTypeService)) as IVoucherTypeService;
            // Asks whether AA1060 allows its code to be edited. SetVoucherControlState hides Code
            // when this is false.
            result = typeService.IsEditable("AA1060");

            return result;
        }

        [AjaxMethod]
        public void UpdateIsWritedCard(string code)
        {
            // Passes the code straight to the member service.
            CurrentService.UpdateIsWritedCard(code);
        }

        [AjaxMethod]
        public string GetICAccinformation(string sysID, string name)
        {
            IAccountOptionService option = ServiceFactory.getService(typeof(IAccountOptionService)) as IAccountOptionService;
            // Returns the option value, or an empty string when the account option service finds
            // no entry for the given sysID and name.
            AccInformationDTO dto = option.GetAccountInfo(sysID, name);
            if (dto != null)
            {
                return dto.Value;
            }
            return string.Empty;
        }

        [AjaxMethod]
        public bool CheckMemberCardType(string cardcode)
        {
            // Passes the card code straight to the member service.
            return CurrentService.CheckMemberCardType(cardcode);
        }

        protected string GetExtendExpiryDateString(string url)
        {
            // Matches ExtendExpiryDate at the start of the string or after ? or &, up to & or the
            // end. The value part also allows '-' and a literal '|' after leading word characters.
            // If several matches occur, the last one wins. For example,
            // "a.aspx?x=1&ExtendExpiryDate=abc-1" yields "abc-1", and "ExtendExpiryDate=&y=2"
            // yields "", which SetToolbarState treats as absent.
            MatchCollection matchCollection = Regex.Matches(url, "(?:^|\\?|&)ExtendExpiryDate=(?<ExtendExpiryDate>\\w*[-|\\w]*)(?:&|$)");
            string extendExpiryDate = string.Empty;
            if (matchCollection != null)
            {
                foreach (Match m in matchCollection)
                {
                    if (m != null)
                    {
                        extendExpiryDate = m.Groups["ExtendExpiryDate"].Value;
                    }

                }
            }
            return extendExpiryDate;
        }

        private void SetPasswordState()
        {
            // Password is hidden only when a member type is set and needs no password. A null type
            // keeps it visible.
            if (CurrentDTO.MemberType != null && CurrentDTO.MemberType.IsNeedPwd == false)
            {
                SetControlState("Password", ControlState.Hide);
            }
            else
            {
                SetControlState("Password", ControlState.Visible);
            }
        }
        private void SetOpenStorageState()
        {
            // OpenStorage is hidden only for a set type without storage. A null type shows it.
            if (CurrentDTO.MemberType != null && CurrentDTO.MemberType.IsStorage == false)
            {
                SetControlState("OpenStorage", ControlState.Hide);
            }
            else
            {
                SetControlState("OpenStorage", ControlState.Visible);
            }
        }
        private void SetOpenIntegralState()
        {
            // With a null member type this method hides both fields. Because it is always called
            // after SetOpenStorageState, OpenStorage ends up hidden in that case even though
            // SetOpenStorageState showed it.
            if (CurrentDTO.MemberType != null && CurrentDTO.MemberType.IsIntegral == true)
            {
                SetControlState("OpenIntegral", ControlState.Visible);
            }
            else
            {
                SetControlState("OpenIntegral", ControlState.Hide);
            }
            if (CurrentDTO.MemberType != null && CurrentDTO.MemberType.IsStorage == true)
            {
                SetControlState("OpenStorage", ControlState.Visible);
            }
            else
            {
                SetControlState("OpenStorage", ControlState.Hide);
            }
        }

        /// <summary>
        /// Passing true hides every named control and false makes each one Visible, whatever the
        /// parameter name suggests.
        /// </summary>
        private void SetConState(string[] controlIds, bool addReadOnly)
        {
            foreach (string controlID in controlIds)
            {
                if (addReadOnly == true)
                {
                    SetControlState(controlID, ControlState.Hide);
                }
                else
                {
                    SetControlState(controlID, ControlState.Visible);
                }
            }
        }

        protected override void RegisterClientEvent()
        {
            base.RegisterClientEvent();
            // Names the client functions to call when a reference or a value changes. Body tab
            // selection is routed to OnImgTabSelecting.
            VoucherInfo.OnRefChanged = "OnRefChangedHandler";
            VoucherInfo.OnValueChange = "OnValueChangedHandler";
            VoucherInfo.SetFieldValue("OnBodySelecting", "OnImgTabSelecting");
        }
        protected override void SetVoucherState()
        {
            // Records that have a source voucher type open in Browsed state.
            if (CurrentDTO.SourceVoucherType != null)
            {
                this.State = CommonVoucherState.Browsed;
            }

            string queryinit = GetQueryString("queryinit");
            // Opened with queryinit=init by a user without Add on AA1060, the card is browse-only.
            if (queryinit == "init" && !GetHoldFunctionAuth("AA1060", "Add"))
            {
                this.State = CommonVoucherState.Browsed;
            }
        }
        protected override void InitStaticVoucherTemplate()
        {
            //页面顶部及底部图片隐藏
            VoucherInfo.Tables[0].Visible = false;
            IHoldFieldAuthService fieldAuthService = ServiceFactory.getService(typeof(IHoldFieldAuthService)) as IHoldFieldAuthService;
            int MemberAuthType = fieldAuthService.GetFieldAuthType(this.UserInfo.UserID, "AA1060", "ConsumerFieldInfo");
            // The consumer tab, TabHead2, appears only when the user holds ConsumerInfo and a
            // field auth type of at least 1 on ConsumerFieldInfo.
            if (GetHoldFunctionAuth("AA1060", "ConsumerInfo") && MemberAuthType >= 1)
            {
                VoucherInfo.SetFieldValue("BodyTabOrder", "TabHead0,TabHead2,TabHead3,IntegralDetails");
            }
            else
            {
                VoucherInfo.SetFieldValue("BodyTabOrder", "TabHead0,TabHead3,IntegralDetails");

            }

            LabelControlInfo passwordControl = VoucherInfo.FindLabelControl("Password");
            // The password title is the AADR_Msg_00001 format string filled with the control's
            // MaxLength.
            passwordControl.SetFieldValue("FormatTitle", String.Format(ResourceHelper.GetResourceValue("AADR", "AADR_Msg_00001"), passwordControl.MaxLength));
            LabelControlInfo memTypeControl = VoucherInfo.FindLabelControl("MemberType");
            memTypeControl.SetFieldValue("refAddPageHeight", "518px");
            memTypeControl.SetFieldValue("refAddPageWidth", "930px");
            memTypeControl.SetFieldValue("refPageHeight", "518px");
            memTypeControl.SetFieldValue("refPageWidth", "930px");
            // Set after the base call so it is not reset by the base template setup.
            base.InitStaticVoucherTemplate();
            //不要这两个图片了
            VoucherInfo.SetFieldValue("ShowAssistBar", false);

        }

        protected override void LoadRef()
        {
            base.LoadRef();
            // Each filter starts with " and" and is appended with +=, so it extends whatever
            // filter the base LoadRef left in place. Partner is limited to partner type codes 01
            // or 02 that are not disabled.
            string where = " and (PartnerType.code='01' or PartnerType.code='02') and disabled=0 ";

            LabelControlInfo labelControl = VoucherInfo.FindLabelControl("Partner");
            labelControl.DropDownWhere += where;
            labelControl.RefWhere += where;

            where = " and IsSalesman=1 and disabled=0 ";
            LabelControlInfo labelControlp = VoucherInfo.FindLabelControl("Person");
            labelControlp.DropDownWhere += where;
            labelControlp.RefWhere += where;


            IHoldRowAuthService rowAuthService = ServiceFactory.getService(typeof(IHoldRowAuthService)) as IHoldRowAuthService;
            where = "and " + rowAuthService.GetUserPartnerClassAuth().Replace("PartnerClassDTO.","");
            LabelControlInfo labelControl2 = VoucherInfo.FindLabelControl("PartnerClass");
            labelControl2.DropDownWhere += where;
            labelControl2.RefWhere += where;
        }

        private void SetConsumAuth(bool IsVisible)
        {


            // Toggles the consumption label controls and the two consumption header web controls
            // together, so the fields and their heading show or hide as one.
            List<string> itemList = new List<string>() { "OpenIntegral", "TotalIntegral", "BalanceIntegral", "OpenAmount", "TotalAmount", "OpenConsumTimes", "TotalConsumTimes", "LastConsumDate" };
            foreach (string item in itemList)
            {
                VoucherInfo.FindLabelControl(item).Visible = IsVisible;
            }
            foreach (WebControlInfo info in VoucherInfo.WebControls)
            {
                if (info.Name == "TabHead0_lblConsum" || info.Name == "TabHead0_lineConsum")
                {
                    info.SetFieldValue("Visible", IsVisible);
                }
            }

        }

    }
}
