/*
 * Chart views and search views for the stock reports' web pages. Each chart view overrides a
 * TReportChartView hook to register named parameters on Context.ReportHelper, such as a session
 * name, a numeric total or a period-grouping flag, and one of them fetches its rows from a report
 * service. Each search view overrides TReportSearchViewBase hooks: InitPage or Init for setup,
 * PersonalizeReportSearchControl to hide panels or relax limits, and SetControlState, which runs
 * once per filter control. SetControlState ties script handler names to controls, narrows
 * reference lookups with where-expressions and sets read-only states. Static Ajax methods give the
 * page script the stock system start date and option flags read from account option services, and
 * the handler names set here are plain strings that must match functions in the page script.
 */
namespace Ufida.T.ST.Report.LANVAVIA
{
    using System;
    using System.Data;
    using System.Web;
    using System.Web.UI.WebControls;
    using System.Web.UI;
    using Ufida.T.BAP.Web.Report;
    using Ufida.T.EAP.ErrorInfo;
    using Ufida.T.EAP.DataStruct.Context;
    using System.Collections.Generic;
    using Ufida.T.EAP.Aop;
    using Ufida.T.ST.Report.Interface;
    using Ufida.T.EAP.Report.Interface;
    using Ufida.T.SM.AccountOption.Interface;
    using Ufida.T.EAP.CommonInterface.SystemManagement;
    using Ufida.T.CBO.Financial.Interface;
    using Ufida.T.CBO.Financial.DTO;
    using Ufida.T.SM.AccountInfo.DTO;
    using Ufida.T.BAP.Web;
    using Ufida.T.EAP.Report.DTO;
    using Ufida.T.ST.Interface;
    using Ufida.T.EAP.ReportModel;
    using Ufida.T.EAP.WebControls;
    using Ufida.T.EAP.SearchControl;
    using System.Reflection;
    using Ufida.T.LANVAVIA.UA;
    using Ufida.T.BAP.Base;
    using Ufida.T.EAP.Report.Model;
    using Ufida.T.BAP.Util;
    using Ufida.T.LANVAVIA.Util;

    
    /// <summary>
    /// Unlike the other chart views here, this one takes its rows from the ICapitalOccupancyRpt
    /// service rather than from the framework query. It also registers the sessionname parameter.
    /// </summary>
    public class CapitalOccupancyChartViewRpt:TReportChartView
    {
        /// <summary>
        /// Fetches the occupancy rows through GetOccupayData and returns them after passing them
        /// through the base class's ConvertDataTableToChartTable.
        /// </summary>
        public override System.Data.DataTable GetChartData()
        {
            // The service is obtained with an as-cast, so if getService returns something that is
            // not ICapitalOccupancyRpt the call below throws NullReferenceException.
            DataTable returnTable = new DataTable();
			// The service call supplies the data; the empty table created above is always replaced
			// before conversion.
			returnTable = (ServiceFactory.getService(typeof(ICapitalOccupancyRpt)) as ICapitalOccupancyRpt).GetOccupayData();
            return this.ConvertDataTableToChartTable(returnTable);
        }
        
        /// <summary>
        /// Registers one NVarChar parameter, sessionname, with Context.ReportHelper. The same body
        /// appears in three other chart views in this file.
        /// </summary>
        protected override void AddDelegateMethodToReportHelper()
        {
            // The default value includes single quotes because it is passed as an NVarChar
            // parameter text. A SessionName from the query string is used as given, replacing the
            // default.
            string sessionName = "'fromreport'";
            // IsNullOrEmpty treats a missing key (null) and an empty value alike, and both keep
            // the default. For example, ?SessionName=abc gives sessionname = abc with no quotes
            // added, while no SessionName gives 'fromreport' with its quotes.
            if (!string.IsNullOrEmpty(this.Context.QueryString["SessionName"]))
            {
                sessionName = Context.QueryString["SessionName"];
            }
            Context.ReportHelper.AddParameterDefinition("sessionname", sessionName, Ufida.T.EAP.ReportModel.TDataType.NVarChar);
        }
    }
    /// <summary>
    /// Current stock chart view. It only adds the sessionname parameter; everything else comes from
    /// TReportChartView.
    /// </summary>
    public class CurrentStockChartViewRPT : TReportChartView
    {
        protected override void AddDelegateMethodToReportHelper()
        {
            // Same rule as in CapitalOccupancyChartViewRpt: the quoted literal is used unless the
            // query string supplies a non-empty SessionName.
            string sessionName = "'fromreport'";
            if (!string.IsNullOrEmpty(this.Context.QueryString["SessionName"]))
            {
                sessionName = Context.QueryString["SessionName"];
            }
            Context.ReportHelper.AddParameterDefinition("sessionname", sessionName, Ufida.T.EAP.ReportModel.TDataType.NVarChar);
        }
    }
    /// <summary>
    /// Obsolete material chart view. It adds both sessionname and a numeric TotalAmount read from
    /// the query result's user-defined info.
    /// </summary>
    public class ObsoleteMaterialChartViewRPT : TReportChartView
    {

        /// <summary>
        /// Identical sessionname registration to the other chart views.
        /// </summary>
        protected override void AddDelegateMethodToReportHelper()
        {
            string sessionName = "'fromreport'";
            if (!string.IsNullOrEmpty(this.Context.QueryString["SessionName"]))
            {
                sessionName = Context.QueryString["SessionName"];
            }
            Context.ReportHelper.AddParameterDefinition("sessionname", sessionName, Ufida.T.EAP.ReportModel.TDataType.NVarChar);
        }

