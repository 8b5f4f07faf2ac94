/*
 * Drives the web edit card for member types, which controls field state, grid columns, tab order
 * and lookup filters, and answers AJAX calls from the card's script. The card lifecycle overrides
 * adjust the voucher template held in VoucherInfo, read flags from the CurrentDTO being edited,
 * and read the "AA"/"IsInventoryClass" account option through getInventoryClassVisibility.
 * SetVoucherControlState and LoadRef both branch on that option, so the default promotion type and
 * the type dropdown filters stay in step. StorageCheck checks a member type's storage and
 * integral-conversion rules for overlapping date ranges. It compares the rows against each other
 * in memory and, through generated SQL, against rows already stored, then returns per-category
 * counts.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Linq;

using AjaxPro;

using Ufida.T.AA.DR.DTO;
using Ufida.T.AA.DR.Interface;
using Ufida.T.AA.DTO;
using Ufida.T.AA.Interface;
using Ufida.T.AA.LANVAVIA.ParamQuery;
using Ufida.T.BAP.Web.BaseInfo;
using Ufida.T.BAP.Web.BaseInfo.Card;
using Ufida.T.BAP.Web.Base;
using Ufida.T.BAP.Web.Base.Attribute;
using Ufida.T.BAP.Web.Base.WebPage;
using Ufida.T.BAP.Web.Base.AjaxAction;
using Ufida.T.BAP.Web.DataLogic.VoucherGeneral;
using Ufida.T.BAP.Web.Msg;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.DataStruct;
using Ufida.T.EAP.DataStruct.Function;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.MetaData.SqlBuilderNS;
using Ufida.T.EAP.QueryObject;
using Ufida.T.EAP.SystemObject;
using Ufida.T.EAP.SystemObject.TongGrid;
using Ufida.T.EAP.Util;
using Ufida.T.EAP.Util.Context;
using Ufida.T.EAP.Util.RTTI;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.SM.AccountOption.Interface;
using Ufida.T.LANVAVIA.Util;

using TableInfo = Ufida.T.EAP.SystemObject.TongGrid.TableInfo;
using TableColumnInfo = Ufida.T.EAP.SystemObject.TongGrid.TableColumnInfo;

namespace Ufida.T.AA.DR.LANVAVIA
{
    /// <summary>
    /// Card controller bound to the client script object named in the attribute; it edits a
    /// MemberTypeDTO through the IMemberType service that the generic base exposes as
    /// CurrentService.
    /// </summary>
    [ClientObject("Ufida.T.AA.DR.Client.MemberTypeEdit")]
    public class MemberTypeEdit : BaseInfoCardController<IMemberType, MemberTypeDTO>
    {
        #region 字段

        /// <summary>
        /// Service lookups run once per controller instance, when its fields are initialized; the
        /// cast through "as" leaves the field null if the factory returns another type.
        /// </summary>
        private IEnumService iEnumService = ServiceFactory.getService(typeof(IEnumService)) as IEnumService;
        /// <summary>
        /// Not used anywhere in this class; the methods that need the member type service go
        /// through CurrentService instead.
        /// </summary>
        private IMemberType iMemberTypeService = ServiceFactory.getService(typeof(IMemberType)) as IMemberType;

        #endregion

        #region 加载显示内容

        /// <summary>
        /// 引用JS文件
        /// </summary>
        protected override void ImportJsFile()
        {
            // The base scripts are registered first, then the shared resource script, then the
            // card script that holds the client handlers wired up in RegisterClientEvent.
            base.ImportJsFile();

            //添加资源体系
            AddJsFile("BaseInfo/DR/Js/AADR-resx.js");
            AddJsFile("BaseInfo/DR/MemberType/Js/MemberTypeCard.js");
        }

        /// <summary>
        /// 设置TOOLBAR按钮的状态
        /// </summary>
        protected override void SetToolbarState()
        {
            // Returns without calling the base, so whatever toolbar state the base class would set
            // is skipped for this card.
            return;
        }

        /// <summary>
        /// 加载模板
        /// </summary>
        protected override void InitTemplateInfo()
        {
            // The match ignores case because SearchSql is lowered first; the clause is appended
            // only when no "order by" is present, so a query that already has one keeps it and
            // never gets a second.
            if (!SearchSql.ToLower().Contains("order by"))
            {
                SearchSql += " order by MemberTypeDTO.Code asc";
            }
            // Runs after SearchSql has been amended, so the base template load receives the
            // ordered query.
            base.InitTemplateInfo();
        }

        /// <summary>
        /// 控制交互项的编辑状态
        /// </summary>
        protected override void SetVoucherControlState()
        {
            // 初始化密码输入框是否只读
            ControlLabelIsEdit(new string[] { "InitPassword" }, !CurrentDTO.IsNeedPwd);
            // 可超额消费金额输入框是否只读
            ControlLabelIsEdit(new string[] { "CanOverAmount" }, CurrentDTO.BottomAmount > 0 && CurrentDTO.BottomAmount != null);
            // 会员底额是否只读
            ControlLabelIsEdit(new string[] { "BottomAmount" }, CurrentDTO.CanOverAmount > 0 && CurrentDTO.CanOverAmount != null);
            // 列显示
            bool isInventoryClass = getInventoryClassVisibility();
            // When the inventory-class option is off, missing discount and integral types default
            // to the inventory-and-brand enum item; when it is on, they default to
            // inventory-and-class. Types the user already chose are left alone.
            if (!isInventoryClass)
            {
                // One EnumItem is fetched per branch, so when both types are empty DiscountType
                // and IntegralType end up referring to the same object.
                EnumItem enumItem = iEnumService.getEnumItem(PromotionMemberType.InventoryAndBrand);
                // A type counts as missing when the reference is null or its Id is null or empty;
                // either case takes the default.
                if (CurrentDTO.DiscountType == null || string.IsNullOrEmpty(CurrentDTO.DiscountType.Id))
                {
                    CurrentDTO.DiscountType = enumItem;
                    // The Id is set explicitly to the enum constant after assignment, so the later
                    // column logic sees exactly that value.
                    CurrentDTO.DiscountType.Id = PromotionMemberType.InventoryAndBrand;
                }
                if (CurrentDTO.IntegralType == null || string.IsNullOrEmpty(CurrentDTO.IntegralType.Id))
                {
                    CurrentDTO.IntegralType = enumItem;
                    CurrentDTO.IntegralType.Id = PromotionMemberType.InventoryAndBrand;
                }
            }
            else
            {
                EnumItem enumItem = iEnumService.getEnumItem(PromotionMemberType.InventoryAndClass);
                if (CurrentDTO.DiscountType == null || string.IsNullOrEmpty(CurrentDTO.DiscountType.Id))
                {
                    CurrentDTO.DiscountType = enumItem;
                    CurrentDTO.DiscountType.Id = PromotionMemberType.InventoryAndClass;
                }
                if (CurrentDTO.IntegralType == null || string.IsNullOrEmpty(CurrentDTO.IntegralType.Id))
                {
                    CurrentDTO.IntegralType = enumItem;
                    CurrentDTO.IntegralType.Id = PromotionMemberType.InventoryAndClass;
                }
            }

            // Both types are non-null at this point because of the defaulting above.
            // ControlTableCol shows the InventoryClass column only for the inventory-and-class id
            // and the Brand column only for the inventory-and-brand id, so an unrelated id hides
            // both.
            ControlTableCol("DiscountDetails", CurrentDTO.DiscountType.Id);
            ControlTableCol("IntegralDetails", CurrentDTO.IntegralType.Id);

            // 积分明细列表和积分透支明细列表不需要滚动
            VoucherInfo.FindTable("IntegralDetails").SetFieldValue("TabelNotScroll", "true");
            // Both integral grids get the same layout: scrolling switched off, a fixed 240 height
            // and one empty row.
            VoucherInfo.FindTable("IntegralDoubleDetails").SetFieldValue("TabelNotScroll", "true");
            VoucherInfo.FindTable("IntegralDetails").SetFieldValue("TableFixedHeight", "240");
            VoucherInfo.FindTable("IntegralDoubleDetails").SetFieldValue("TableFixedHeight", "240");
            VoucherInfo.FindTable("IntegralDetails").SetFieldValue("EmptyRowCount", "1");
            VoucherInfo.FindTable("IntegralDoubleDetails").SetFieldValue("EmptyRowCount", "1");
        }

        /// <summary>
        /// 设置单据状态
        /// </summary>
        protected override void SetVoucherState()
        {
            // Like SetToolbarState, this ends at once without calling the base, so no base voucher
            // state is applied.
            return;
        }

        /// <summary>
        /// 注册客户端事件
        /// </summary>
        protected override void RegisterClientEvent()
        {
            // The base handlers are registered first; the assignments below then name the client
            // functions from the card script for header reference, click and value events.
            base.RegisterClientEvent();
            //参照返回填充后处理事件
            VoucherInfo.OnRefChanged = "OnRefChangedHandler";
            // Each property or field value holds the name of a JavaScript function, which must
            // exist in MemberTypeCard.js for the event to be handled.
            VoucherInfo.OnRefClick = "OnRefClickHandler";
            VoucherInfo.SetFieldValue("OnBodyTabClick", "OnBodyTabClickHandler");

            VoucherInfo.OnValueChange = "OnValueChangeHandler";

            VoucherInfo.OnRefClicked = "OnRefClickedHandler";
            
            //表体列(表头列)
            VoucherInfo.SetFieldValue("OnBodyRefChanged", "OnBodyRefChangedHandler");

            // The body-level events use SetFieldValue with the field name, because they are set
            // through named fields rather than typed properties.
            VoucherInfo.SetFieldValue("OnBodyValueChange", "OnBodyValueChangeHandler");

            VoucherInfo.SetFieldValue("OnBodyRefClick", "OnBodyRefClickHandler");

            VoucherInfo.SetFieldValue("OnBodyRefCboClick", "OnBodyRefCboClickHandler");

            //行进入事件
            (VoucherInfo.Tables[3] as TableInfo).OnEnterRow = "OnStorageRuleDetailRowEnterHandler";

            // The table at index 3 of VoucherInfo.Tables gets a row-enter handler just above;
            // reordering the template's tables would move this handler to another grid.
            LabelControlInfo weekDayDescLabel = VoucherInfo.FindLabelControl("WeekDayDesc");

            // The null check lets the card work with templates that have no WeekDayDesc label;
            // when it exists, its reference allows multiple selection and is limited to one enum
            // by id.
            if (weekDayDescLabel != null)
            {
                weekDayDescLabel.SetFieldValue("refMultiMode", true);
                weekDayDescLabel.RefWhere = " idEnum='4C0CDF2C-7D0B-445C-982D-5350D66FE9C4' ";
            }
        }

        /// <summary>
        /// 加载参照条件
        /// </summary>
        protected override void LoadRef()
        {
            // The base reference conditions are loaded first, and the filters below are appended
            // to them.
            base.LoadRef();

            // The condition starts with " and", so it extends whatever filter the column already
            // has rather than standing alone.
            string condition = " and (InventoryDTO.IsSale=1 or InventoryDTO.IsLaborCost=1) ";//只有销售商品和服务类型 才允许打折和积分

            TableColumnInfo tbcinfo = VoucherInfo.FindTable("DiscountDetails").FindColumn("Inventory");
            // Both DropDownWhere and RefWhere are extended on both the Inventory and
            // Inventory_Code columns of the discount and integral grids. That way every way of
            // picking an item in those grids gets the same sale-or-labor-cost filter.
            tbcinfo.DropDownWhere = tbcinfo.DropDownWhere + condition;

            tbcinfo = VoucherInfo.FindTable("DiscountDetails").FindColumn("Inventory");
            tbcinfo.RefWhere = tbcinfo.RefWhere + condition;

            tbcinfo = VoucherInfo.FindTable("DiscountDetails").FindColumn("Inventory_Code");
            tbcinfo.DropDownWhere = tbcinfo.DropDownWhere + condition;

            tbcinfo = VoucherInfo.FindTable("DiscountDetails").FindColumn("Inventory_Code");
            tbcinfo.RefWhere = tbcinfo.RefWhere + condition;

            tbcinfo = VoucherInfo.FindTable("IntegralDetails").FindColumn("Inventory");
            tbcinfo.DropDownWhere = tbcinfo.DropDownWhere + condition;

            tbcinfo = VoucherInfo.FindTable("IntegralDetails").FindColumn("Inventory");
            tbcinfo.RefWhere = tbcinfo.RefWhere + condition;

            tbcinfo = VoucherInfo.FindTable("IntegralDetails").FindColumn("Inventory_Code");
            tbcinfo.DropDownWhere = tbcinfo.DropDownWhere + condition;

            tbcinfo = VoucherInfo.FindTable("IntegralDetails").FindColumn("Inventory_Code");
            tbcinfo.RefWhere = tbcinfo.RefWhere + condition;

            // The same account option as in SetVoucherControlState decides whether the discount
            // and integral type dropdowns are limited or left open.
            bool isInventoryClass = getInventoryClassVisibility();
            if (!isInventoryClass)
            {
                // With the option off, both type dropdowns are limited to the item matching this
                // Code filter, and the early return skips the clearing below.
                string tempString = " Code = '02'";
                VoucherInfo.FindLabelControl("DiscountType").DropDownWhere = tempString;
                VoucherInfo.FindLabelControl("IntegralType").DropDownWhere = tempString;
                return;
            }
            // With the option on, the filters are set to the empty string, so every type item is
            // offered.
            VoucherInfo.FindLabelControl("DiscountType").DropDownWhere = "";
            VoucherInfo.FindLabelControl("IntegralType").DropDownWhere = "";
        }

        /// <summary>
        /// 注册Ajax事件
        /// </summary>
        protected override void RegisterAjaxMethod()
        {
            // Adds nothing beyond the base registration; the [AjaxMethod] members below are what
            // the client script calls.
            base.RegisterAjaxMethod();
        }

        /// <summary>
        /// 初始化模板静态变量
        /// </summary>
        protected override void InitStaticVoucherTemplate()
        {
            //{0}长度不能超过{1}字符
            LabelControlInfo initPwdLabel = VoucherInfo.FindLabelControl("InitPassword");
            // The tooltip is formatted from the resource text and the label's MaxLength before the
            // base template setup runs.
            initPwdLabel.SetFieldValue("FormatTitle", string.Format(ResourceHelper.GetResourceValue("AADR", "AADR_Msg_00001"), initPwdLabel.MaxLength));

            // The base static setup runs between the password tooltip and the tab order, so the
            // tab order and assist-bar settings below are applied after it.
            base.InitStaticVoucherTemplate();

            // Lists the body tabs in display order; the names are the ones that ControlTabVisible
            // switches on the card's flags.
            VoucherInfo.SetFieldValue("BodyTabOrder", "TabHead2,TabHead0,TabHead3,TabHead4");

            // 控制每个页签列表的滚动列表开关
            if (VoucherInfo.FindTable("IntegralDoubleDetails") != null)
            {
                // Each grid is looked up before setting ShowAssistBar, so a template that lacks
                // one of these tables is skipped instead of failing.
                VoucherInfo.FindTable("IntegralDoubleDetails").SetFieldValue("ShowAssistBar", false);
            }
            if (VoucherInfo.FindTable("DiscountDetails") != null)
            {
                VoucherInfo.FindTable("DiscountDetails").SetFieldValue("ShowAssistBar", false);
            }
            if (VoucherInfo.FindTable("IntegralDetails") != null)
            {
                VoucherInfo.FindTable("IntegralDetails").SetFieldValue("ShowAssistBar", false);
            }
            if (VoucherInfo.FindTable("StorageRuleDetails") != null)
            {
                VoucherInfo.FindTable("StorageRuleDetails").SetFieldValue("ShowAssistBar", false);
            }
            if (VoucherInfo.FindTable("IntegralForStorageRuleDetails") != null)
            {
                VoucherInfo.FindTable("IntegralForStorageRuleDetails").SetFieldValue("ShowAssistBar", false);
            }
        }
        
        #endregion

        #region 脚本处理相关的方法

        /// <summary>
        /// 扩展应答方法
        /// </summary>
        /// <param name="action"></param>
        /// <param name="data"></param>
        /// <returns></returns>
        public override ResponseData ExecuteAjaxActionInternal(string action, Dictionary<string, object> data)
        {
            // Delegates every action to the base; no card-specific actions are handled here.
            return base.ExecuteAjaxActionInternal(action, data);
        }

        /// <summary>
        /// 判断客户端存货分类参数是否显示
        /// </summary>
        /// <returns></returns>
        private static bool getInventoryClassVisibility()
        {
            // The option is read on every call, with no caching.
            AccInformationDTO accInformationDTO = GetProperty("AA", "IsInventoryClass");
            // Only the exact string "1" counts as enabled; any other value, null included, yields
            // false.
            if (accInformationDTO.Value == "1")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 获取属性
        /// </summary>
        /// <param name="sysId"></param>
        /// <param name="property"></param>
        /// <returns></returns>
        private static AccInformationDTO GetProperty(string sysId, string property)
        {
            // A new service lookup is made on each call; the account info for the given system id
            // and property is returned unchanged.
            IAccountOptionService service = ServiceFactory.getService(typeof(IAccountOptionService)) as IAccountOptionService;
            AccInformationDTO info = null;
            info = service.GetAccountInfo(sysId, property);
            return info;
        }

        /// <summary>
        /// 控制交互项是否只读
        /// </summary>
        /// <param name="ids"></param>
        /// <param name="isEdit"></param>
        private void ControlLabelIsEdit(string[] ids, bool isEdit)
        {
            // Each id is looked up as a label and the flag is written straight into ReadOnly, so
            // passing true locks the field even though the parameter is named isEdit.
            foreach (string item in ids)
            {
                VoucherInfo.FindLabelControl(item).SetFieldValue("ReadOnly", isEdit);
            }
        }

        /// <summary>
        /// 控制表是否显示
        /// </summary>
        /// <param name="names"></param>
        /// <param name="isEdit"></param>
        private void ControlTableIsEdit(string[] names, bool isEdit)
        {
            // Sets Visible on each named table directly from the flag.
            foreach (string name in names)
            {
                (VoucherInfo.FindTable(name) as TableInfo).Visible = isEdit;
            }
        }

        /// <summary>
        /// 控制列显示隐藏
        /// </summary>
        /// <param name="tableName"></param>
        /// <param name="id"></param>
        private void ControlTableCol(string tableName, string id)
        {
            (VoucherInfo.FindTable(tableName).FindColumn("InventoryClass") as TableColumnInfo).Visible = id.Equals(PromotionMemberType.InventoryAndClass, StringComparison.CurrentCultureIgnoreCase);
            (VoucherInfo.FindTable(tableName).FindColumn("Brand") as TableColumnInfo).Visible = id.Equals(PromotionMemberType.InventoryAndBrand, StringComparison.CurrentCultureIgnoreCase);
        }

        /// <summary>
        /// 控制标签页是否显示
        /// </summary>
        private void ControlTabVisible()
        {
            // Shows and enables each body tab from the DTO flags: TabHead0 follows IsIntegral,
            // TabHead2 IsDiscount, TabHead3 IsStorage, and TabHead4 needs both IsIntegral and
            // IsStorage. Other tabs are left unchanged.
            foreach (TabInfo item in VoucherInfo.Tabs)
            {
                if (item.Name == "TabHead0")
                {
                    item.Visible = CurrentDTO.IsIntegral;
                    item.Enable = CurrentDTO.IsIntegral;
                }
                else if (item.Name == "TabHead2")
                {
                    item.Visible = CurrentDTO.IsDiscount;
                    item.Enable = CurrentDTO.IsDiscount;
                }
                else if (item.Name == "TabHead3")
                {
                    item.Visible = CurrentDTO.IsStorage;
                    item.Enable = CurrentDTO.IsStorage;
                }
                else if (item.Name == "TabHead4")
                {
                    item.Visible = CurrentDTO.IsIntegral && CurrentDTO.IsStorage;
                    item.Enable = CurrentDTO.IsIntegral && CurrentDTO.IsStorage;
                }
            }
        }

        /// <summary>
        /// 控制列表是否显示
        /// </summary>
        private void ControlTableVisible()
        {
            // Group boxes follow the same flags as the tabs: GroupBox5 follows discount, GroupBox3
            // and GroupBox4 follow integral, GroupBox6 follows storage, and GroupBox7 needs both
            // integral and storage.
            foreach (WebControlInfo webControlInfo in VoucherInfo.WebControls)
            {
                if (webControlInfo.Name == "TabHead_GroupBox5")
                {
                    webControlInfo.SetFieldValue("Visible", CurrentDTO.IsDiscount);
                }
                else if (webControlInfo.Name == "TabHead_GroupBox3")
                {
                    webControlInfo.SetFieldValue("Visible", CurrentDTO.IsIntegral);
                }
                else if (webControlInfo.Name == "TabHead_GroupBox4")
                {
                    webControlInfo.SetFieldValue("Visible", CurrentDTO.IsIntegral);
                }
                // This is a separate if rather than an else-if, which changes nothing because each
                // control has a single name and so can match only one branch.
                if (webControlInfo.Name == "TabHead_GroupBox6")
                {
                    webControlInfo.SetFieldValue("Visible", CurrentDTO.IsStorage);
                }
                if (webControlInfo.Name == "TabHead_GroupBox7")
                {
                    webControlInfo.SetFieldValue("Visible", CurrentDTO.IsIntegral && CurrentDTO.IsStorage);
                }
            }
        }

        /// <summary>
        /// 获取存货DTO
        /// </summary>
        /// <param name="id"></param>
        /// <returns></returns>
        [AjaxMethod]
        public InventoryDTO GetInventoryDTO(object id)
        {
            // Passes the id through to the shared data helper so the client can fill grid fields
            // from the selected item.
            return GetAAData.GetInventoryDTO(id);
        }

        /// <summary>
        /// 库值卡重叠检查
        /// </summary>
        /// <param name="dto"></param>
        /// <returns></returns>
        [AjaxMethod]
        public Dictionary<string, object> StorageCheck(MemberTypeDTO dto)
        {
            // Each key in dic ("Disposable", "Cumulative", "SameIntegralful") holds a count of
            // overlaps found. An empty dictionary means no overlap was detected in the database or
            // in memory.
            Dictionary<string, object> dic = new Dictionary<string, object>();
            string sql = string.Empty;
            // Keyed by the whole-number part of FullAmount; each list holds the [effective,
            // expiration] ranges of the new or edited rows with that amount, split by storage
            // type, for CheckDate to compare with each other.
            Dictionary<string, IList<DateTime[]>> DisposableDic = new Dictionary<string, IList<DateTime[]>>();
            Dictionary<string, IList<DateTime[]>> CumulativeDic = new Dictionary<string, IList<DateTime[]>>();

            string notIncludedIDs = string.Empty;

            // Deleted and updated rows are collected first, so the database queries skip their
            // stored copies. A deleted row must not count as a clash, and an updated row's current
            // values are checked from the DTO instead.
            foreach (StorageRuleDTO storageRuleDTO in dto.StorageRuleDetails)
            {
                if (storageRuleDTO.Status == DTOStatus.Deleted || storageRuleDTO.Status == DTOStatus.Updated)
                {
                    notIncludedIDs += "'" + EscapeSqlValue(storageRuleDTO.ID) + "',";
                }
            }
            // Trimming the trailing comma leaves a list like 'a','b' that is ready for a NOT IN
            // clause; with no such rows it stays empty and the clause is left out.
            notIncludedIDs = notIncludedIDs.TrimEnd(',');

            foreach (StorageRuleDTO storageRuleDTO in dto.StorageRuleDetails)
            {
                // Only added or updated rows are checked; unchanged rows are assumed to be
                // consistent with what is already stored.
                if (storageRuleDTO.Status != DTOStatus.Deleted && storageRuleDTO.Status != DTOStatus.Unchanged)
                {
                    // Grouping uses the text before the decimal point, so for example amounts of
                    // 100.50 and 100.90 both map to the key "100" and are compared as the same
                    // threshold.
                    string fullAmount = storageRuleDTO.FullAmount.ToString();
                    if (fullAmount.Contains("."))
                    {
                        fullAmount = fullAmount.Split(new char[] { '.' })[0];
                    }

                    DateTime effectiveDate = storageRuleDTO.EffectiveDate;
                    DateTime expirationDate = storageRuleDTO.ExpirationDate;

                    // An empty expiration date (DateTime.MinValue) becomes DateTime.MaxValue, so a
                    // rule with no end is treated as open-ended. An empty effective date stays at
                    // MinValue, meaning open from the start.
                    if (storageRuleDTO.EffectiveDate == DateTime.MinValue)
                    {
                        effectiveDate = DateTime.MinValue;
                    }
                    if (storageRuleDTO.ExpirationDate == DateTime.MinValue)
                    {
                        expirationDate = DateTime.MaxValue;
                    }

                    // Index 0 is the start and index 1 is the end; CheckDate relies on this order.
                    DateTime[] datetimeArray = new DateTime[2] { effectiveDate, expirationDate };

                    // Rows whose type equals the first id are grouped in DisposableDic and rows
                    // equal to the second in CumulativeDic. Rows of any other type join neither
                    // in-memory group.
                    string storageType = storageRuleDTO.StorageType.Id;
                    if (storageRuleDTO.StorageType.Id.Equals("9B68B274-2010-43B9-BFE9-13CD5527ED8A", StringComparison.CurrentCultureIgnoreCase))
                    {
                        if (!DisposableDic.ContainsKey(fullAmount))
                        {
                            IList<DateTime[]> list = new List<DateTime[]>();
                            list.Add(datetimeArray);
                            DisposableDic.Add(fullAmount, list);
                        }
                        else
                        {
                            IList<DateTime[]> list = DisposableDic[fullAmount];
                            list.Add(datetimeArray);
                        }
                    }
                    if (storageRuleDTO.StorageType.Id.Equals("D10B2FEB-EE1A-466F-AC75-965906DCE1B8", StringComparison.CurrentCultureIgnoreCase))
                    {
                        if (!CumulativeDic.ContainsKey(fullAmount))
                        {
                            IList<DateTime[]> list = new List<DateTime[]>();
                            list.Add(datetimeArray);
                            CumulativeDic.Add(fullAmount, list);
                        }
                        else
                        {
                            IList<DateTime[]> list = CumulativeDic[fullAmount];
                            list.Add(datetimeArray);
                        }
                    }

                    // Counts distinct stored rules for the same member type, amount and storage
                    // type that overlap the row's range. A match means the stored range contains
                    // the new start, contains the new end, or has its start inside the new range.
                    // Stored null dates are read as the widest bounds, and updated rows are
                    // excluded both by their own ID and through the NOT IN list.
                    sql = @"select COUNT(*) from (
                            SELECT sc.id
                            FROM   [AA_DR_MemberType_StorageRule] sc
                            WHERE   fullamount = " + storageRuleDTO.FullAmount + @" 
                                    AND ( '" + FormatDateTime(effectiveDate) + @"' BETWEEN isnull(sc.effectivedate,'0001-01-01 00:00:00') AND isnull(sc.expirationdate,'9999-12-31 23:59:59') )
                                    AND idMemberTypeDTO = '" + EscapeSqlValue(dto.ID) + @"'  
                                    AND storagetype='" + EscapeSqlValue(storageType) + @"'" + (storageRuleDTO.Status == DTOStatus.Updated ? " AND ID<> '" + EscapeSqlValue(storageRuleDTO.ID) + "'" : "")
                                    + (string.IsNullOrEmpty(notIncludedIDs) ? "" : "AND sc.id not in (" + notIncludedIDs + ")")
                                    + @"union 
                            SELECT sc.id
                            FROM   [AA_DR_MemberType_StorageRule] sc
                            WHERE   fullamount = " + storageRuleDTO.FullAmount + @" 
                                    AND ( '" + FormatDateTime(expirationDate) + @"' BETWEEN isnull(sc.effectivedate,'0001-01-01 00:00:00') AND isnull(sc.expirationdate,'9999-12-31 23:59:59') ) 
                                    AND idMemberTypeDTO = '" + EscapeSqlValue(dto.ID) + @"'  
                                    AND storagetype='" + EscapeSqlValue(storageType) + @"'" + (storageRuleDTO.Status == DTOStatus.Updated ? " AND ID<> '" + EscapeSqlValue(storageRuleDTO.ID) + "'" : "")
                                    + (string.IsNullOrEmpty(notIncludedIDs) ? "" : "AND sc.id not in (" + notIncludedIDs + ")") 
                                    + @"union 
                            SELECT sc.id
                            FROM   [AA_DR_MemberType_StorageRule] sc
                            WHERE   fullamount = " + storageRuleDTO.FullAmount + @" 
                                    AND ( isnull(sc.effectivedate,'0001-01-01 00:00:00') BETWEEN '" + FormatDateTime(effectiveDate) + "' AND '" + FormatDateTime(expirationDate) + @"' ) 
                                    AND idMemberTypeDTO = '" + EscapeSqlValue(dto.ID) + @"'  
                                    AND storagetype='" + EscapeSqlValue(storageType) + @"'" + (storageRuleDTO.Status == DTOStatus.Updated ? " AND ID<> '" + EscapeSqlValue(storageRuleDTO.ID) + "'" : "")
                                    + (string.IsNullOrEmpty(notIncludedIDs) ? "" : "AND sc.id not in (" + notIncludedIDs + ")") 
                                    + @"
                            ) temp";

                    // Each row with at least one stored clash adds 1 to its category, however many
                    // stored rules it overlaps.
                    int i = Convert.ToInt32(CurrentService.FindValue(sql));
                    if (i > 0)
                    {
                        // Unlike the in-memory grouping, any type other than the first id is
                        // counted under "Cumulative" here.
                        if (storageType.Equals("9B68B274-2010-43B9-BFE9-13CD5527ED8A", StringComparison.CurrentCultureIgnoreCase))
                        {
                            if (!dic.ContainsKey("Disposable"))
                            {
                                dic.Add("Disposable", 1);
                            }
                            else
                            {
                                dic["Disposable"] = (int)dic["Disposable"] + 1;
                            }
                        }
                        else
                        {
                            if (!dic.ContainsKey("Cumulative"))
                            {
                                dic.Add("Cumulative", 1);
                            }
                            else
                            {
                                dic["Cumulative"] = (int)dic["Cumulative"] + 1;
                            }
                        }
                    }
                }

            }
            // After the database pass, rows with the same amount and type are compared with each
            // other, and CheckDate adds to the same counts.
            if (DisposableDic.Count > 0)
            {
                foreach (IList<DateTime[]> list in DisposableDic.Values)
                {
                    dic = CheckDate(list, "Disposable", dic);
                }
            }
            if (CumulativeDic.Count > 0)
            {
                foreach (IList<DateTime[]> list in CumulativeDic.Values)
                {
                    dic = CheckDate(list, "Cumulative", dic);
                }
            }
            /****************************积分折算*****************************/
            Dictionary<string, IList<DateTime[]>> integralDic = new Dictionary<string, IList<DateTime[]>>();

            // The integral-conversion rules get the same two-pass check. They have no storage
            // type, so they are grouped and matched only by the whole-number part of FullIntegral.
            sql = string.Empty;
            notIncludedIDs = string.Empty;

            foreach (IntegralForStorageRuleDTO integralForStorageRuleDTO in dto.IntegralForStorageRuleDetails)
            {
                if (integralForStorageRuleDTO.Status == DTOStatus.Deleted || integralForStorageRuleDTO.Status == DTOStatus.Updated)
                {
                    notIncludedIDs += "'" + EscapeSqlValue(integralForStorageRuleDTO.ID) + "',";
                }
            }
            notIncludedIDs = notIncludedIDs.TrimEnd(',');

            // As with storage rules, only added or updated rows are checked, and deleted or
            // updated IDs are kept out of the database comparison.
            foreach (IntegralForStorageRuleDTO integralForStorageRuleDTO in dto.IntegralForStorageRuleDetails)
            {
                if (integralForStorageRuleDTO.Status != DTOStatus.Deleted && integralForStorageRuleDTO.Status != DTOStatus.Unchanged)
                {
                    // For example, a FullIntegral of 500.0 becomes the key "500", so any value
                    // from 500 up to just under 501 falls in the same group.
                    string fullIntegral = integralForStorageRuleDTO.FullIntegral.ToString();
                    if (fullIntegral.Contains("."))
                    {
                        fullIntegral = fullIntegral.Split(new char[] { '.' })[0];
                    }

                    DateTime effectiveDate = integralForStorageRuleDTO.EffectiveDate;
                    DateTime expirationDate = integralForStorageRuleDTO.ExpirationDate;

                    if (integralForStorageRuleDTO.EffectiveDate == DateTime.MinValue)
                    {
                        effectiveDate = DateTime.MinValue;
                    }
                    if (integralForStorageRuleDTO.ExpirationDate == DateTime.MinValue)
                    {
                        expirationDate = DateTime.MaxValue;
                    }

                    DateTime[] datetimeArray = new DateTime[2] { effectiveDate, expirationDate };
                    // Each key collects the ranges of every new or edited rule with that
                    // whole-number threshold, for the pairwise check after the loop.
                    if (!integralDic.ContainsKey(fullIntegral))
                    {
                        IList<DateTime[]> list = new List<DateTime[]>();
                        list.Add(datetimeArray);
                        integralDic.Add(fullIntegral, list);
                    }
                    else
                    {
                        IList<DateTime[]> list = integralDic[fullIntegral];
                        list.Add(datetimeArray);
                    }

                    // The same three-way overlap union as for storage rules, run against the
                    // integral-conversion table and restricted to the same member type and
                    // FullIntegral value.
                    sql = @"select COUNT(*) from (
                            SELECT sc.id
                            FROM   [AA_DR_MemberType_IntegralForStorageRule] sc
                            WHERE   fullintegral = " + integralForStorageRuleDTO.FullIntegral + @" 
                                    AND ( '" + FormatDateTime(effectiveDate) + @"' BETWEEN isnull(sc.effectivedate,'0001-01-01 00:00:00') AND isnull(sc.expirationdate,'9999-12-31 23:59:59') )
                                    AND idMemberTypeDTO = '" + EscapeSqlValue(dto.ID) + @"' " + (integralForStorageRuleDTO.Status == DTOStatus.Updated ? " AND ID<> '" + EscapeSqlValue(integralForStorageRuleDTO.ID) + "'" : "")
                                + (string.IsNullOrEmpty(notIncludedIDs) ? "" : "AND sc.id not in (" + notIncludedIDs + ")")
                                + @"union 
                            SELECT sc.id
                            FROM   [AA_DR_MemberType_IntegralForStorageRule] sc
                            WHERE   fullintegral = " + integralForStorageRuleDTO.FullIntegral + @" 
                                    AND ( '" + FormatDateTime(expirationDate) + @"' BETWEEN isnull(sc.effectivedate,'0001-01-01 00:00:00') AND isnull(sc.expirationdate,'9999-12-31 23:59:59') ) 
                                    AND idMemberTypeDTO = '" + EscapeSqlValue(dto.ID) + @"' " + (integralForStorageRuleDTO.Status == DTOStatus.Updated ? " AND ID<> '" + EscapeSqlValue(integralForStorageRuleDTO.ID) + "'" : "")
                                + (string.IsNullOrEmpty(notIncludedIDs) ? "" : "AND sc.id not in (" + notIncludedIDs + ")")
                                + @"union 
                            SELECT sc.id
                            FROM   [AA_DR_MemberType_IntegralForStorageRule] sc
                            WHERE   fullintegral = " + integralForStorageRuleDTO.FullIntegral + @" 
                                    AND ( isnull(sc.effectivedate,'0001-01-01 00:00:00') BETWEEN '" + FormatDateTime(effectiveDate) + "' AND '" + FormatDateTime(expirationDate) + @"' ) 
                                    AND idMemberTypeDTO = '" + EscapeSqlValue(dto.ID) + @"' " + (integralForStorageRuleDTO.Status == DTOStatus.Updated ? " AND ID<> '" + EscapeSqlValue(integralForStorageRuleDTO.ID) + "'" : "")
                                + (string.IsNullOrEmpty(notIncludedIDs) ? "" : "AND sc.id not in (" + notIncludedIDs + ")")
                                + @"
                            ) temp";

                    // Any stored clash adds 1 to "SameIntegralful" for this row.
                    int i = Convert.ToInt32(CurrentService.FindValue(sql));
                    if (i > 0)
                    {
                        if (!dic.ContainsKey("SameIntegralful"))
                        {
                            dic.Add("SameIntegralful", 1);
                        }
                        else
                        {
                            dic["SameIntegralful"] = (int)dic["SameIntegralful"] + 1;
                        }
                    }
                }
            }
            // Compares the in-memory ranges that share a threshold and adds any overlaps to
            // "SameIntegralful".
            if (integralDic.Count > 0)
            {
                foreach (IList<DateTime[]> list in integralDic.Values)
                {
                    dic = CheckDate(list, "SameIntegralful", dic);
                }
            }
            // The counts returned let the client tell which category overlapped; callers treat the
            // presence of a key as a failed check.
            return dic;
        }

        /// <summary>
        /// Compares every pair of ranges in the list once (j &lt; i) and adds to dic[error] for
        /// each overlap test that matches. It returns the same dictionary it was given, changed in
        /// place.
        /// </summary>
        private Dictionary<string, object> CheckDate(IList<DateTime[]> datetimeList, string error, Dictionary<string, object> dic)
        {
            // With zero or one range there is nothing to compare, and dic comes back unchanged.
            if (datetimeList.Count > 1)
            {
                // The outer loop stops one short of the end because the inner loop always starts
                // at j + 1.
                for (int j = 0; j < datetimeList.Count - 1; j++)
                {
                DateTime currentDate1 = datetimeList[j][0];
                DateTime currentDate2 = datetimeList[j][1];
                for (int i = j + 1; i < datetimeList.Count; i++)
                {
                    DateTime chackDate1 = datetimeList[i][0];
                    DateTime chackDate2 = datetimeList[i][1];

                    // This test matches when the first range's start lies inside the second. For
                    // example, with days 1–10 against 5–20, the start 1 is not inside, so nothing
                    // is added here.
                    if (currentDate1 >= chackDate1 && currentDate1 <= chackDate2)
                    {
                        if (dic.ContainsKey(error))
                        {
                            dic[error] = (int)dic[error] + 1;
                        }
                        else
                        {
                            dic[error] = 1;
                        }
                    }
                    // This test matches when the first range's end lies inside the second. With
                    // days 1–10 against 5–20, the end 10 is inside, which adds 1.
                    if (currentDate2 >= chackDate1 && currentDate2 <= chackDate2)
                    {
                        if (dic.ContainsKey(error))
                        {
                            dic[error] = (int)dic[error] + 1;
                        }
                        else
                        {
                            dic[error] = 1;
                        }
                    }
                    // This test matches when the second range's start lies inside the first. With
                    // days 1–10 against 5–20, the start 5 is inside, which adds 1 more, so that
                    // pair adds 2 in total. One pair can add between 1 and 3, which is why the
                    // value is a count rather than a flag.
                    if (chackDate1 >= currentDate1 && chackDate1 <= currentDate2)
                    {
                        if (dic.ContainsKey(error))
                        {
                            dic[error] = (int)dic[error] + 1;
                        }
                        else
                        {
                            dic[error] = 1;
                        }
                    }
                }
                }
            }
            // The same instance that was passed in is returned, so the reassignment at the call
            // sites has no further effect.
            return dic;
        }

        private string FormatDateTime(DateTime dt)
        {
            // Gives a 24-hour, second-precision text form used inside the SQL literals;
            // DateTime.MaxValue becomes 9999-12-31 23:59:59, which matches the upper bound used
            // for null expiration dates.
            return dt.ToString("yyyy-MM-dd HH:mm:ss");
        }

        /// <summary>
        /// 转义SQL字符串值中的单引号
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        private static string EscapeSqlValue(object value)
        {
            // Converts the value to text and doubles each single quote, so the value can sit
            // inside a quoted SQL literal; a null value becomes an empty string.
            return Convert.ToString(value).Replace("'", "''");
        }

        /// <summary>
        /// 获取零售业务是否启用
        /// </summary>
        /// <returns>是否启用</returns>
        [AjaxMethod]
        public bool GetAccountOfRetail()
        {
            // Reads the "SM"/"Retail" account option with a fresh service lookup on each call.
            IAccountOptionService service = ServiceFactory.getService(typeof(IAccountOptionService)) as IAccountOptionService;
            AccInformationDTO info = service.GetAccountInfo("SM", "Retail");

            // Only the exact string "1" counts as enabled.
            return info.Value == "1";
        }

        /// <summary>
        /// 检查会员等级是否有会员
        /// </summary>
        [AjaxMethod]
        public bool CheckMemberTypeHasMember(string code)
        {
            // Delegates to the member type service with the given code; the client uses the result
            // to decide whether the type is still in use.
            return CurrentService.CheckMemberTypeHasMember(code);
        }
        
        #endregion
    }
}
