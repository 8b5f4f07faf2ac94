/*
 * An obsolete-material report on the simple-search base. Before the model is built, it sets
 * per-user display of the TopQuantity and OverReserves columns from the query's isGroup flag. It
 * publishes the query's TotalAmount both as a report parameter and, for users with the Cost right,
 * as a two-decimal carried item. SetState restores the ObsoleteDays box from the search plan,
 * defaulting to 1. The page also offers an Ajax method that returns the stock system start date.
 */
using System;
using System.Collections.Generic;
using Ufida.T.BAP.Base.Report;
using Ufida.T.BAP.Web;
using Ufida.T.BAP.Web.Report;
using Ufida.T.BAP.Web.Util;
using Ufida.T.EAP.Report.DTO;
using Ufida.T.EAP.Report.Model;
using Ufida.T.ST.DTO;
using Ufida.T.EAP.Report.Interface;
using Ufida.T.ST.Interface;
using Ufida.T.ST.Report.LANVAVIA.Util;
using Ufida.T.EAP.ReportModel;
using Ufida.T.ST.Report.LANVAVIA.CurrentStockQuery;
using Ufida.T.EAP.Aop;
using System.Transactions;
using Ufida.T.EAP.DataService.Common;
using Ufida.T.EAP.AopBase;
using Ufida.T.EAP.Report.Control;
using Ufida.T.SA.Interface;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.EAP.WebControls;

namespace Ufida.T.ST.Report.LANVAVIA
{
    internal class ObsoleteMaterialRpt : ReportWithSimpleSearch, IBeforeAssociate
    {
        #region 建立报表模型之前

        private decimal TotalAmount;
        /// <summary>
        /// Column visibility is updated before base.CreateReportModel so the model is built with
        /// the new settings.
        /// </summary>
        public override void CreateReportModel()
        {
            bool isGroup = false;
            IList<string> list = new List<string>();
            if (QueryResult != null && QueryResult.UserDefinedInfo["isGroup"] != null)
            {
                // Only the exact string "true" counts as grouped.
                isGroup = QueryResult.UserDefinedInfo["isGroup"] == "true" ? true : false;
            }
            if (isGroup)
            {
                list.Clear();
                list.Add("TopQuantity");
                list.Add("OverReserves");
                // When grouped, both columns are marked not displayable for this user and report.
                Context.ReportService.SetCanDisplayForTableColsByUser(Context.ReportName, Context.UserID, list, false);
                // Marks the solution as changed so the new visibility is applied.
                ReportSolutionChange = true;
            }
            else
            {
                list.Clear();
                list.Add("TopQuantity");
                list.Add("OverReserves");
                // When not grouped, the same two columns are made displayable again.
                Context.ReportService.SetCanDisplayForTableColsByUser(Context.ReportName, Context.UserID, list, true);
                ReportSolutionChange = true;
            }
            base.CreateReportModel();
        }
        protected override IList<CarriedItemInfo> HandleTable_UserDef(IList<CarriedItemInfo> userDefs)
        {
            IHoldFieldAuthService s = ServiceFactory.getService(typeof(IHoldFieldAuthService)) as IHoldFieldAuthService;

            // Without the Cost field right on ST6063, the carried items are returned unchanged.
            if (s.IsHasFieldAuth(Context.UserID, "ST6063", "Cost"))
            {
                foreach (CarriedItemInfo item in userDefs)
                {
                    if (item.ItemKey == "TotalAmount" && QueryResult != null && QueryResult.UserDefinedInfo.ContainsKey("TotalAmount"))
                    {
                        // Reformats the total to two decimals; for example, "1234.5" becomes
                        // "1234.50".
                        item.ShowedValue = (decimal.Parse(QueryResult.UserDefinedInfo["TotalAmount"])).ToString("0.00");
                    }
                }
            }
            return userDefs;
        }

        protected override void AddAndSetReportParameterDefine()
        {
            if (QueryResult != null)
            {
                // The total is kept in the field and registered as a decimal parameter.
                TotalAmount = decimal.Parse(QueryResult.UserDefinedInfo["TotalAmount"]);
                Context.ReportHelper.AddParameterDefinition("TotalAmount", TotalAmount, TDataType.Decimal);
            }
            else
            {
                // With no query result, the parameter still exists, set to 0, so the report can
                // reference it.
                Context.ReportHelper.AddParameterDefinition("TotalAmount", (decimal)0, TDataType.Decimal);
            }
        }
        #endregion

        #region IBeforeAssociate 成员
        /// <summary>
        /// 前置报表查询
        /// </summary>
        /// <param name="url"></param>
        /// <param name="code"></param>
        /// <param name="title"></param>
        /// <returns></returns>
        public string[] BeforeAssociate(UrlInfo url, string code, string title)
        {
            return ST_ReportUrlHelper.TransferReportUrlToVoucherUrl(url);
        }

        [AjaxPro.AjaxMethodAttribute]
        public static string GetSystemBeginFormatDate()
        {
            ICommonOfStock srv = ServiceFactory.getService(typeof(ICommonOfStock)) as ICommonOfStock;
            return srv.GetSystemBeginDateTime(srv.GetStockFunction()).ToString("yyyy-MM-dd");
        }

        /// <summary>
        /// The explicit interface version delegates to the public method, which transforms the
        /// URL into a voucher URL.
        /// </summary>
        string[] IBeforeAssociate.BeforeAssociate(UrlInfo url, string code, string title)
        {
            return BeforeAssociate(url, code, title);
        }
        #endregion

        /// <summary>
        /// Left empty so simple-search values are kept when advanced search is opened.
        /// </summary>
        protected override void ClearSimpleSearchValueWhenAdvancedSearchClick()
        {
        }

        public override void SetState()
        {
            base.SetState();
            if (Context.SearchPlanInfo.SearchPlanItems["ObsoleteDays"] != null)
            {
                NumTextBox nTemp = SearchManager.FindFilterControlByName<NumTextBox>("ObsoleteDays");
                if (nTemp != null)
                {
                    // An empty saved value defaults the box to 1 and returns early.
                    if (Context.SearchPlanInfo.SearchPlanItems["ObsoleteDays"].BeginValue == "")
                    {
                        nTemp.Value = 1;
                        nTemp.Number = 1;
                        return;
                    }
                    // Value and Number both receive the converted value; for example, "30" becomes
                    // 30.0.
                    nTemp.Value = Convert.ToDouble(Context.SearchPlanInfo.SearchPlanItems["ObsoleteDays"].BeginValue);
                    nTemp.Number = Convert.ToDouble(Context.SearchPlanInfo.SearchPlanItems["ObsoleteDays"].BeginValue);
                }
            }
        }
    }
}
