/*
 * Runs the edit card for store records. It loads the card's scripts, narrows reference lookups,
 * wires client-side event handlers by name, sorts the list query and sets which fields are visible
 * or enabled for the current record. When a new record is saved, the controller writes the DTO
 * itself, picks the record to show next from the request's PostSaveAction and returns the card to
 * browse mode; every other request goes to the base controller. During Init an account option
 * decides whether a system field on the Store template is shown or hidden for the current user's
 * marketing organization. The AJAX methods serve the client script with settle styles, warehouses,
 * bank accounts, currencies, partners and round-store rows, mostly through the bank account and
 * currency services held in fields.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Ufida.T.BAP.Web.Base.Attribute;
using Ufida.T.AA.DR.DTO;
using Ufida.T.BAP.Web.BaseInfo.Card;
using Ufida.T.EAP.ComponentModel;
using Ufida.T.AA.DR.Interface;
using Ufida.T.AA.LANVAVIA.Common;
using Ufida.T.BAP.Interface.CardStyle;
using Ufida.T.SM.LANVAVIA.WebComponent;
using Ufida.T.EAP.LANVAVIA.Util;
using Ufida.T.AA.Interface;
using Ufida.T.AA.DTO;
using Ufida.T.AA.LANVAVIA.Util;
using Ufida.T.LANVAVIA.Util;
using Ufida.T.AA.LANVAVIA;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.SM.AccountOption.Interface;

namespace Ufida.T.AA.DR.LANVAVIA
{
    /// <summary>
    /// 门店档案-编辑卡片控制器
    /// </summary>
    [ClientObject("Ufida.T.AA.DR.Client.StoreEdit")]
    public class StoreEdit : BaseInfoCardController<IStore, StoreDTO>
    {
        #region 基本设置
        /// <summary>
        /// Adds the resource script and then the store card script after whatever scripts the base
        /// controller registers.
        /// </summary>
        protected override void ImportJsFile()
        {
            base.ImportJsFile();
            AddJsFile("BaseInfo/DR/Js/AADR-resx.js");
            AddJsFile("BaseInfo/DR/Store/Js/StoreCard.js");
        }

        /// <summary>
        /// Handles only a Save whose DTO has status New; a Save of an existing record and every
        /// other action fall through to the base implementation at the end.
        /// </summary>
        protected override void ExecuteAjaxAction(Ufida.T.BAP.Web.Base.AjaxAction.AjaxActionContext ctx)
        {
            if (this.Action == "Save")
            {
                StoreDTO dto = ctx.RequestData["dto"] as StoreDTO;
                if (dto.Status == Ufida.T.EAP.Domains.DTOStatus.New)
                {
                    // The finish tip comes from the AADR resource set and is assigned before the
                    // record is written.
                    string Result = GetGlobalResourceObject("AADR", "AADR_Store_00001").ToString();
                    this.ActionFinishTip = Result;

                    Update(dto);

                    // PostSaveAction picks the record loaded after saving: PrevPage, NextPage,
                    // FirstPage and LastPage navigate from the saved DTO, and any other value, or
                    // none, reloads the saved record by its ID. For example, NextPage makes the
                    // card show the record after the one just saved.
                    string postSaveAction = ctx.RequestData["PostSaveAction"] as string;
                    if (!String.IsNullOrEmpty(postSaveAction))
                    {
                        if (postSaveAction == "PrevPage")
                        {
                            dto = this.FindPrev(dto);
                        }
                        else if (postSaveAction == "NextPage")
                        {
                            dto = this.FindNext(dto);
                        }
                        else if (postSaveAction == "FirstPage")
                        {
                            dto = this.FindFirst(dto);
                        }
                        else if (postSaveAction == "LastPage")
                        {
                            dto = this.FindLast(dto);
                        }
                        else
                        {
                            dto = this.FindById(dto.ID);
                        }
                    }
                    else
                    {
                        dto = this.FindById(dto.ID);
                    }
                    // The chosen record replaces the card's DTO and the card switches to browse
                    // state; the return keeps the base handler from running for this request.
                    this.SetDTO(dto);
                    this.State = Ufida.T.BAP.Web.Base.CommonVoucherState.Browse;
                    return;
                }
            }
            base.ExecuteAjaxAction(ctx);
        }
        #endregion

        #region 设置参照过滤条件

        protected override void LoadRef()
        {
            base.LoadRef();
            // Customer and settlement customer lookups are limited to partners whose type is
            // customer or supplier-and-customer; the clause begins with "and" because it is
            // appended to each control's existing where text.
            string wherePartner = " and (PartnerDTO.PartnerType = '" + PartnerTypeEnum.Customer + "' or PartnerDTO.PartnerType = '" + PartnerTypeEnum.SupplierAndCustomer + "' )";
            VoucherInfo.FindLabelControl("Customer").DropDownWhere += wherePartner;
            VoucherInfo.FindLabelControl("Customer").RefWhere += wherePartner;

            VoucherInfo.FindLabelControl("SettlementCustomer").DropDownWhere += wherePartner;
            VoucherInfo.FindLabelControl("SettlementCustomer").RefWhere += wherePartner;

            VoucherInfo.FindLabelControl("Warehouse").DropDownWhere += " and hasPosition = 0 ";  //虚拟财务仓
            VoucherInfo.FindLabelControl("Warehouse").RefWhere += " and hasPosition = 0 ";   //虚拟财务仓

            // Only the drop-down of the store type is narrowed to codes 01 and 02; its RefWhere is
            // left as the base set it.
            VoucherInfo.FindLabelControl("StoreType").DropDownWhere += " and Code in ('01','02') ";
            
        }


        #endregion

        #region  设置模板客户端事件
        /// <summary>
        /// Head and body events are bound to client functions given as strings, so each name has to
        /// match a function defined in the client script.
        /// </summary>
        protected override void RegisterClientEvent()
        {
            base.RegisterClientEvent();
            VoucherInfo.OnRefChanged = "OnRefChangedHandler";
            VoucherInfo.OnRefClick = "OnRefClickHandler";
            VoucherInfo.OnValueChange = "OnValueChangeHandler";
            VoucherInfo.SetFieldValue("OnBodyRefChanged", "OnBodyRefChangedHandler");
            VoucherInfo.SetFieldValue("OnBodyValueChange", "OnBodyValueChangeHandler");
            VoucherInfo.SetFieldValue("OnBodyRefClick", "OnBodyRefClickHandler");
            VoucherInfo.SetFieldValue("OnBodyRefCboClick", "OnBodyRefCboClickHandler");
            VoucherInfo.SetFieldValue("OnBodyEnterRow", "OnBodyEnterRowHandler");
            VoucherInfo.SetFieldValue("OnBodyRowDeleted", "OnBodyRowDeletedHandler");
            VoucherInfo.SetFieldValue("OnBodyRowDeleting", "OnBodyRowDeletingHandler");

            // Tables[4] is addressed by position, so the round-store code and name columns get the
            // clicked handler only while that table stays fifth in the template.
            VoucherInfo.Tables[4].FindColumn("RoundStore_Code").SetFieldValue("OnRefClicked", "OnBodyRefClickedHandler");
            VoucherInfo.Tables[4].FindColumn("RoundStore").SetFieldValue("OnRefClicked", "OnBodyRefClickedHandler");
        }
        #endregion

        #region  新增参数时设置总部情况
        /// <summary>
        /// Sets InitArgument before handing over to the base: a NodeValue entry takes precedence
        /// over CurrentTreeSelectNodeValue, and the service resolves either one to an end node.
        /// </summary>
        protected override void InitAjaxProcess(Dictionary<string, object> data)
        {
            //插入对应数据值字段(设置为总部)

            if (data.ContainsKey("NodeValue"))
            {
                InitArgument = CurrentService.GetEndNode(data["NodeValue"].ToString());
            }
            else if (data.ContainsKey("CurrentTreeSelectNodeValue"))
            {
                InitArgument = CurrentService.GetEndNode(data["CurrentTreeSelectNodeValue"].ToString());
            }

            // An Action=RefAdd parameter in the raw URL overrides any node argument. For example,
            // with "?Action=RefAdd&x=1" GetRefAddString returns RefAdd, and InitArgument becomes
            // refAdd.
            string RefAdd = GetRefAddString(RawUrl);

            if (!string.IsNullOrEmpty(RefAdd) && RefAdd == "RefAdd")
            {
                InitArgument = "refAdd";
            }
            base.InitAjaxProcess(data);
        }
        #endregion

        #region  获取模板时禁用复制新增行
        /// <summary>
        /// Applied after the base template is initialized: the assist bar is hidden and copy-new is
        /// turned off on each of the five detail tables, which are found by name.
        /// </summary>
        protected override void InitStaticVoucherTemplate()
        {
            base.InitStaticVoucherTemplate();
            VoucherInfo.FindTable("SettleStyleDetails").SetFieldValue("ShowAssistBar", false);
            VoucherInfo.FindTable("POSDetails").SetFieldValue("ShowAssistBar", false);
            VoucherInfo.FindTable("CashShieldDetails").SetFieldValue("ShowAssistBar", false);
            VoucherInfo.FindTable("ShiftDetails").SetFieldValue("ShowAssistBar", false);
            VoucherInfo.FindTable("RoundStoreDetails").SetFieldValue("ShowAssistBar", false);

            VoucherInfo.FindTable("SettleStyleDetails").AllowCopyNew = false;
            VoucherInfo.FindTable("POSDetails").AllowCopyNew = false;
            VoucherInfo.FindTable("CashShieldDetails").AllowCopyNew = false;
            VoucherInfo.FindTable("ShiftDetails").AllowCopyNew = false;
            VoucherInfo.FindTable("RoundStoreDetails").AllowCopyNew = false;
        }
        #endregion

        #region 控制工具栏显隐
        /// <summary>
        /// Left empty, so the base toolbar state logic does not run for this card.
        /// </summary>
        protected override void SetToolbarState()
        {
        }
        #endregion

        protected override void Init(Ufida.T.BAP.Web.Base.ControllerContext context)
        {
            base.Init(context);

            //【产品功能增强】门店分销路径 开关参数控制
            IAccountOptionService service = ServiceFactory.getService(typeof(IAccountOptionService)) as IAccountOptionService;
            // Only the value "1" for the App_lanmeria_SmartReplenish option turns on the check
            // below; any other value leaves the Store template untouched.
            Ufida.T.SM.AccountInfo.DTO.AccInformationDTO aIDto = service.GetAccountInfo("APP", "App_lanmeria_SmartReplenish");
            bool IsMultiCurrencyFlag = false;
            if (aIDto.Value == "1")
            {
                IsMultiCurrencyFlag = true;
            }
            if (IsMultiCurrencyFlag)
            {
                IUserService iUserService = (IUserService)Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IUserService));
                ServiceFactory.getService();

                Ufida.T.EAP.Privilege.DTO.UserDTO userDto = iUserService.GetCurrentUser();

                // BranchDistributionWay on the Store template is shown when the current user's
                // marketing organization equals one fixed identifier, compared ignoring case, and
                // hidden otherwise; each branch calls ResetVoucher for Store right after the
                // change.
                IVoucherService voucherService = ServiceFactory.getService(typeof(IVoucherService)) as IVoucherService;
                //【门店分销路径】
                if (userDto.IdMarketingOrgan.ToString().Equals("4AD74463-E871-4DC1-BEB0-6E6EAA0A6386", StringComparison.InvariantCultureIgnoreCase))
                {
                    bool boo = true;
                    voucherService.SetShowSysField("Store", "BranchDistributionWay", boo);
                    Ufida.T.EAP.WebController.VoucherHelper.ResetVoucher("Store");
                }
                else
                {
                    bool boo = false;
                    voucherService.SetShowSysField("Store", "BranchDistributionWay", boo);
                    Ufida.T.EAP.WebController.VoucherHelper.ResetVoucher("Store");
                }
            }
        }


        #region 排序

        /// <summary>
        /// Appends an ascending code sort only when the query has no "order by", checked on the
        /// lowered text so any casing counts. For example, a query ending in "ORDER BY Name" keeps
        /// its own sort.
        /// </summary>
        protected override void InitTemplateInfo()
        {
            if (!SearchSql.ToLower().Contains("order by"))
            {
                SearchSql += " order by StoreDTO.Code asc";
            }
            base.InitTemplateInfo();

        }
        #endregion

        #region 设置控件状态

        protected override void SetVoucherControlState()
        {
            // A missing store type or type code 01 hides IsDeductionForePost, and a customer
            // marked as a sell customer also disables SettlementCustomer; any other store type
            // shows the field.
            StoreDTO dto = this.CurrentDTO;

            if (dto.StoreType == null || dto.StoreType.Code == "01")
            {
                VoucherInfo.FindLabelControl("IsDeductionForePost").Visible = false;
                if (dto.Customer != null && dto.Customer.SellCustomer)
                {
                    this.SetControlState("SettlementCustomer", Ufida.T.BAP.Web.Base.ControlState.Disable);
                }
            }
            else
            {
                VoucherInfo.FindLabelControl("IsDeductionForePost").Visible = true;
            }

            IUserService iUserService = (IUserService)Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IUserService));
            ServiceFactory.getService();

            Ufida.T.EAP.Privilege.DTO.UserDTO userDto = iUserService.GetCurrentUser();
        }

        #endregion

        /// <summary>
        /// Scans the URL for Action= at the start, after "?" or after "&amp;", and returns the
        /// value of the last match, or an empty string when nothing matches. The value stops at the
        /// next "&amp;" or at the end of the text. For example, "a=1&amp;Action=Edit" gives Edit.
        /// </summary>
        protected string GetRefAddString(string url)
        {
            string RefAdd = string.Empty;
            var matchCollection = System.Text.RegularExpressions.Regex.Matches(url, @"(?:^|\?|&)Action=(?<RefAdd>\w*[-|\w]*)(?:&|$)");
            if (matchCollection != null)
                foreach (System.Text.RegularExpressions.Match m in matchCollection)
                    if (m != null)
                        RefAdd = m.Groups["RefAdd"].Value; return RefAdd;
        }

        /// <summary>
        /// Left empty, so the base voucher state logic does not run for this card.
        /// </summary>
        protected override void SetVoucherState()
        {

        }

        /// <summary>
        /// Passes the id straight through to GetAAData for the client script; the same holds for
        /// the warehouse and bank account lookups below.
        /// </summary>
        [AjaxPro.AjaxMethod]
        public SettleStyleDTO GetSettleStyleDTO(object id)
        {
            return GetAAData.GetSettleStyleDTO(id);
        }

        [AjaxPro.AjaxMethod]
        public WarehouseDTO GetWarehouseDTO(object id)
        {
            return GetAAData.GetWarehouseDTO(id);
        }

        /// <summary>
        /// Takes the id as a string, unlike the two lookups above, which take an object.
        /// </summary>
        [AjaxPro.AjaxMethod]
        public BankAccountDTO GetBankAccountDTO(string id)
        {
            return GetAAData.GetBankAccountDTO(id);
        }

        /// <summary>
        /// 产品增强保证金支付开票自动生成一个虚拟银行账户-REQ156128
        /// 查询虚拟支付银行账户
        /// </summary>
        /// <returns></returns>
        [AjaxPro.AjaxMethod]
        public BankAccountDTO GetVirtualPayBankAccountDTO()
        {
            // Filters for enabled accounts with VirtualPay set in the current user's marketing
            // organization, returns the first one the service lists and returns null when there
            // are none.
            IUserService iUserService = (IUserService)Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(IUserService));
            Ufida.T.EAP.Privilege.DTO.UserDTO userDto = iUserService.GetCurrentUser();

            IList bankAccounts = iBankAccountService.FindList("idMarketingOrgan='" + userDto.IdMarketingOrgan + "' and disabled=0 and VirtualPay=1");
            if (bankAccounts != null && bankAccounts.Count > 0)
            {
                return (BankAccountDTO)bankAccounts[0];
            }
            return null;
        }

        /// <summary>
        /// 根据银行帐户ID获取本币汇率
        /// </summary>
        /// <param name="idBankAccount">银行帐户ID</param>
        /// <returns></returns>
        [AjaxPro.AjaxMethod]
        public CurrencyDTO GetCurrencyDTO(string idBankAccount)
        {
            // Starts from an empty CurrencyDTO, so an ID with no matching bank account returns
            // that empty object rather than null.
            CurrencyDTO dtoCurrency = new CurrencyDTO();
            BankAccountDTO bankAccount = iBankAccountService.FindById(idBankAccount);
            if (bankAccount != null)
            {
                dtoCurrency = iCurrencyService.FindById(bankAccount.Idcurrency);
            }
            return dtoCurrency;
        }


        [AjaxPro.AjaxMethod]
        public Dictionary<object, CurrencyDTO> GetCurrencyList(List<string> IdBankAccounts)
        {
            // A null or empty list skips the query and returns an empty dictionary.
            Dictionary<object, CurrencyDTO> _result = new Dictionary<object, CurrencyDTO>();
            if (IdBankAccounts?.Count > 0)
            {
                StringBuilder sb = new StringBuilder();
                foreach (var str in IdBankAccounts)
                {
                    // Each ID is quoted with its single quotes doubled, and a null entry becomes
                    // an empty string. For example, a and b'c become 'a','b''c', after the
                    // trailing comma is dropped.
                    sb.AppendFormat("'{0}',", (str ?? string.Empty).Replace("'", "''"));
                }
                // Drops the trailing comma left by the loop; the list is known to be non-empty at
                // this point.
                sb.Remove(sb.Length - 1, 1);
                // Fetches all requested accounts in one query with only the ID, code, name and
                // currency fields the map needs.
                IList bankRefCodes = iBankAccountService.FindList("id,code,name,Currency.ID,Currency.Name,Currency.ExchangeRate", "id in (" + sb.ToString() + ")");
                foreach (BankAccountDTO bankAccount in bankRefCodes)
                {
                    // Maps each account ID to its currency; Dictionary.Add throws if the same ID
                    // comes back twice.
                    _result.Add(bankAccount.ID, bankAccount.Currency);
                }
            }
            return _result;
        }

        /// <summary>
        /// 根据市场组织ID获取往来单位
        /// </summary>
        [AjaxPro.AjaxMethod]
        public Ufida.T.AA.DTO.PartnerDTO GetPartnerDTO(object IdMarketingOrgan)
        {
            // Passes the marketing organization ID straight through to the store service.
            return CurrentService.GetPartnerDTO(IdMarketingOrgan);
        }

        /// <summary>
        /// 是否插入收银员核对账户
        /// </summary>
        [AjaxPro.AjaxMethod]
        public bool CashierCheckAccountWay()
        {
            IAccountOptionService service = ServiceFactory.getService(typeof(IAccountOptionService)) as IAccountOptionService;
            Ufida.T.SM.AccountInfo.DTO.AccInformationDTO info = service.GetAccountInfo("RE", "CashierCheckAccount");
            // Returns true unless the RE option CashierCheckAccount equals one fixed identifier,
            // compared ignoring case.
            if (string.Compare(info.Value, "940C7764-5762-45D1-9751-54F08EC463DB", true) != 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Fills the reference properties of the posted round-store rows, then flattens each row
        /// into a dictionary for the client.
        /// </summary>
        [AjaxPro.AjaxMethod]
        public IList<Dictionary<string, object>> RoundStoreChangedExt(List<RoundStoreDTO> sendDTOS)
        {
            IList<Dictionary<string, object>> returnDTOS = new List<Dictionary<string, object>>();

            IList<RoundStoreDTO> list = new List<RoundStoreDTO>();
            list = GetVoucherDetailInfo(sendDTOS);

            ResetDictionary(returnDTOS, list);

            return returnDTOS;
        }

        /// <summary>
        /// Every row that is not New is marked Modified before SyncReferenceProperty runs over the
        /// same row objects; New rows keep their status. The method returns the incoming list
        /// itself, not a new one.
        /// </summary>
        private IList<RoundStoreDTO> GetVoucherDetailInfo(List<RoundStoreDTO> sendDTOS)
        {

            ICommon iCommon = Ufida.T.EAP.Aop.ServiceFactory.getService(typeof(ICommon)) as ICommon;
            IList<Ufida.T.EAP.Domains.DTO> tempList = new List<Ufida.T.EAP.Domains.DTO>();

            foreach (var item in sendDTOS)
            {
                if (item.Status != Ufida.T.EAP.Domains.DTOStatus.New)
                {
                    item.Status = Ufida.T.EAP.Domains.DTOStatus.Modified;
                }
                tempList.Add(item);
            }

            iCommon.SyncReferenceProperty(tempList);

            return sendDTOS;
        }

        /// <summary>
        /// Code and Status are always added, while ID and RoundStore are added only when non-null,
        /// so a row can reach the client without those keys.
        /// </summary>
        protected virtual void ResetDictionary(IList<Dictionary<string, object>> returnDetails, IList<RoundStoreDTO> tempDetailList)
        {
            foreach (var item in tempDetailList)
            {
                Dictionary<string, object> dicTemp = new Dictionary<string, object>();
                if (item.ID != null)
                {
                    dicTemp.Add("ID", item.ID);
                }
                dicTemp.Add("Code", item.Code);
                dicTemp.Add("Status", item.Status);

                if (item.GetFieldValue("RoundStore") != null)
                {
                    dicTemp.Add("RoundStore", item.GetFieldValue("RoundStore"));
                }

                returnDetails.Add(dicTemp);
            }
        }

        private static bool GetIsMultiCurrencyVisibility()
        {
            Ufida.T.SM.AccountInfo.DTO.AccInformationDTO info = GetProperty("UA", "IsMultiCurrency");
            if (info.Value == "1")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Reads one account option by system ID and property name through the account option
        /// service.
        /// </summary>
        private static Ufida.T.SM.AccountInfo.DTO.AccInformationDTO GetProperty(string sysId, string property)
        {
            IAccountOptionService service = ServiceFactory.getService(typeof(IAccountOptionService)) as IAccountOptionService;
            Ufida.T.SM.AccountInfo.DTO.AccInformationDTO result = null;
            result = service.GetAccountInfo(sysId, property);
            return result;
        }

        /// <summary>
        /// Resolved once per controller instance in field initializers and shared by the bank
        /// account and currency lookups above.
        /// </summary>
        private IBankAccountService iBankAccountService = ServiceFactory.getService(typeof(IBankAccountService)) as IBankAccountService;
        private ICurrencyService iCurrencyService = ServiceFactory.getService(typeof(ICurrencyService)) as ICurrencyService;
    }
}
