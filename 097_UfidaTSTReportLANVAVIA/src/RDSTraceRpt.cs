/*
 * Builds a trace report whose rows carry R-prefixed and D-prefixed voucher fields, on top of
 * ReportWithSimpleSearch. The constructor reads the session user's version type and the ST
 * PriceMode option. InitPage narrows the voucher-type, business-type and source-type pickers.
 * AddDelegateMethodToReportHelper hooks four report-helper events that set group sort orders,
 * drill-through links, cell back colours and blanked group-row columns.
 * AddAndSetReportParameterDefine registers ReceiveQuantity and the voucher-type code parameters
 * the colour expressions compare against. BuildTable_UserDef fills header and footer items from
 * the inventory chosen in the Inventory.Code filter.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.WebControls;
using Infragistics.WebUI.UltraWebGrid;
using Ufida.T.AA.DTO;
using Ufida.T.AA.Interface;
using Ufida.T.BAP.Base.Report;
using Ufida.T.BAP.Web.Report;
using Ufida.T.ST.Report.LANVAVIA.Util;
using Ufida.T.EAP.CommonInterface.SystemManagement;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Domains.SearchDataStructure;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.EAP.Record.Model;
using Ufida.T.EAP.Report.DTO;
using Ufida.T.EAP.Report.Interface;
using Ufida.T.EAP.Report.Model;
using Ufida.T.EAP.ReportModel;
using Ufida.T.EAP.WebControls;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.ST.BD;
using Ufida.T.ST.Interface;
using Ufida.T.LANVAVIA.UA.WebReportControls;
using Ufida.T.LANVAVIA.Util;
using Ufida.T.EAP.Aop;
using AjaxPro;
using Ufida.T.BAP.Web;
using Ufida.T.BAP.Web.Util;
using UrlInfo = Ufida.T.BAP.Web.Util.UrlInfo;
namespace Ufida.T.ST.Report.LANVAVIA
{
    internal class RDSTraceRpt : ReportWithSimpleSearch, IBeforeAssociate
    {
        #region 成员变量
        /// <summary>
        /// Holds the last value parsed from QueryResult. When QueryResult is null, the field is
        /// left as it is and the parameter is registered as 0 directly.
        /// </summary>
        private decimal ReceiveQuantity;
        /// <summary>
        /// Numeric code of the session user's version type from VersionContorlByVersionType: 1 to 5
        /// for the known types and -2 otherwise. In this class only the value 1 is tested, in
        /// InitPage.
        /// </summary>
        private int versionType;
        /// <summary>
        /// Set once in the constructor: 1 when the ST PriceMode option is exactly "1", else 0.
        /// </summary>
        private int isInventoryUnitGroup;
        // 在汇总行上添加url连接
        private bool isUseUrl;
        #endregion

        protected override void AddAndSetReportParameterDefine()
        {
            base.AddAndSetReportParameterDefine();
            // The ReceiveQuantity parameter is registered in both branches, from the query result
            // or as 0, so it exists whether or not a query has run.
            if (this.QueryResult != null)
            {
                // The query result must carry a ReceiveQuantity entry in a form decimal.Parse
                // accepts under the current culture; for example, "12.50" becomes 12.50m.
                // Otherwise parsing throws.
                ReceiveQuantity = decimal.Parse(this.QueryResult.UserDefinedInfo["ReceiveQuantity"]);
                this.Context.ReportHelper.AddParameterDefinition("ReceiveQuantity", ReceiveQuantity,
                    TDataType.Numeric);
            }
            else
            {
                this.Context.ReportHelper.AddParameterDefinition("ReceiveQuantity", 0m, TDataType.Numeric);
            }

            //业务单据
            this.Context.ReportHelper.AddParameterDefinition("st1001", "'ST1001'", TDataType.String);//倒冲入库
            // This block of string parameters carries voucher-type codes with the quotes inside
            // the value. They are referenced by name in the SetRClolor and SetDClolor back-colour
            // expressions added in Instance_onChangeColumnInfoOrGroupInfoBeforeConExp.
            this.Context.ReportHelper.AddParameterDefinition("sys0932", "'SYS0932'", TDataType.String);//调拨单
            this.Context.ReportHelper.AddParameterDefinition("sys0931", "'SYS0931'", TDataType.String);//其他出库单
            this.Context.ReportHelper.AddParameterDefinition("st1002", "'ST1002'", TDataType.String);//加工出库单
            this.Context.ReportHelper.AddParameterDefinition("st1003", "'ST1003'", TDataType.String); //加工入库单
            this.Context.ReportHelper.AddParameterDefinition("st1004", "'ST1004'", TDataType.String); //其他入库单
            this.Context.ReportHelper.AddParameterDefinition("pu03", "'PU03'", TDataType.String); //采购入库单
            this.Context.ReportHelper.AddParameterDefinition("st1021", "'ST1021'", TDataType.String); //代管领料单
            this.Context.ReportHelper.AddParameterDefinition("st1022", "'ST1022'", TDataType.String); //代管入库单
            this.Context.ReportHelper.AddParameterDefinition("st1023", "'ST1023'", TDataType.String);//材料出库单
            this.Context.ReportHelper.AddParameterDefinition("st1024", "'ST1024'", TDataType.String);//盘点调整单
            this.Context.ReportHelper.AddParameterDefinition("sa04", "'SA04'", TDataType.String);//零售出库单


        }

        // <summary>
        // 处理下表的自定义字段。
        // </summary>
        // <param name="userDefs"></param>
        // <returns></returns>
        protected override IList<CarriedItemInfo> HandleTable_UserDef(IList<CarriedItemInfo> userDefs)
        {
            // The items in userDefs are changed in place and the same list is returned. The
            // inventory comes from the begin value of the Inventory.Code search item. Without that
            // item the code stays empty, and the empty code is still passed to the lookup.
            IList<CarriedItemInfo> list = userDefs;
            InventoryDTO inventoryDTO = new InventoryDTO();
            string code = "";
            if (this.Context.SearchPlanInfo.SearchPlanItems["Inventory.Code"] != null)
            {
                code = this.Context.SearchPlanInfo.SearchPlanItems["Inventory.Code"].BeginValue;
            }
            inventoryDTO = this.GetInventoryDTOByCode(code);
            // When no inventory matches, every item keeps whatever ShowedValue it already had.
            if (inventoryDTO != null)
            {
                foreach (CarriedItemInfo cinfo in userDefs)
                {
                    // Only the Specification, BaseUnit and InventoryCode items are filled. Each
                    // falls back to an empty string when its null check fails, rather than keeping
                    // its old value.
                    if (cinfo.ItemKey == "Specification")
                    {
                        if (inventoryDTO.Specification != null)
                        {
                            cinfo.ShowedValue = inventoryDTO.Specification;
                        }
                        else
                        {
                            cinfo.ShowedValue = "";
                        }
                    }
                    else if (cinfo.ItemKey == "BaseUnit")
                    {
                        if (inventoryDTO.Unit != null)
                        {
                            cinfo.ShowedValue = inventoryDTO.Unit.Name;
                        }
                        else
                        {
                            cinfo.ShowedValue = "";
                        }
                    }
                    else if (cinfo.ItemKey == "InventoryCode")
                    {
                        if (inventoryDTO.Unit != null)
                        {
                            cinfo.ShowedValue = inventoryDTO.Code;
                        }
                        else
                        {
                            cinfo.ShowedValue = "";
                        }
                    }
                }
            }
            return list;
        }

        /// <summary>
        /// 生成表用户自定义字段结构
        /// </summary>
        protected override void BuildTable_UserDef()
        {
            // Gets the carried items the current user has chosen to show for this report name. A
            // null list means nothing is added to the header or footer.
            IReportCarriedItem service = ServiceFactory.getService(typeof(IReportCarriedItem)) as IReportCarriedItem;
            IList<CarriedItemInfo> list
                = service.GetShowedDefinedCarriedItems(this.Context.ReportName, this.Context.UserID);
            if (list == null) return; //为null，不显示


            // HandleTable_UserDef runs before the items are split by position, so the header and
            // footer receive the inventory-based values.
            list = this.HandleTable_UserDef(list);

            if (list != null)
            {
                foreach (CarriedItemInfo carriedItemInfo in list)
                {
                    // Position 0 goes to the table header and position 1 to the footer. Items with
                    // any other position are not added anywhere here.
                    if (carriedItemInfo.Position == 0) // 表头
                    {
                        this.Context.ReportHelper.Instance.TableHeader_UserDef.Add(ConvertToReportDataItem(carriedItemInfo));
                    }
                    else if (carriedItemInfo.Position == 1)  //表尾
                    {
                        this.Context.ReportHelper.Instance.TableFooter_UserDef.Add(ConvertToReportDataItem(carriedItemInfo));
                    }
                }
            }
        }

        /// <summary>
        /// 进行设置，配置在汇总行上添加URL连接
        /// </summary>
        public bool IsUseUrl
        {
            get
            {
                return this.isUseUrl;
            }
            set
            {
                this.isUseUrl = value;
            }
        }

        /// <summary>
        /// True when the IsSearched query-string value is present and non-empty, whatever its
        /// content.
        /// </summary>
        private bool IsSearched
        {
            get
            {
                if (!string.IsNullOrEmpty((this.Context.QueryString["IsSearched"])))
                {
                    return true;
                }
                return false;
            }
        }
        /// <summary>
        /// 报表在显示之前需要做的东西，譬如是否有条件等等。
        /// </summary>
        public override void Render()
        {
            // base.Render runs first, then the report helper renders.
            base.Render();
            this.Context.ReportHelper.Render();
        }
        #region 初始化

        public RDSTraceRpt()
        {
            // The constructor reads the HTTP session through GetUserInfoByCallType, so creating
            // the report outside a request whose session holds UserInfo throws.
            versionType = VersionContorlByVersionType();
            AccountInfo service = ServiceFactory.getService(typeof(AccountInfo)) as AccountInfo;
            AccInformationDTO num = ((AccInformationDTO)service.GetAccountInfo("ST", "PriceMode"));
            // Only the exact text "1" selects 1. Any other PriceMode value, including "0", gives
            // 0. IsWarehouseShow tests the same option against "0".
            if (num.Value == "1")
            {
                isInventoryUnitGroup = 1;//使用存货计量单位
            }
            else
            {
                isInventoryUnitGroup = 0;
            }
        }
        #endregion
        /// <summary>
        /// Subscribes four handlers on the report helper. Each += adds a further subscription, so
        /// calling this method twice would run every handler twice.
        /// </summary>
        protected override void AddDelegateMethodToReportHelper()
        {

            this.Context.ReportHelper.Instance.onChangeExpressionForGroup +=
                    new ChangeExpressionForGroup(MyChangeExpressionForGroup);
            this.Context.ReportHelper.Instance.onChangeColumnInfoBeforeModelBuilded +=
                new ChangeColumnInfoBeforeModelBuilded(Instance_onChangeColumnInfoBeforeModelBuilded);
            this.Context.ReportHelper.Instance.onChangeGroupInfosAfterGetGroupInfo +=
                new ChangeGroupInfosAfterGetGroupInfo(Instance_onChangeGroupInfosAfterGetGroupInfo);
            this.Context.ReportHelper.Instance.onChangeColumnInfoOrGroupInfoBeforeConExp +=
                new ChangeColumnInfoOrGroupInfoBeforeConExp(Instance_onChangeColumnInfoOrGroupInfoBeforeConExp);

        }



        /// <summary>
        /// Both colour expressions are attached only to the first displayed top-level column,
        /// because the loop breaks after it, and child columns are not visited. SetRClolor turns
        /// the cell red when RVoucherTypeCode equals one of six code parameters, and SetDClolor
        /// does so when DVoucherTypeCode equals one of six others. A missing code yields an empty
        /// colour.
        /// </summary>
        private void Instance_onChangeColumnInfoOrGroupInfoBeforeConExp(IList<GroupColumnInfo> gci, IList<ReportTableColumnInfo> tcis)
        {
            foreach (ReportTableColumnInfo ti in tcis)
            {
                if (ti.Display)
                {
                    CustomExpress cus;

                    cus = new CustomExpress();
                    cus.Name = "SetRClolor";
                    cus.Express =
                        @"IIF(IsNothing(Fields!RVoucherTypeCode.Value),"""",IIF(Fields!RVoucherTypeCode.Value=Parameters!st1021.Value or Fields!RVoucherTypeCode.Value=Parameters!st1022.Value or Fields!RVoucherTypeCode.Value=Parameters!st1023.Value or Fields!RVoucherTypeCode.Value=Parameters!st1024.Value or Fields!RVoucherTypeCode.Value=Parameters!sys0932.Value or Fields!RVoucherTypeCode.Value=Parameters!sa04.Value,""red"",""""))";
                    cus.ExpType = ExpressType.DataCellBackColorExp;
                    ti.CustomExpressList.Add(cus);

                    cus = new CustomExpress();
                    cus.Name = "SetDClolor";
                    cus.Express = @"IIF(IsNothing(Fields!DVoucherTypeCode.Value),"""",IIF(Fields!DVoucherTypeCode.Value=Parameters!st1001.Value or Fields!DVoucherTypeCode.Value=Parameters!st1002.Value or Fields!DVoucherTypeCode.Value=Parameters!st1003.Value or Fields!DVoucherTypeCode.Value=Parameters!st1004.Value or Fields!DVoucherTypeCode.Value=Parameters!sys0931.Value or Fields!DVoucherTypeCode.Value=Parameters!pu03.Value,""red"",""""))";

                    cus.ExpType = ExpressType.DataCellBackColorExp;
                    ti.CustomExpressList.Add(cus);

                    break;
                }
            }
        }

        /// <summary>
        /// Exposed to client script through AjaxPro. Returns true only when the ST PriceMode option
        /// is exactly "0".
        /// </summary>
        [AjaxMethod]
        public static bool IsWarehouseShow()
        {
            AccountInfo service = ServiceFactory.getService(typeof(AccountInfo)) as AccountInfo;
            AccInformationDTO num = ((AccInformationDTO)service.GetAccountInfo("ST", "PriceMode"));
            if (num.Value == "0")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Replaces the sort order of two groups, all ascending. IDRRecordDetail sorts by
        /// RRecordVoucherDate, then Rcreatedtime, then RRecordCode. IDDRecordDetail sorts by
        /// DisplayIndex, AccountDate, OrderNo, IDDRecordDetail, then DRecordVoucherDate. Other
        /// groups keep their sorting.
        /// </summary>
        private void Instance_onChangeGroupInfosAfterGetGroupInfo(IList<GroupColumnInfo> gcis)
        {
            foreach (GroupColumnInfo gc in gcis)
            {
                if (gc.ColumnName == "IDRRecordDetail")
                {
                    GroupSort gs = new GroupSort();
                    IList<GroupSort> _sortBy = new List<GroupSort>();
                    gs.FieldName = "RRecordVoucherDate";
                    gs.sortDirection = TDirection.Asc;
                    _sortBy.Add(gs);

                    gs = new GroupSort();
                    gs.FieldName = "Rcreatedtime";
                    gs.sortDirection = TDirection.Asc;
                    _sortBy.Add(gs);

                    gs = new GroupSort();
                    gs.FieldName = "RRecordCode";
                    gs.sortDirection = TDirection.Asc;
                    _sortBy.Add(gs);

                    gc.GroupSortBys = _sortBy;
                }

                if (gc.ColumnName == "IDDRecordDetail")
                {
                    GroupSort gs = new GroupSort();
                    IList<GroupSort> sb = new List<GroupSort>();

                    gs = new GroupSort();
                    gs.FieldName = "DisplayIndex";
                    gs.sortDirection = TDirection.Asc;
                    sb.Add(gs);

                    gs = new GroupSort();
                    gs.FieldName = "AccountDate";
                    gs.sortDirection = TDirection.Asc;
                    sb.Add(gs);

                    gs = new GroupSort();
                    gs.FieldName = "OrderNo";
                    gs.sortDirection = TDirection.Asc;
                    sb.Add(gs);

                    gs = new GroupSort();
                    gs.FieldName = "IDDRecordDetail";
                    gs.sortDirection = TDirection.Asc;
                    sb.Add(gs);

                    gs = new GroupSort();
                    gs.FieldName = "DRecordVoucherDate";
                    gs.sortDirection = TDirection.Asc;
                    sb.Add(gs);

                    gc.GroupSortBys = sb;
                }
            }
        }


        /// <summary>
        /// Puts drill-through links on the RRecordCode and DRecordCode columns, matched
        /// case-insensitively. It recurses into child columns so nested headers are covered. Each
        /// link opens Edit.aspx with the row's voucher-type code and record ID; for example, type
        /// ST1004 and ID 57 give
        /// Edit.aspx?SourceType=FromReport&amp;VoucherTypeCode=ST1004&amp;ID=57.
        /// </summary>
        private void Instance_onChangeColumnInfoBeforeModelBuilded(IList<ReportTableColumnInfo> tcis)
        {
            // Copied from the report solution on every model build, so IsUseUrl reflects the
            // solution at that moment rather than a value set earlier through the property.
            this.isUseUrl = this.Context.ReportSolution.IsUseUrl;

            foreach (ReportTableColumnInfo ti in tcis)
            {
                if ("RRecordCode".Equals(ti.FieldName, StringComparison.CurrentCultureIgnoreCase))
                {
                    // IsCheckLinkUrl is set only when at least one link column is found at some
                    // level.
                    this.IsCheckLinkUrl = true;
                    // Pairs the link with a condition on RVoucherTypeCode equalling SYS0911.
                    // DRecordCode's condition below tests for a missing DVoucherTypeCode instead.
                    ti.LinkUrlIifExpression = "Fields!RVoucherTypeCode.Value=\"SYS0911\"";
                    ti.Linkurl = "=\"Edit.aspx?SourceType=FromReport&VoucherTypeCode=\" & System.Convert.ToString(Fields!RVoucherTypeCode.Value)&\"&ID=\" & System.Convert.ToString(Fields!IDRRecord.Value)";
                }

                if ("DRecordCode".Equals(ti.FieldName, StringComparison.CurrentCultureIgnoreCase))
                {
                    this.IsCheckLinkUrl = true;
                    ti.LinkUrlIifExpression = "isNothing(Fields!DVoucherTypeCode.Value)";
                    ti.Linkurl = "=\"Edit.aspx?SourceType=FromReport&VoucherTypeCode=\" & System.Convert.ToString(Fields!DVoucherTypeCode.Value)&\"&ID=\" & System.Convert.ToString(Fields!IDDRecord.Value)";
                }

                if (ti.Childs.Count > 0)
                    Instance_onChangeColumnInfoBeforeModelBuilded(ti.Childs);
            }
        }

        // <summary>
        // 分组行上清空发货相关列的输出值。
        // </summary>
        // <param name="inGroupRow">true: normal ; false: total</param>
        // <param name="hasMutiGroup">是否用多个分组</param>
        // <param name="tableInfo"></param>
        // <param name="tci"></param>
        // <param name="groupName">分组名称</param>
        private void MyChangeExpressionForGroup(bool inGroupRow, bool hasMutiGroup, TTableInfo tableInfo, ReportTableColumnInfo groupMainTci, ReportTableColumnInfo tci, string groupName)
        {
            // Acts only on ordinary group rows (inGroupRow true) outside
            // tableGroup_IDDRecordDetail. There the listed D-side and price columns get a constant
            // empty output, so their values are not shown on those group rows. Total rows and all
            // other columns keep their expressions.
            if (inGroupRow)
            {
                if (groupName != "tableGroup_IDDRecordDetail")
                {
                    string iif = null;
                    // Appending a comma to the field name stops it matching the start of a longer
                    // entry. "DispatchStyle," is found, but "Dispatch," is not, although
                    // DispatchStyleCode and DispatchPrice begin with it. The line breaks and
                    // indentation inside the verbatim string do not affect the match.
                    if (@"DVoucherTypeCode,DVoucherType,DRecordCode,DRecordVoucherDate,
                        DBusinessTypeCode,DBusinessType,DispatchStyleCode,DispatchStyle,
                        CustomerClassCode,CustomerClass,CustomerCode,Customer,DDepartmentCode,
                        DDepartment,DClerkCode,DClerk,DSourceVoucherTypeCode,DSourceVoucherType,
                        DSourceVoucherCode,DSaleOrderCode,DMemo,DispatchPrice,ReceivePrice,"
                        .Contains(tci.FieldName + ","))
                    {
                        // The verbatim literal holds the text =\"\" as seen by the report: an
                        // equals sign and two quotes, an expression that yields an empty string.
                        iif = @"=""""";
                        tci.CustomOutputValue = iif;
                    }
                }
            }
        }

        // <summary>
        // 判断是否浮动换算率
        // </summary>
        // <param name="idunitGroup"></param>
        // <returns></returns>
        private bool IsFloatUnit(string idunitGroup)
        {
            // Looks up the non-main units of the given unit group and inspects only the first one
            // returned. Returns true only when that unit's ChangeType code is "00". A null group
            // ID is searched as an empty string.
            IUnitService unitService = ServiceFactory.getService(typeof(IUnitService)) as IUnitService;
            // Single quotes in the ID are doubled before it goes inside the quoted filter text;
            // for example, a'b becomes 'a''b'.
            IList idList = unitService.FindList("isMainUnit=0 and idUnitGroup = '" + (idunitGroup ?? string.Empty).Replace("'", "''") + "'");
            if (idList != null && idList.Count > 0)
            {
                UnitDTO dto = idList[0] as UnitDTO;
                if (dto != null && dto.ChangeType != null && dto.ChangeType.Code == "00")
                    return true;
                return false;
            }
            return false;
        }

        // <summary>
        // 由存货Code，得到存货实体
        // </summary>
        // <param name="code"></param>
        // <returns></returns>
        private InventoryDTO GetInventoryDTOByCode(string code)
        {
            // Returns the first inventory whose code matches, or null when none does. Quotes in
            // the code are doubled, as in IsFloatUnit.
            IInventoryService service = ServiceFactory.getService(typeof(IInventoryService)) as IInventoryService;
            IList idList = service.FindList("InventoryDTO.Code = '" + (code ?? string.Empty).Replace("'", "''") + "'");
            if (idList != null && idList.Count > 0)
            {
                return idList[0] as InventoryDTO;
            }
            return null;
        }

        /// <summary>
        /// Maps the session user's version type to a number: AIO 1, CLOUD 2, MOLE 3, SAAS 4, V3 5,
        /// and any other value -2.
        /// </summary>
        private int VersionContorlByVersionType()
        {
            UserInfo currentUserInfo = GetUserInfoByCallType();
            if (currentUserInfo == null)
            {
                return -1;
            }
            switch (currentUserInfo.VersionType)
            {
                case VersionTypeEnum.AIO:
                    return 1;
                case VersionTypeEnum.CLOUD:
                    return 2;
                case VersionTypeEnum.MOLE:
                    return 3;
                case VersionTypeEnum.SAAS:
                    return 4;
                case VersionTypeEnum.V3:
                    return 5;
                default:
                    return -2;
            }
        }

        // <summary>
        // 从会话中取得当前用户信息，会话中没有时抛出SessionException。
        // </summary>
        // <returns>当前用户信息。</returns>
        private UserInfo GetUserInfoByCallType()
        {
            // HttpContext.Current and its session must exist. A session without a UserInfo entry
            // raises SessionException rather than returning null.
            UserInfo ui = (UserInfo)System.Web.HttpContext.Current.Session["UserInfo"];
            if (ui != null)
            {
                return ui;
            }
            throw new SessionException();
        }

        /// <summary>
        /// Adjusts the search pickers before base.InitPage runs. The voucher-type picker is limited
        /// to the codes from GetVoucherTypeRefWhere, and the business-type picker to the fixed
        /// codes or any non-system type. For version type 1 the source-voucher-type dropdown is
        /// narrowed as well.
        /// </summary>
        public override void InitPage()
        {
            MultiRefTextBox voucherType = this.SearchManager.FindFilterControlByName<MultiRefTextBox>("VoucherType.ID");
            if (voucherType != null)
            {
                // Produces a filter such as :VoucherTypeDTO.Code in('ST1024',...,'SA04') with
                // eight quoted codes.
                voucherType.RefWhere = ":VoucherTypeDTO.Code in(" + GetVoucherTypeRefWhere() + ")";
            }
            MultiRefTextBox busiType = this.SearchManager.FindFilterControlByName<MultiRefTextBox>("BusinessType.ID");
            if (busiType != null)
            {
                busiType.RefWhere = ":(BusiTypeDTO.Code in(" + GetBusiTypeRefWhere() + ") or BusiTypeDTO.isSystem = '0')";
            }
            if (versionType == 1)
            {
                CGTStdReportPropertyVisibility();
            }



            // Report sorting is turned off before the base initialisation runs.
            this.Context.ReportHelper.IsSort = false;
            base.InitPage();
        }

        private void CGTStdReportPropertyVisibility()
        {
            RefComboBox svType = this.SearchManager.FindFilterControlByName<RefComboBox>("SourceVoucherType.ID");


            if (null != svType)
            {
                // Only reached when versionType is 1. It leaves the dropdown offering just the
                // three listed voucher codes.
                svType.DropDownWhere = " 1 = 1 and VoucherTypeDTO.Code in ('ST1032','ST1034','ST1033')";
            }

        }

        /// <summary>
        /// Splits the 12 fixed quoted codes on commas and then appends '42' and '03'. The result
        /// joins 14 quoted codes: '11','08',...,'16','42','03'.
        /// </summary>
        private string GetBusiTypeRefWhere()
        {

            List<string> busiType = new List<string>();
            #region 固定的业务类型编码
            string busiTypeStr = "'11','08','13','14','07','26','09','27','24','10','01','16'";
            string[] busiArr = busiTypeStr.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
            #endregion
            busiType.AddRange(busiArr);
            busiType.Add("'42'");
            busiType.Add("'03'");
            return string.Join(",", busiType.ToArray());
        }

        /// <summary>
        /// Starts from six fixed quoted codes, then adds one code for the "pu" merge-process option
        /// and one for the "sa" option. The result therefore always holds eight codes.
        /// </summary>
        private string GetVoucherTypeRefWhere()
        {


            List<string> vType = new List<string>();
            vType.Add("'ST1024'");//盘点调整单
            vType.Add("'ST1004'");//其他入库单
            vType.Add("'ST1031'");//组装拆卸单
            vType.Add("'SYS0911'");//期初数量
            vType.Add("'ST1002'");//加工出库单
            vType.Add("'ST1022'");//代管单据

            if (!GetSystemOption.HasMergeProcess("pu"))
            {
                vType.Add("'ST1001'");//倒冲入库单
                // List.Remove of an absent code does nothing and returns false, so each branch
                // leaves exactly one of ST1001 and PU03 in the list; the same holds for ST1021 and
                // SA04 below.
                vType.Remove("'PU03'");
            }
            else
            {
                vType.Add("'PU03'");//入库单
                vType.Remove("'ST1001'");
            }
            if (!GetSystemOption.HasMergeProcess("sa"))
            {
                vType.Add("'ST1021'");//材料出库单
                vType.Remove("'SA04'");
            }
            else
            {
                vType.Add("'SA04'");//销售出库单
                vType.Remove("'ST1021'");
            }
            // For example, with "pu" merged and "sa" not, the result ends with
            // ...,'ST1022','PU03','ST1021'.
            return string.Join(",", vType.ToArray());
        }


        #region 接口IBeforeAssociate 成员
        /// <summary>
        /// Same logic as the explicit interface implementation below. Calls made through an
        /// IBeforeAssociate reference reach the explicit one, and calls on the class type reach
        /// this one.
        /// </summary>
        public string[] BeforeAssociate(UrlInfo url, string code, string title)
        {
            //OutPut:报表URL地址

            //判断并转换URL
            if (code == "AA6050")
            {
                // Code "AA6050" passes the URL, code and title through as a three-element array.
                // Every other code gets the voucher URL built by ST_ReportUrlHelper.
                string[] reportRet = new string[] { url.ToString(), code, title };
                return reportRet;
            }
            else
            {
                return ST_ReportUrlHelper.TransferReportUrlToVoucherUrl(url);
            }
        }

        string[] IBeforeAssociate.BeforeAssociate(UrlInfo url, string code, string title)
        {
            if (code == "AA6050")
            {
                string[] reportRet = new string[] { url.ToString(), code, title };
                return reportRet;
            }
            else
            {
                return ST_ReportUrlHelper.TransferReportUrlToVoucherUrl(url);
            }
        }
        #endregion
    }

}