        /// <summary>
        /// TotalAmount is defined in both branches, so the chart's parameter set is the same
        /// whether or not a query result exists. An entry of "1250" becomes 1250m; without a result
        /// the value is 0m.
        /// </summary>
        protected override void AddAndSetReportParameterDefine()
        {
            if (this.QueryResult != null)
            {
				// Throws if the TotalAmount entry is missing or is not a decimal in the current
				// culture's number format.
				decimal amount =  decimal.Parse(this.QueryResult.UserDefinedInfo["TotalAmount"]);
				// The else branch casts 0 to decimal so both branches pass the same CLR type for
				// the Numeric parameter.
				Context.ReportHelper.AddParameterDefinition("TotalAmount",amount, Ufida.T.EAP.ReportModel.TDataType.Numeric);
            }
            else
            {
               // With no query result, the chart gets a total of zero, so the parameter is always
               // defined.
               Context.ReportHelper.AddParameterDefinition("TotalAmount",(decimal)0, Ufida.T.EAP.ReportModel.TDataType.Numeric);
             }
        }
         
    }
    /// <summary>
    /// Purchase receive summary chart view; it only registers sessionname, with the same default
    /// and override as the others.
    /// </summary>
    public class PurchaseReceiveSumChartViewRPT : TReportChartView
    {
        protected override void AddDelegateMethodToReportHelper()
        {
            string sessionName = "'fromreport'";
            if (!string.IsNullOrEmpty(this.Context.QueryString["SessionName"]))
            {
                sessionName = Context.QueryString["SessionName"];
            }
            Context.ReportHelper.AddParameterDefinition("sessionname", sessionName, Ufida.T.EAP.ReportModel.TDataType.NVarChar);
        }
    }
    /// <summary>
    /// Tells the chart whether rows are grouped by period, through a Bit parameter isPeriodGrouped
    /// derived from the group settings saved in the report solution.
    /// </summary>
    public class RDSInventoryTotalChartViewRPT : TReportChartView
    {
        protected override void AddAndSetReportParameterDefine()
        {
            // isPeriodGrouped is true only when the saved solution has a Period group column that
            // is gathered; a missing Period column counts as not grouped.
            GroupColumnInfoCollection gcic = TReportControler.GetGroupColumnInfoCollectionFromReportSolution(this.Context.ReportSolution);
            // The group entry is looked up by the column name "Period"; its Gather flag decides
            // the result.
            GroupColumnInfo gci = gcic.GetGroupInfo("Period");
            if (gci != null && gci.Gather)
            {
                // Exactly one of the two definitions runs, so isPeriodGrouped is defined once per
                // call.
                Context.ReportHelper.AddParameterDefinition("isPeriodGrouped", true, TDataType.Bit);

            }
            else
            {
                Context.ReportHelper.AddParameterDefinition("isPeriodGrouped", false, TDataType.Bit);

            }
            
        }
    }
}
namespace Ufida.T.ST.Report.LANVAVIA {
    using System;
    using Ufida.T.BAP.Web.Report;
    using Ufida.T.EAP.Report.Interface;
    using Ufida.T.EAP.SearchControl;
    using Ufida.T.EAP.WebControls;
    using Ufida.T.BAP.Util;
    using Ufida.T.EAP.Aop;
    using Ufida.T.EAP.ReportModel;
    using Ufida.T.SCM.Base;
    using Ufida.T.ST.Interface;
    /// <summary>
    /// Capital occupancy search view. It limits the group/sum control to one horizontal item and
    /// hides the report column settings button.
    /// </summary>
    internal class CapitalOccupancyRptSearch : TReportSearchViewBase
    {
        public override void InitPage()
        {
            // The base initialization runs first; the limit is assigned after it, so any value the
            // base sets is replaced.
            base.InitPage();
            // Only one group/sum item may be placed horizontally. The same limit is set again in
            // PersonalizeReportSearchControl so it holds whichever of the two runs last.
            this.SearchControl.GroupSumItemControl.MaxHorizontalCount = 1;
        }

        /// <summary>
        /// Besides the limit, this hides ReportColumnSetButton, so the column set cannot be changed
        /// from this search page.
        /// </summary>
        protected override void PersonalizeReportSearchControl()
        {
            this.SearchControl.GroupSumItemControl.MaxHorizontalCount = 1;
            this.ReportColumnSetButton.Visible = false;
        }
    }

    /// <summary>
    /// Inventory detail search view. It hides the display style panel and lets grouping and
    /// filtering use the same field.
    /// </summary>
    internal class RDSInventoryDetailRptSearch : TReportSearchViewBase
    {
        protected override void PersonalizeReportSearchControl()
        {
            //保留显示方式下条件的个性化设置，否则保存的数据库中显示方式乱了
            //当然名字为确定其他的实际上存在数据库中相应地也为0，但这样会导致上次操作保存的显示方法变化
            //所以屏蔽了这种个性化设置
            this.SearchControl.ReportOptionControl.DisplayStylePanel.Visible = false;
            // Grouping and filtering on the same field are allowed together here.
            this.SearchControl.GroupSumItemControl.IsMutexWithFilter = false;
        }
    }

    /// <summary>
    /// The personalization override is empty and does not call the base method, so any
    /// personalization the base implementation would do is not run for this report.
    /// </summary>
    internal class RDSInventoryTotalRptSearch : TReportSearchViewBase
    {
        protected override void PersonalizeReportSearchControl()
        { 
        }        
    }

    /// <summary>
    /// Position detail search view. It wires the warehouse and storage location filters to client
    /// script and makes the location filter read-only while no warehouse is chosen.
    /// </summary>
    internal class RDSPositionDetailRptSearch : TReportSearchViewBase
    {
        /// <summary>
        /// Runs once per filter control and matches on the plan item's field name, so each branch
        /// only touches its own control. A control of an unexpected type makes the as-cast yield
        /// null and is left alone.
        /// </summary>
        protected override void SetControlState(FilterControl o, EventArgs ev)
        {
            if (o.PlanItem.SearchItem.FieldName == "Warehouse.ID")
            {
                MultiRefTextBox obj = o.SearcherControl1 as MultiRefTextBox;
                if (obj != null)
                {
                    // These client-side function names must exist in the page script. The
                    // warehouse click and change handlers drive the dependent storage location
                    // filter.
                    obj.OnRefClicked = "warehouseRefClicked";
                    obj.OnRefChanged = "warehouseRefChanged";
                }
            }
            // The location branch reads the Warehouse.ID filter's current Value, not its state
            // from an earlier call.
            if (o.PlanItem.SearchItem.FieldName == "InventoryLocation.ID")
            {
                MultiRefTextBox obj = o.SearcherControl1 as MultiRefTextBox;
                if (obj != null)
                {
                    // The location control gets OnRefClick, a different event from the
                    // OnRefClicked and OnRefChanged used for the warehouse.
                    obj.OnRefClick = "inventoryLocationRefClick";
                    // The Warehouse.ID filter may not be part of the plan; in that case whRef is
                    // null and the location reference is left editable.
                    MultiRefTextBox whRef = this.SearchControl.SearchPlanControl.FilterControls["Warehouse.ID"] != null
                        ? this.SearchControl.SearchPlanControl.FilterControls["Warehouse.ID"].SearcherControl1 as MultiRefTextBox : null;
                    //仓库初始化值为空，设置只读状态
                    if (whRef != null && whRef.Value == null)
                    {
                        // This only sets ReadOnly to true; nothing in this method sets it back to
                        // false.
                        obj.ReadOnly = true;
                    }
                }                                                                            
           }
        }

