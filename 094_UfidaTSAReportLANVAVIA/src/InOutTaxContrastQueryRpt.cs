/*
 * Supports an input/output tax reconciliation report. HandleTable_UserDef fills four total fields
 * from a service query over a date range and a marketing-organisation filter. When the page is
 * opened from another report, Init prepares the current user's advanced search plan and groups it
 * by inventory code alone. GetUserDefinedInfo turns the parameter arrays that the source report
 * put in session into an OR-of-ANDs condition, built by getWhereSql. HandleAssociateSearch formats
 * the text shown for each carried search item. ClearSimpleSearchValueWhenAdvancedSearchClick
 * empties the voucher-date range when the search style is not simple.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;

using Ufida.T.EAP.MDD.Common;
using Ufida.T.EAP.MDD.Common.Dict.Entity;

using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.Report.DTO;
using Ufida.T.BAP.Base.Report;
using Ufida.T.BAP.Base.Util;

using Ufida.T.BAP.Web.Report;
using Ufida.T.EAP.ReportExt;
using Ufida.T.EAP.UDTFramework;
using Ufida.T.EAP.WebControls;
using Ufida.T.SA.Report.Interface;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.EAP.Privilege.DTO;
using Ufida.T.EAP.Domains;
using Ufida.T.ST.Interface;
using Ufida.T.EAP.Common;
using Ufida.T.ST.DTO;
using Ufida.T.EAP.Query.Interface;
using Ufida.T.SA.Interface;

namespace Ufida.T.SA.Report.LANVAVIA
{
    /// <summary>
    /// 进销项对账查询机
    /// </summary>
    public class InOutTaxContrastQueryRpt : SAReportWithSimpleSearchBase
    {
        protected override void ClearSimpleSearchValueWhenAdvancedSearchClick()
        {
            DateSelectDropDown searchRefVoucherDate =
              SearchManager.FindFilterControlByName<DateSelectDropDown>("VoucherDate");
            // Both ends of the range are cleared, but only when the control exists and the current
            // style is not Simple.
            if (this.CurrentSearchStyle != SearchStyle.Simple && searchRefVoucherDate != null)
            {
                searchRefVoucherDate.Value = null;
                searchRefVoucherDate.Value2 = null;
            }
        }
        /// <summary>
        /// 获取查询条件sql
        /// </summary>
        /// <param name="searchPlanInfo"></param>
        /// <returns></returns>
        private string GetSearchWhereSql(SearchPlanInfo searchPlanInfo)
        {

            ISaleOrderTraceToolService service = ServiceFactory.getService(typeof(ISaleOrderTraceToolService)) as ISaleOrderTraceToolService;

            //营销组织
            return service.GetChildMarketingOrganSql("Invoice.IdmarketingOrgan", "", searchPlanInfo);

        }
        protected override IList<CarriedItemInfo> HandleTable_UserDef(IList<CarriedItemInfo> userDefs)
        {
            IInOutTaxContrastQueryRpt contrastRptSerivce = ServiceFactory.getService(typeof(IInOutTaxContrastQueryRpt)) as IInOutTaxContrastQueryRpt;
            string startDate;
            string endDate;

            // The default range is used when the page has not been searched or the plan has no
            // VoucherDate item; otherwise the plan's own begin and end values are used.
            if (Context != null
                && (Context.QueryString["IsSearched"] == null
                || Context.SearchPlanInfo.SearchPlanItems["VoucherDate"] == null))
            {
                DateTime toDay = LoginInfoHelper.GetLoginDate();
                // AddDays(1 - Day) moves back to the first of the login month. On the 15th it adds
                // -14 and lands on the 1st. The range runs from midnight on that day to 23:59:59
                // on the login date.
                startDate = toDay.AddDays(1 - toDay.Day).ToString("yyyy-MM-dd") + " 00:00:00";
                endDate = toDay.ToString("yyyy-MM-dd") + " 23:59:59"; ;

            }
            else
            {
              // The plan's begin and end values get the same time suffixes, so the whole end day
              // is included.
              startDate = Context.SearchPlanInfo.SearchPlanItems["VoucherDate"].BeginValue + " 00:00:00";
              endDate = Context.SearchPlanInfo.SearchPlanItems["VoucherDate"].EndValue + " 23:59:59";
            }



            string oql = "";
            //营销组织
            SearchPlanInfo searchPlanInfo = Context.SearchPlanInfo;
            oql = this.GetSearchWhereSql(searchPlanInfo);

            // The query gets the date range, the user id and the organisation condition. Only the
            // first row of its result is read.
            DataTable amont = contrastRptSerivce.searchTotalAmont(startDate, endDate, Context.UserID, oql);
            string retainedAmount = "";
            string curOutInvoiceAmount;
            string curInInvoiceAmount;
            string balanceAmount = retainedAmount;
            curInInvoiceAmount = curOutInvoiceAmount = curInInvoiceAmount = retainedAmount;
            // Columns 0 to 3 are read in order as retained, input-invoice, output-invoice and
            // balance amounts. A DBNull column keeps its default. Any other value is cast to
            // decimal and formatted with two decimals, so 1234.5 becomes "1234.50".
            if (amont.Rows.Count > 0)
            {
                if (!(amont.Rows[0].ItemArray[0] is System.DBNull))
                {
                    retainedAmount = ((decimal)amont.Rows[0].ItemArray[0]).ToString("0.00");
                }
                if (!(amont.Rows[0].ItemArray[1] is System.DBNull))
                {
                    curInInvoiceAmount = ((decimal)amont.Rows[0].ItemArray[1]).ToString("0.00");
                }
                if (!(amont.Rows[0].ItemArray[2] is System.DBNull))
                {
                    curOutInvoiceAmount = ((decimal)amont.Rows[0].ItemArray[2]).ToString("0.00");
                }
                if (!(amont.Rows[0].ItemArray[3] is System.DBNull))
                {
                    balanceAmount = ((decimal)amont.Rows[0].ItemArray[3]).ToString("0.00");
                }
            }
            foreach (CarriedItemInfo contrastInfo in userDefs)
            {

                // Only these four item keys receive a value; items with other keys pass through
                // unchanged. The same list instance is returned, with its items modified in place.
                switch (contrastInfo.ItemKey)
                {
                    case "TotalRetainedAmount":
                        contrastInfo.ShowedValue = retainedAmount;
                        break;
                    case "TotalCurInInvoiceAmount":
                        contrastInfo.ShowedValue = curInInvoiceAmount;
                        break;
                    case "TotalCurOutInvoiceAmount":
                        contrastInfo.ShowedValue = curOutInvoiceAmount;
                        break;
                    case "TotalBalanceAmount":
                        contrastInfo.ShowedValue = balanceAmount;
                        break;

                }
            }
            return userDefs;
        }

        public override UserDefinedInfo GetUserDefinedInfo()
        {
            IInOutTaxContrastQueryRpt contrastRptSerivce = ServiceFactory.getService(typeof(IInOutTaxContrastQueryRpt)) as IInOutTaxContrastQueryRpt;
            UserDefinedInfo info = new UserDefinedInfo();
            // The session key is the SessionName query-string value. Only a QueryParamDTO array
            // yields an AssociateWhere entry; any other object, or no entry, leaves the info
            // empty.
            object obj = System.Web.HttpContext.Current.Session[Context.QueryString["SessionName"]];
            if (obj != null)
            {
                if (obj is QueryParamDTO[])
                {
                    info.Add("AssociateWhere", getWhereSql((QueryParamDTO[])obj));
                }
            }
            return info;
        }


        public override void Init(TReportControllerContext reportContext)
        {
            // This branch runs only when arriving from another report (SourceReportName present)
            // before any search (IsSearched absent).
            if (reportContext != null && reportContext.QueryString["IsSearched"] == null && reportContext.QueryString["SourceReportName"] != null)
            {


                SearchPlanInfo spi = reportContext.SearchService.GetDefaultSearchPlan(reportContext.ReportName, SearchStyle.Advanced, reportContext.UserID);

                // A default plan owned by another user is copied as a new private, non-system plan
                // for the current user, so the shared plan itself is not changed.
                if (!reportContext.UserID.Equals(spi.UserID))
                {
                    // This is set before the new ID, so OldPlanId holds the source plan's id.
                    spi.Attributes["OldPlanId"] = spi.ID;
                    // The copy gets a fresh id, its display style and direct-search flags are
                    // reset to "0", and its report filter item is cleared before it is saved.
                    spi.ID = ObjectID.NewObjectID();
                    spi.Attributes["ReportDisplayStyle"] = "0";
                    spi.Attributes["IsDirectSearch"] = "0";
                    spi.Attributes["ReportFilterItem"] = null;
                    spi.UserID = reportContext.UserID;
                    spi.IsPublicPlan = false;
                    spi.IsSystem = false;
                    reportContext.SearchService.AddSearchPlanInfo(spi);
                }
                // The plan is made current before base.Init runs, so the base initialisation works
                // with this plan.
                reportContext.SearchService.SetCurrentSearchPlan(reportContext.ReportName, SearchStyle.Advanced, spi,
                    reportContext.UserID);
            }

            base.Init(reportContext);
            if (reportContext != null && reportContext.QueryString["IsSearched"] == null && reportContext.QueryString["SourceReportName"] != null)
            {
                // InventoryCode becomes the only grouped column; every other group item is
                // switched off.
                foreach (GroupItemInfo groupItem in Context.SearchPlanInfo.GroupItemInfos)
                {
                    if (groupItem.ColumnName == "InventoryCode")
                    {
                        groupItem.IsGroup = true;
                    }
                    else
                    {
                        groupItem.IsGroup = false;
                    }
                }
                // The grouping is saved with the report solution, and the loop then runs again so
                // the in-memory plan still has only InventoryCode grouped after the save.
                Context.ReportService.EditReportSolution(Context.ReportSolution);
                foreach (GroupItemInfo groupItem in Context.SearchPlanInfo.GroupItemInfos)
                {
                    if (groupItem.ColumnName == "InventoryCode")
                    {
                        groupItem.IsGroup = true;
                    }
                    else
                    {
                        groupItem.IsGroup = false;
                    }
                }
            }
        }

        public override void InitPage()
        {
            base.InitPage();
        }

        protected override void HandleAssociateSearch(CarriedItemInfo item)
        {
            DateTime toDay = LoginInfoHelper.GetLoginDate();
            string monStartDay;
            string todayGlbDay;
            // The same first-of-month arithmetic as in HandleTable_UserDef; here the dates use
            // dots as separators.
            DateTime monday = toDay.AddDays(1 - toDay.Day);

            monStartDay = monday.ToString("yyyy.MM.dd");
            todayGlbDay = toDay.ToString("yyyy.MM.dd");

            if (item.PlanItem != null && item.PlanItem.SearchItem != null)
            {
                // The item is replaced with the plan entry for the same field name. If the plan
                // has no such entry, PlanItem becomes null and the block below is skipped.
                item.PlanItem = Context.SearchPlanInfo.SearchPlanItems[item.PlanItem.SearchItem.FieldName];

            }

            if (item.PlanItem != null)
            {
                if (item.PlanItem.SearchItem.IsBetween)
                {
                    if (item.PlanItem.SearchItem.CtrlInfo.ControlType == ControlType.DateTime || item.PlanItem.SearchItem.CtrlInfo.ControlType == ControlType.DateTimeWithTime)
                    {
                        // For between-type date fields, "month start - today" is appended to the
                        // existing text, whatever values the plan holds.
                        item.ShowedValue += monStartDay + " - " + todayGlbDay;
                    }
                    else
                    {
                        item.ShowedValue = item.PlanItem.BeginText + " - " + item.PlanItem.EndText;
                    }
                    // When both ends are empty, the joined text trims down to "-", and that is
                    // shown as blank.
                    if (item.ShowedValue.Trim() == "-")
                    {
                        item.ShowedValue = "";
                    }

                }
                else
                {
                    if (item.PlanItem.SearchItem.CtrlInfo.ControlType == ControlType.DateTime || item.PlanItem.SearchItem.CtrlInfo.ControlType == ControlType.DateTimeWithTime)
                    {
                        // A single date shows only its date part, formatted as yyyy-MM-dd.
                        item.ShowedValue = Convert.ToDateTime(item.PlanItem.BeginValue).ToString("yyyy-MM-dd");
                    }
                    else
                    {
                        item.ShowedValue = item.PlanItem.BeginText;
                    }
                }
                // Items that have a prefix checkbox and are not selected show nothing, whatever
                // value was set above.
                if (item.PlanItem.SearchItem.CtrlInfo.PrefixCheckCtrlStyle != PrefixCheckCtrlStyle.None && !item.PlanItem.Selected)
                {
                    item.ShowedValue = "";
                }
            }
        }

        /// <summary>
        /// getWhereSql
        /// </summary>
        private string getWhereSql(QueryParamDTO[] queryParamList)
        {
            // Each non-null parameter gives one block of conditions joined by AND; the blocks are
            // joined by OR and wrapped in parentheses.
            StringBuilder whereSQL = new StringBuilder();
            List<string> tempBlock = new List<string>();

            foreach (QueryParamDTO queryParam in queryParamList)
            {
                if (queryParam != null)
                {
                    List<string> temWhere = new List<string>();
                    if (queryParam.Idinventory != (object)null)
                    {
                        temWhere.Add(" (InvoiceDetailDTO.idInventory = '" + ((ObjectID)queryParam.Idinventory).ToString() + "' )");
                    }

                    for (int i = 0; i < 10; i++)
                    {
                        // Free items 0 to 9 are checked; empty or null values add no condition.
                        // Single quotes are doubled inside the literal, so O'Neil becomes O''Neil.
                        if (queryParam.GetFieldValue("freeitem" + i) != null
                            && queryParam.GetFieldValue("freeitem" + i).ToString() != "")
                        {
                            temWhere.Add(" InvoiceDetailDTO.freeitem" + i + " = '" +
                                queryParam.GetFieldValue("freeitem" + i).ToString().Replace("'", "''") + "' ");
                        }
                    }

                    if (!string.IsNullOrEmpty(queryParam.Batch))
                    {
                        temWhere.Add(" InvoiceDetailDTO.Batch = '" + queryParam.Batch.ToString().Replace("'", "''") + "' ");

                    }

                    if (temWhere.Count == 0)
                    {
                        // A parameter with no conditions contributes " 1=1 ", so its block matches
                        // every row. For example, an inventory-only block OR an empty block gives
                        // "( (InvoiceDetailDTO.idInventory = '…' ) or  1=1 )".
                        temWhere.Add(" 1=1 ");
                    }
                    tempBlock.Add(string.Join(" and ", temWhere.ToArray()));


                }
            }

            if (tempBlock.Count != 0)
            {
                return "(" + string.Join(" or ", tempBlock.ToArray()) + ")";
            }
            else
            {
                // An empty array, or one with only null entries, gives " 1=1 ".
                return " 1=1 ";
            }
        }
    }
}