        /// <summary>
        /// Same personalization as RDSInventoryDetailRptSearch: no display style panel, and
        /// grouping is not exclusive with filtering.
        /// </summary>
        protected override void PersonalizeReportSearchControl()
        {
            //保留显示方式下条件的个性化设置，否则保存的数据库中显示方式乱了
            //当然名字为确定其他的实际上存在数据库中相应地也为0，但这样会导致上次操作保存的显示方法变化
            //所以屏蔽了这种个性化设置
            this.SearchControl.ReportOptionControl.DisplayStylePanel.Visible = false;
            this.SearchControl.GroupSumItemControl.IsMutexWithFilter = false;
        }
    }
    /// <summary>
    /// Position total search view. It has the same warehouse/location wiring as
    /// RDSPositionDetailRptSearch but an empty personalization hook.
    /// </summary>
    internal class RDSPositionTotalRptSearch : TReportSearchViewBase
    {
        /// <summary>
        /// Same per-field branches as the detail version; see the comments there for the handler
        /// names and the read-only rule.
        /// </summary>
        protected override void SetControlState(FilterControl o, EventArgs ev)
        {
            if (o.PlanItem.SearchItem.FieldName == "Warehouse.ID")
            {
                MultiRefTextBox obj = o.SearcherControl1 as MultiRefTextBox;
                if (obj != null)
                {
                    obj.OnRefClicked = "warehouseRefClicked";
                    obj.OnRefChanged = "warehouseRefChanged";
                }
            }
            if (o.PlanItem.SearchItem.FieldName == "InventoryLocation.ID")
            {
                MultiRefTextBox obj = o.SearcherControl1 as MultiRefTextBox;
                if (obj != null)
                {
                    obj.OnRefClick = "inventoryLocationRefClick";
                    // The Warehouse.ID entry is read twice from FilterControls, once for the null
                    // test and once to take its SearcherControl1.
                    MultiRefTextBox whRef = this.SearchControl.SearchPlanControl.FilterControls["Warehouse.ID"] != null
                        ? this.SearchControl.SearchPlanControl.FilterControls["Warehouse.ID"].SearcherControl1 as MultiRefTextBox : null;
                    //仓库初始化值为空，设置只读状态
                    if (whRef != null && whRef.Value == null)
                    {             
                        obj.ReadOnly = true;
                    }
                }                                                                            
           }
        }

        /// <summary>
        /// Empty and without a base call, so the display style panel and group/filter exclusivity
        /// stay as the search control otherwise has them.
        /// </summary>
        protected override void PersonalizeReportSearchControl()
        {       
        }
    }

    /// <summary>
    /// Running account search view. It hides both the group/sum control and the display style
    /// panel.
    /// </summary>
    internal class RDSRunningAccountRptSearch : TReportSearchViewBase
    {
        protected override void PersonalizeReportSearchControl()
        {
            // The running account report offers no group/sum settings.
            this.SearchControl.GroupSumItemControl.Visible = false;
            //保留显示方式下条件的个性化设置，否则保存的数据库中显示方式乱了
            //当然名字为确定其他的实际上存在数据库中相应地也为0，但这样会导致上次操作保存的显示方法变化
            //所以屏蔽了这种个性化设置
            this.SearchControl.ReportOptionControl.DisplayStylePanel.Visible = false;
        }
    }
    /// <summary>
    /// Only exposes a static Ajax method; the rest of this search page's behaviour comes from
    /// TReportSearchViewBase.
    /// </summary>
    internal class ObsoleteMaterialRptSearch : TReportSearchViewBase
    {
        /// <summary>
        /// The AjaxMethod attribute exposes this static method to the page's client script through
        /// the Ajax library.
        /// </summary>
        [AjaxPro.AjaxMethod]
        public static string GetSystemBeginFormatDate()
        {
            // The same service instance supplies the stock function value that is passed back into
            // GetSystemBeginDateTime.
            ICommonOfStock service = ServiceFactory.getService(typeof(ICommonOfStock)) as ICommonOfStock;
            // Returns the stock system start date as yyyy-MM-dd for the page script. The date uses
            // a fixed format so the client can parse it independently of server culture.
            return service.GetSystemBeginDateTime(service.GetStockFunction()).ToString("yyyy-MM-dd");
        }
    }
    /// <summary>
    /// Summary search view. It limits the group/sum control to one horizontal item and hides the
    /// column settings button.
    /// </summary>
    internal class RDSSummaryRptSearch : TReportSearchViewBase
    {
        protected override void PersonalizeReportSearchControl()
        {
            this.SearchControl.GroupSumItemControl.MaxHorizontalCount = 1;

            this.SearchControl.GroupSumItemControl.MaxHorizontalCount = 1;
            this.ReportColumnSetButton.Visible = false;
        }
        /// <summary>
        /// Before a search, the saved ST_RDSSummaryRpt solution for the current user has its
        /// user-defined settings cleared and is written back, so earlier custom settings do not
        /// carry into the new query.
        /// </summary>
        private void RDSSummaryRptSearch_Pre_SearchBtnClick(object sender, System.EventArgs e)
        {
            // The solution is found by this fixed report name together with the current user's ID,
            // so only that user's saved solution is changed.
            string reportName = "ST_RDSSummaryRpt";
            object userID = LoginInfoHelper.GetUserID();
            IReportService service = ServiceFactory.getService(typeof(IReportService)) as IReportService;
            ReportSolution solution = TReportControler.GetReportSolutionFromName(reportName, userID);
            // An empty string, not null, is stored as Userdefined.
            solution.Userdefined = "";
            // EditReportSolution saves the change; without it the cleared value would exist only
            // on the loaded object.
            service.EditReportSolution(solution);
        }

    }

}




namespace Ufida.T.ST.Report.LANVAVIA.ReportSearch.DetailRptSearch
{
    using Ufida.T.EAP.SearchControl;
    using Ufida.T.EAP.WebControls;
    using Ufida.T.BAP.Web.Report;
    using Ufida.T.BAP.Util;
    using System;
    /// <summary>
    /// Transfer voucher detail search view. After base setup it removes any default restriction
    /// from the in and out warehouse lookups.
    /// </summary>
    internal class TransVoucherDetailRptSearch : TReportSearchViewBase
    {
        public override void Init(TReportSearchControllerContext searchContext)
        {
            base.Init(searchContext);
            // FindFilterControlByName can return null, for example when no filter of that name and
            // type is in the plan, so each warehouse filter is handled only if present.
            MultiRefTextBox inWarehouse = this.SearchManager.FindFilterControlByName<MultiRefTextBox>("InWarehouse.ID");
            if (inWarehouse != null)
            {
                // Both warehouse lookups are cleared of any default restriction, so transfers can
                // list all warehouses for either the receiving or the sending side.
                inWarehouse.DropDownWhere = string.Empty;
                inWarehouse.RefWhere = string.Empty;
            }
            // The out-warehouse filter is cleared the same way, independently of whether the
            // in-warehouse one was found.
            MultiRefTextBox outWarehouse = this.SearchManager.FindFilterControlByName<MultiRefTextBox>("OutWarehouse.ID");
            if (outWarehouse != null)
            {
                outWarehouse.DropDownWhere = string.Empty;
                outWarehouse.RefWhere = string.Empty;
            }
        }

    }
}


namespace Ufida.T.ST.Report.LANVAVIA
{
    using Ufida.T.EAP.SearchControl;
    using Ufida.T.EAP.WebControls;
    using Ufida.T.BAP.Web.Report;
    using Ufida.T.BAP.Util;
    using Ufida.T.LANVAVIA.Util;
    using Ufida.T.CBO.BaseData.RefModelDTO.CustomerRef;
    using Ufida.T.SM.AccountInfo.DTO;
    using Ufida.T.CBO.BaseData.DTO;
    using Ufida.T.CBO.BaseData.RefModelDTO.VendorRef;
    using Ufida.T.SM.AccountOption.DTO;
    using Ufida.T.CBO.BaseData.RefModelDTO;
    using Ufida.T.LANVAVIA.UA;
    using System;
    using System.Collections.Generic;
    using Ufida.T.EAP.Report.Model;
    using Ufida.T.EAP.Report.DTO;
    using Ufida.T.EAP.DataStruct.Context;
    using Ufida.T.EAP.ErrorInfo;
    using Ufida.T.BAP.Base;
    using Ufida.T.EAP.Aop;
    using Ufida.T.EAP.CommonInterface.SystemManagement;
    using Ufida.T.SM.AccountOption.Interface;
    using Ufida.T.ST.Interface;
    using Ufida.T.EAP.Report.Interface;

    /// <summary>
    /// Adds nothing to TReportSearchViewBase; the explicit parameterless constructor has an empty
    /// body.
    /// </summary>
    internal class RDSTempValueRptSearch : TReportSearchViewBase
    {
        public RDSTempValueRptSearch()
        {
        }

    }

    /// <summary>
    /// Trace search view. It restricts the voucher type and business type lookups to fixed code
    /// lists, hides the display style and group/sum settings, and exposes two static Ajax methods
    /// to the page script. The version type is read from the session when the object is built.
    /// </summary>
    public class RDSTraceRptSearch : TReportSearchViewBase
    {
        [AjaxPro.AjaxMethod]
        public static bool IsWarehouseShow()
        {
            // 库存发出计价方式为【从明细库存中领用】时，Rpt中增加参数（仓库）；计价方式为其他，则不需要这个参数。
            AccountInfo accountInfo = ServiceFactory.getService(typeof(AccountInfo)) as AccountInfo;
            // The PriceMode option is read under module ST. The result is cast directly to
            // AccInformationDTO, so a result of another type throws InvalidCastException.
            AccInformationDTO accountDTO = (AccInformationDTO)accountInfo.GetAccountInfo("ST", "PriceMode");

            // A PriceMode account option value of "0" means the warehouse parameter is shown; any
            // other value hides it.
            if (accountDTO.Value == "0")
            {
                return true;
            }
            else
            {
                return false;
            }
        }

		/// <summary>
		/// Same as ObsoleteMaterialRptSearch.GetSystemBeginFormatDate: the stock system start date
		/// as yyyy-MM-dd.
		/// </summary>
		[AjaxPro.AjaxMethod]
        public static string GetSystemBeginFormatDate()
        {
			ICommonOfStock service = ServiceFactory.getService(typeof(ICommonOfStock)) as ICommonOfStock;  
            return service.GetSystemBeginDateTime(service.GetStockFunction()).ToString("yyyy-MM-dd");
        }       
        public RDSTraceRptSearch()
        {
            // This runs in the constructor, so a missing session user throws SessionException
            // before the search view is built, rather than falling back to -1.
            this.versionType = VersionContorlByVersionType();
        }
        /// <summary>
        /// Unlike the field-name checks in other search views, this looks up the VoucherType.ID and
        /// BusinessType.ID controls by name on every call. Their where-expressions are therefore
        /// rebuilt and reassigned each time any filter control's state is set.
        /// </summary>
        protected override void SetControlState(FilterControl o, System.EventArgs ev)
        {
            MultiRefTextBox cusRef = this.SearchManager.FindFilterControlByName<MultiRefTextBox>("VoucherType.ID");
            if (cusRef != null)
            {
                // The reference lookup is limited to the voucher type codes that
                // GetVoucherTypeRefWhere lists; the leading colon is kept as part of the
                // expression string passed to the control.
                cusRef.RefWhere = ":VoucherTypeDTO.Code in(" + this.GetVoucherTypeRefWhere()+ ")";
            }
                MultiRefTextBox busiTypeRef = this.SearchManager.FindFilterControlByName<MultiRefTextBox>("BusinessType.ID");
            // The result reads ":(BusiTypeDTO.Code in('11',...,'16','42','03') or
            // BusiTypeDTO.isSystem = '0')". Business types whose isSystem is '0' are allowed in
            // addition to the listed codes.
            if (busiTypeRef != null)
            {
                //根据业务类型-过滤所有的系统生成的业务类型
                busiTypeRef.RefWhere = ":(BusiTypeDTO.Code in(" + this.GetBusiTypeRefWhere() + ") or BusiTypeDTO.isSystem = '0')";
            }
            // 如果是 CGT版本
            if (versionType ==1)
            {
                // versionType is 1 only when VersionContorlByVersionType mapped
                // VersionTypeEnum.Cloud.
                this.CGTStdReportPropertyVisibility();
            }
        }

        /// <summary>
        /// Set once in the constructor: -1 when there is no user, 1 to 5 for Cloud, Ent, Pla, Prof
        /// and Std, and -2 for any other enum value.
        /// </summary>
        private int versionType;

        // 根据版本类型控制属性的显示与否
        private int VersionContorlByVersionType()
        {

           UserInfo currentuser=   this.GetUserInfoByCallType();
           if (currentuser == null)
           {
               return -1;
           }

           // Of the mapped values, only 1 is tested in this class, in SetControlState.
           VersionTypeEnum vt = currentuser.VersionType;
           switch (vt)
           {
               case VersionTypeEnum.Cloud:
                   return 1;

               case VersionTypeEnum.Ent:
                   return 2;

               case VersionTypeEnum.Pla:
                   return 3;

               case VersionTypeEnum.Prof:
                   return 4;

               case VersionTypeEnum.Std:
                   return 5;

               default:
                   return -2;
           }

           
        }

        /// <summary>
        /// 从Session中获得UserInfo
        /// </summary>
        /// <returns>UserInfo</returns>
        private UserInfo GetUserInfoByCallType()
        {
            // The session entry is cast directly, so a value of another type throws
            // InvalidCastException. A missing entry gives null, which leads to the
            // SessionException below.
            UserInfo ui = (UserInfo)(System.Web.HttpContext.Current.Session["UserInfo"]);
            if (ui != null)
            {
                return ui;
            }
            else
            {
                throw new SessionException();
            }

        }

        // 云服务版专属的查询条件，控制单据类型
        private void CGTStdReportPropertyVisibility()
        {
            // The control is looked up by name and may be absent from the plan, so the null check
            // keeps the restriction optional.
            RefComboBox txtSourceVoucherType = this.SearchManager.FindFilterControlByName<RefComboBox>("SourceVoucherType.ID");
            if (txtSourceVoucherType != null)
            {
                // The "1 = 1 and" prefix keeps the expression valid when it is joined to other
                // conditions; only the three listed source voucher codes remain selectable.
                txtSourceVoucherType.DropDownWhere = " 1 = 1 and VoucherTypeDTO.Code in ('ST1032','ST1034','ST1033')";
            }
           
        }
       /// Code 帮助生成表达式
        private string GetBusiTypeRefWhere()
        {
            // Each code keeps its own single quotes, so the pieces can be joined with commas
            // straight into the IN list of the where-expression.
            List<string> stringBusiType = new List<string>();
            string defaultBusinessType = "'11','08','13','14','07','26','09','27','24','10','01','16'";
            //存储了所有允许的业务类型
            string[] temp = defaultBusinessType.Split(new string[] { "," }, StringSplitOptions.RemoveEmptyEntries);
            // The split yields twelve quoted codes, from '11' to '16'.
            stringBusiType.AddRange(temp);
            //特例 其他出库单
            stringBusiType.Add("'42'");
            // 暂估入库单
            stringBusiType.Add("'03'");
            // Result: the 12 default codes followed by '42' and '03', 14 items ending in
            // ...,'16','42','03'.
            return string.Join(",",stringBusiType.ToArray());

        }
        /// <summary>
        /// Six fixed voucher type codes are always included. Each pair below then adds one code of
        /// the pair, depending on whether the purchase ("pu") or sales ("sa") merge process option
        /// is on, and removes the other, so only one code of each pair is ever present. The result
        /// has 8 entries.
        /// </summary>
        private string  GetVoucherTypeRefWhere()
        {
            // Example: with the pu merge process off and sa on, the list ends
            // ...,'ST1022','ST1001','SA04'. In the summary's terms, the six fixed codes come
            // first, then one code from each pair.
            List<string> strinVoucherType = new List<string>();
            strinVoucherType.Add("'ST1024'");
            strinVoucherType.Add("'ST1004'");
            strinVoucherType.Add("'ST1031'");
            strinVoucherType.Add("'SYS0911'");
            strinVoucherType.Add("'ST1002'");
            strinVoucherType.Add("'ST1022'");
            // When the "pu" merge process is off, ST1001 is listed; when it is on, PU03 is listed.
            if (!GetSystemOption.HasMergeProcess("pu"))
            {
                strinVoucherType.Add("'ST1001'");
                // List.Remove on an item that is not in the list leaves the list unchanged and
                // returns false.
                strinVoucherType.Remove("'PU03'");
                
            }
            else
            {
                strinVoucherType.Add("'PU03'");
                strinVoucherType.Remove("'ST1001'");
            }
            //10.8版本为了方便用户使用，销售发出单可以获取销售的数据。
            if (!GetSystemOption.HasMergeProcess("sa"))
            {
                strinVoucherType.Add("'ST1021'");
                strinVoucherType.Remove("'SA04'");
            }
            else
            {
                strinVoucherType.Add("'SA04'");
                strinVoucherType.Remove("'ST1021'");

            }
            // The joined string goes inside "in(...)" in SetControlState. For example, with both
            // options off it gives ...,'ST1022','ST1001','ST1021'.
            return string.Join(",", strinVoucherType.ToArray());

        }
        /// <summary>
        /// Both the display style panel and the group/sum control are hidden for the trace report.
        /// </summary>
        protected override void PersonalizeReportSearchControl()
        {
            //保留显示方式下条件的个性化设置，否则保存的数据库中显示方式乱了
            //当然名字为确定其他的实际上存在数据库中相应地也为0，但这样会导致上次操作保存的显示方法变化
            //所以屏蔽了这种个性化设置
            this.SearchControl.ReportOptionControl.DisplayStylePanel.Visible = false;
            this.SearchControl.GroupSumItemControl.Visible = false;
        }
    }
}


namespace Ufida.T.ST.Report.LANVAVIA.ReportSearch.DetailRptSearch
{
    using Ufida.T.EAP.SearchControl;
    using Ufida.T.EAP.WebControls;
    using Ufida.T.BAP.Web.Report;
    using Ufida.T.BAP.Util;
    using System.Web.UI.WebControls;
    using System;

    /// <summary>
    /// Shape voucher detail search view. It binds the IsReverse checkbox and the Inventory.Code
    /// reference to client handlers.
    /// </summary>
    internal class ShapeVoucherDetailRptSearch : TReportSearchViewBase
    {
        protected override void SetControlState(FilterControl o, EventArgs ev)
        {
            if (o.PlanItem.SearchItem.FieldName == "IsReverse")
            {
                CheckBox obj = o.SearcherControl1 as CheckBox;
                if (obj != null)
                {
                    // The page must define IsReverseClicked. It reacts to the "show returns"
                    // checkbox on the client.
                    obj.Attributes["onclick"] = "IsReverseClicked()";
                }
            }

            //存货参照用的KeyField=Code存货编码作参照，参照改变时调用InventoryRefClicked。
            if (o.PlanItem.SearchItem.FieldName == "Inventory.Code")
            {
                // Inventory.Code uses a RefComboBox rather than the MultiRefTextBox of the
                // warehouse filters, so the as-cast targets that type.
                RefComboBox obj = o.SearcherControl1 as RefComboBox;
                if (obj != null)
                {
                    obj.OnRefChanged = "InventoryRefClicked";
                }
            }

        } 

    }
}


namespace Ufida.T.ST.Report.LANVAVIA
{
    using System;
    using System.Collections.Generic;
    using Ufida.T.EAP.SearchControl;
    using Ufida.T.EAP.WebControls;
    using Ufida.T.EAP.Report.Interface;
    using Ufida.T.CBO.Financial.Interface;
    using Ufida.T.CBO.Financial.DTO;
    using Ufida.T.EAP.Report.DTO;
    using Ufida.T.LANVAVIA.UA;
    using Ufida.T.BAP.Web.Report;
    using Ufida.T.BAP.Base;
    using Ufida.T.BAP.Util;
    using Ufida.T.EAP.Aop;
    using Ufida.T.EAP.CommonInterface.SystemManagement;
    using Ufida.T.ST.Interface;
    using Ufida.T.SM.AccountInfo.DTO;
    using Ufida.T.CBO.BaseData.RefModelDTO.InventoryRef;
    using Ufida.T.EAP.SearchControl.Model;
    using System.Data;
    using System.Web.UI.WebControls;
    using Ufida.T.CBO.BaseData.RefModelDTO.DepartmentRef;
    using Ufida.T.CBO.BaseData.RefModelDTO.PersonRef;
    using Ufida.T.CBO.BaseData.RefModelDTO.CustomerRef;
    using Ufida.T.CBO.BaseData.RefModelDTO.VendorRef;
    using Ufida.T.ST.Report.Interface;
    using Ufida.T.EAP.ReportModel;
    using Ufida.T.SM.AccountOption.ServiceAgent;
    using Ufida.T.SM.AccountOption.Interface;
    using Ufida.T.CBO.BaseData.RefModelDTO.WareHouseRef;
    using Ufida.T.LANVAVIA.Util;

    /// <summary>
    /// Revenue/cost analysis search view. It switches the sale invoice type lookup between two enum
    /// sets depending on the SAAccount option.
    /// </summary>
    internal class RevenueCostAnalysisRptSearch : TReportSearchViewBase
    {
        protected override void SetControlState(FilterControl o, EventArgs ev)
        {
            // The invoice type lookup depends on the SAAccount option: value "0" offers the
            // SaleDeliveryInvoiceType enum values, any other value offers SaleInvoiceType. This is
            // evaluated again on every SetControlState call.
            bool isInvoiceAccount = IsInvoiceAccount();
            // Both branches restrict the lookup with a subquery on eap_enum by enum name. They
            // keep the leading colon used by the other RefWhere expressions in this file.
            MultiRefTextBox tbPriceColumn = this.SearchManager.FindFilterControlByName<MultiRefTextBox>("SaleInvoiceType.ID");
            if (tbPriceColumn != null)
            {
                if (isInvoiceAccount)
                {
                    tbPriceColumn.RefWhere = ":idenum in (select id from eap_enum where name ='SaleDeliveryInvoiceType')";
                }
                else
                {
                    tbPriceColumn.RefWhere = ":idenum in (select id from eap_enum where name ='SaleInvoiceType')";
                }
            }

        }

        /// <summary>
        /// Reads the SAAccount option with an empty module name; returns true only when its value
        /// is exactly "0".
        /// </summary>
        public static bool IsInvoiceAccount()
        {
            // Unlike IsWarehouseShow, the service is taken as IAccountOptionService and the module
            // name passed is empty.
            IAccountOptionService accountInfo = ServiceFactory.getService(typeof(IAccountOptionService)) as IAccountOptionService;
            AccInformationDTO accountDTO = accountInfo.GetAccountInfo("", "SAAccount");

            if (accountDTO.Value == "0")
            {
                return true;
            }
            else
            {
                return false;
            }
        }
    }
}


namespace Ufida.T.ST.Report.LANVAVIA.ReportSearch.DetailRptSearch
{
    using Ufida.T.EAP.SearchControl;
    using Ufida.T.EAP.WebControls;
    using Ufida.T.BAP.Web.Report;
    using Ufida.T.BAP.Util;
    using System.Web.UI.WebControls;
    using System;
    using System.Collections.Generic;
    using Ufida.T.CBO.Financial.Interface;
    using Ufida.T.CBO.Financial.DTO;
    using Ufida.T.EAP.Report.DTO;

    /// <summary>
    /// Assembly/disassembly detail search view. It has the same client wiring as
    /// ShapeVoucherDetailRptSearch for IsReverse and Inventory.Code.
    /// </summary>
    internal class AssemDetachDetailRptSearch : TReportSearchViewBase
    {
        protected override void SetControlState(FilterControl o, EventArgs ev)
        {
            if (o.PlanItem.SearchItem.FieldName == "IsReverse")
            {
                CheckBox obj = o.SearcherControl1 as CheckBox;
                if (obj != null)
                {
                    // IsReverseClicked must exist in this page's script.
                    obj.Attributes["onclick"] = "IsReverseClicked()";
                }
            }
            
            //存货参照用的KeyField=Code存货编码作参照，参照改变时调用InventoryRefClicked。
            if (o.PlanItem.SearchItem.FieldName == "Inventory.Code")
            {
                // As in the shape voucher search, a control of another type yields null and gets
                // no handler.
                RefComboBox obj = o.SearcherControl1 as RefComboBox;
                if (obj != null)
                {
                    obj.OnRefChanged = "InventoryRefClicked";
                }
            }

        } 

    }
}


namespace Ufida.T.ST.Report.LANVAVIA.ReportSearch.SumRptSearch
{
    using Ufida.T.EAP.SearchControl;
    using Ufida.T.EAP.WebControls;
    using Ufida.T.BAP.Web.Report;
    using Ufida.T.BAP.Util;
    using System.Web.UI.WebControls;
    using System;
    using System.Collections.Generic;
    using Ufida.T.CBO.Financial.Interface;
    using Ufida.T.CBO.Financial.DTO;
    using Ufida.T.EAP.Report.DTO;

    /// <summary>
    /// Like the detail version, but when the show-returns box is already checked while controls are
    /// set up, it also makes the warehouse filter editable again.
    /// </summary>
    internal class AssemDetachSumRptSearch : TReportSearchViewBase
    {
        protected override void SetControlState(FilterControl o, EventArgs ev)
        {
            if (o.PlanItem.SearchItem.FieldName == "IsReverse")
            {
                CheckBox obj = o.SearcherControl1 as CheckBox;
                if (obj != null)
                {
                    obj.Attributes["onclick"] = "IsReverseClicked()";
                    //解决选中“显示退货”后，进入查询表达式，无法“清除”条件表达式中仓库为空的bug。
                    if (obj.Checked == true && this.SearchControl.SearchPlanControl.FilterControls["Warehouse.ID"] != null)
                    {
                        // A hard cast is used here, so this throws if the Warehouse.ID filter
                        // holds a control other than MultiRefTextBox.
                        MultiRefTextBox WarehouseReftctControl = (MultiRefTextBox)this.SearchControl.SearchPlanControl.FilterControls["Warehouse.ID"].SearcherControl1;
                        // This only clears ReadOnly. If IsReverse is unchecked, the warehouse
                        // control keeps whatever state it already had.
                        WarehouseReftctControl.ReadOnly = false;
                    }
                }
            }

            //存货参照用的KeyField=Code存货编码作参照，参照改变时调用InventoryRefClicked。
            if (o.PlanItem.SearchItem.FieldName == "Inventory.Code")
            {
                // Same Inventory.Code handler as the detail search.
                RefComboBox obj = o.SearcherControl1 as RefComboBox;
                if (obj != null)
                {
                    obj.OnRefChanged = "InventoryRefClicked";
                }
            }
        } 

    }
}


namespace Ufida.T.ST.Report.LANVAVIA.ReportSearch.SumRptSearch
{
    using Ufida.T.EAP.SearchControl;
    using Ufida.T.EAP.WebControls;
    using Ufida.T.BAP.Web.Report;
    using Ufida.T.BAP.Util;
    using System;
    using Ufida.T.LANVAVIA.Util;

    /// <summary>
    /// Transfer voucher summary search view. It has the same warehouse lookup clearing as
    /// TransVoucherDetailRptSearch.
    /// </summary>
    internal class TransVoucherSumRptSearch : TReportSearchViewBase
    {

        public override void Init(TReportSearchControllerContext searchContext)
        {
            base.Init(searchContext);
            // Same as in the transfer detail search: clearing the where clauses lets any warehouse
            // be chosen for either side.
            MultiRefTextBox inWarehouse = this.SearchManager.FindFilterControlByName<MultiRefTextBox>("InWarehouse.ID");
            if (inWarehouse != null)
            {
                inWarehouse.DropDownWhere = string.Empty;
                inWarehouse.RefWhere = string.Empty;
            }
            MultiRefTextBox outWarehouse = this.SearchManager.FindFilterControlByName<MultiRefTextBox>("OutWarehouse.ID");
            if (outWarehouse != null)
            {
                outWarehouse.DropDownWhere = string.Empty;
                outWarehouse.RefWhere = string.Empty;
            }
        }
    }
}


namespace Ufida.T.ST.Report.LANVAVIA.ReportSearch.SumRptSearch
{
    using Ufida.T.EAP.SearchControl;
    using Ufida.T.EAP.WebControls;
    using Ufida.T.BAP.Web.Report;
    using Ufida.T.BAP.Util;
    using System.Web.UI.WebControls;
    using System;
    using System.Collections.Generic;
    using Ufida.T.CBO.Financial.Interface;
    using Ufida.T.CBO.Financial.DTO;
    using Ufida.T.EAP.Report.DTO;

    /// <summary>
    /// Shape voucher summary search view. It behaves the same as AssemDetachSumRptSearch, including
    /// reopening the warehouse filter when returns are shown.
    /// </summary>
    internal class ShapeVoucherSumRptSearch : TReportSearchViewBase
    {
        protected override void SetControlState(FilterControl o, EventArgs ev)
        {
            if (o.PlanItem.SearchItem.FieldName == "IsReverse")
            {
                CheckBox obj = o.SearcherControl1 as CheckBox;
                if (obj != null)
                {
                    obj.Attributes["onclick"] = "IsReverseClicked()";
                    //解决选中“显示退货”后，进入查询表达式，无法“清除”条件表达式中仓库为空的bug。
                    if (obj.Checked == true && this.SearchControl.SearchPlanControl.FilterControls["Warehouse.ID"] != null)
                    {
                        // The cast works as in AssemDetachSumRptSearch: it throws
                        // InvalidCastException if the Warehouse.ID searcher control is not a
                        // MultiRefTextBox.
                        MultiRefTextBox WarehouseReftctControl = (MultiRefTextBox)this.SearchControl.SearchPlanControl.FilterControls["Warehouse.ID"].SearcherControl1;
                        WarehouseReftctControl.ReadOnly = false;
                    }
                }
            }

            //存货参照用的KeyField=Code存货编码作参照，参照改变时调用InventoryRefClicked。
            if (o.PlanItem.SearchItem.FieldName == "Inventory.Code")
            {
                RefComboBox obj = o.SearcherControl1 as RefComboBox;
                if (obj != null)
                {
                    obj.OnRefChanged = "InventoryRefClicked";
                }
            }
        } 

    }
}



namespace Ufida.T.ST.Report.LANVAVIA
{
    using System;
    using System.Collections.Generic;
    using System.Reflection;
    using System.Web.UI.WebControls;
    using Ufida.T.BAP.Base;
    using Ufida.T.BAP.Util;
    using Ufida.T.BAP.Web.Report;
    using Ufida.T.CBO.BaseData.RefModelDTO;
    using Ufida.T.CBO.BaseData.RefModelDTO.CustomerRef;
    using Ufida.T.CBO.BaseData.RefModelDTO.VendorRef;
    using Ufida.T.EAP.Privilege.Interface.PrivilegeRefs;
    using Ufida.T.EAP.ReportModel;
    using Ufida.T.EAP.SearchControl;
    using Ufida.T.EAP.WebControls;
    using Ufida.T.SM.AccountInfo.DTO;
    using Ufida.T.SM.AccountOption.DTO;
    using Ufida.T.SM.AccountOption.ServiceAgent;
    using Ufida.T.LANVAVIA.UA;
    using Ufida.T.EAP.Report.Interface;
    using Ufida.T.LANVAVIA.Util;
    using Ufida.T.BAP.Web;
    using Ufida.T.EAP.Report.DTO;
    using Ufida.T.EAP.Report.Control;
    using Ufida.T.ST.Interface;
    using Ufida.T.CBO.Financial.Interface;
    using Ufida.T.EAP.Aop;
    using Ufida.T.CBO.Financial.DTO;
    using Ufida.T.ST.DTO;
    using Ufida.T.ST.Report.DTO;
    using ReportSolution = Ufida.T.EAP.ReportModel.ReportSolution;

    /// <summary>
    /// Current stock search view built on ReportWithSimpleSearch rather than TReportSearchViewBase.
    /// </summary>
    internal class CurrentStockRptSearch : ReportWithSimpleSearch
    {
        
        public override void InitPage()
        {
            // Reflection is used so that this still works with search controls that lack a
            // MustNotCheckHasGroup property; in that case nothing is set. base.InitPage is not
            // called here.
            System.Type memberInfo = this.SearchControl.GetType();
            // GetProperty(string) searches public properties only, so a non-public
            // MustNotCheckHasGroup is treated as absent.
            PropertyInfo property = memberInfo.GetProperty("MustNotCheckHasGroup");
            if (property != null)
            {
                // The null index argument marks a non-indexed property. SetValue throws if the
                // property has no setter or cannot accept a boolean.
                property.SetValue(this.SearchControl, true, null);
            }
        }

        /// <summary>
        /// Clears Userdefined both on the live context solution and on a freshly loaded
        /// ST_CurrentStockRpt solution for the user, then saves only the loaded one.
        /// </summary>
        private void CurrentStockRptSearch_Pre_SearchBtnClick(object sender, System.EventArgs e)
        {
            string reportName = "ST_CurrentStockRpt";
            object userID = LoginInfoHelper.GetUserID();
            IReportService service = ServiceFactory.getService(typeof(IReportService)) as IReportService;
            ReportSolution solution = TReportControler.GetReportSolutionFromName(reportName, userID);
            // Context.ReportSolution is cleared as well, since only the loaded solution is passed
            // to EditReportSolution.
            this.Context.ReportSolution.Userdefined = "";
            solution.Userdefined = "";
            service.EditReportSolution(solution);
        }
    }
}



namespace Ufida.T.ST.Report.LANVAVIA
{
    using Ufida.T.EAP.SearchControl;
    using Ufida.T.EAP.WebControls;
    using Ufida.T.BAP.Web.Report;
    using Ufida.T.EAP.ReportModel;
    using Ufida.T.BAP.Util;
    using System.Web.UI.WebControls;
    using System.Reflection;

    /// <summary>
    /// Inventory cost analysis search view. It hides the group/sum control and wires the cost
    /// checkboxes and fluctuation inputs to client handlers.
    /// </summary>
    internal class InvCostAnalysisRptSearchController : TReportSearchViewBase
    {
        /// <summary>
        /// Hides the whole group/sum control, so this report offers no grouping choices on the
        /// search page.
        /// </summary>
        protected override void PersonalizeReportSearchControl()
        {
           ((WebControl)this.SearchControl.GroupSumItemControl).Visible = false;

        }

        /// <summary>
        /// Only forwards to base.Init and adds no setup of its own.
        /// </summary>
        public override void Init(TReportSearchControllerContext searchContext)
        {
            base.Init(searchContext);
        }

        /// <summary>
        /// Each branch matches one field name. Handlers are attached with Attributes.Add, and the
        /// two fluctuation inputs look up the CostFluxLarge checkbox to decide their initial
        /// read-only state.
        /// </summary>
        protected override void SetControlState(FilterControl o, System.EventArgs ev)
        {
          

            // The three "zero cost or lost quantity" checkboxes share one client handler,
            // onCheckBoxClick, which the page must define.
            if (o.PlanItem.SearchItem.FieldName == "IsVoucherCostZero")
            {
                CheckBox obj = o.SearcherControl1 as CheckBox;
                if (obj != null)
                {
                    obj.Attributes.Add("onclick", "onCheckBoxClick();");
                }
            }
            // Same handler as IsVoucherCostZero.
            if (o.PlanItem.SearchItem.FieldName == "IsFinalCostZero")
            {
                CheckBox obj = o.SearcherControl1 as CheckBox;
                if (obj != null)
                {
                    obj.Attributes.Add("onclick", "onCheckBoxClick();");
                }
            }

            // Same handler again for the lost-quantity checkbox.
            if (o.PlanItem.SearchItem.FieldName == "IsFinalQuantityLose")
            {
                CheckBox obj = o.SearcherControl1 as CheckBox;
                if (obj != null)
                {
                    obj.Attributes.Add("onclick", "onCheckBoxClick();");
                }
            }

            // Toggling the large cost fluctuation box drives costFluxLargeChange, which must
            // unlock the two dependent controls below.
            if (o.PlanItem.SearchItem.FieldName == "CostFluxLarge")
            {
                CheckBox obj = o.SearcherControl1 as CheckBox;
                if (obj != null)
                {
                    obj.Attributes.Add("onclick", "costFluxLargeChange();");
                }
            }

            // The fluctuation value and range stay read-only while "large cost fluctuation" starts
            // unchecked; if that checkbox is not in the plan they stay editable.
            if (o.PlanItem.SearchItem.FieldName == "CostFluxValue")
            {
                // CostFluxValue uses a RefComboBox, unlike the TextBox of CostFluxRange below.
                RefComboBox obj = o.SearcherControl1 as RefComboBox;
                if (obj != null)
                {
                    CheckBox costFluxLarge = this.SearchControl.SearchPlanControl.FilterControls["CostFluxLarge"] != null
                            ? this.SearchControl.SearchPlanControl.FilterControls["CostFluxLarge"].SearcherControl1 as CheckBox : null;
                    //如果“大幅度成本变动”初始默认是不选中的，则单据是否必须审核的下拉框只读
                    if (costFluxLarge != null && costFluxLarge.Checked == false)
                    {
                        // The value control is only made read-only here; nothing in this method
                        // clears ReadOnly.
                        obj.ReadOnly = true;
                    }
                }
            }

            if (o.PlanItem.SearchItem.FieldName == "CostFluxRange")
            {
                // The range is a plain TextBox; a control of another type gets neither the change
                // handler nor the read-only state.
                TextBox obj = o.SearcherControl1 as TextBox;
                if (obj != null)
                {
                    // The range text box also reports edits to CostFluxRangeValueChange on the
                    // client.
                    obj.Attributes.Add("onchange", "CostFluxRangeValueChange();");
                    CheckBox costFluxLarge = this.SearchControl.SearchPlanControl.FilterControls["CostFluxLarge"] != null
                            ? this.SearchControl.SearchPlanControl.FilterControls["CostFluxLarge"].SearcherControl1 as CheckBox : null;
                    //如果“大幅度成本变动”初始默认是不选中的，则单据比例阀值控件只读
                    if (costFluxLarge != null && costFluxLarge.Checked == false)
                    {
                        // As for CostFluxValue, read-only is set only when the CostFluxLarge
                        // checkbox exists and starts unchecked.
                        obj.ReadOnly = true;
                    }
                }
            }
        }

    }
}
