/*
 * Drives sales report pages in-process rather than through the site. Small subclasses expose
 * protected page steps, and a stub search service records the plan a page adds. Two tests open a
 * page while the default plan belongs to another user, then check that the page stores a copy for
 * the current user with a new id and the old id kept as an attribute. The other tests seed rows
 * through SalesReportTests.Sql and check a registered client script and the VAT header totals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ufida.T.BAP.Web.Report;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.Report.DTO;
using Xunit;

namespace SalesReports.Tests
{
    public class ReportPageTests
    {
        /// <summary>The VAT report page, with its header step open to the test.</summary>
        private class InOutTaxPage : Ufida.T.SA.Report.LANVAVIA.InOutTaxContrastQueryRpt
        {
            /// <summary>
            /// Returns what HandleTable_UserDef makes of the given items; the last test reads each
            /// item's ShowedValue from the result.
            /// </summary>
            public IList<CarriedItemInfo> Header(IList<CarriedItemInfo> items)
            {
                return HandleTable_UserDef(items);
            }
        }

        /// <summary>
        /// Makes RegisterEventAndHandleSimpleSearch callable; the caller must set UIPage first so
        /// the step has a page to register its script on.
        /// </summary>
        private class LabourCostPage : Ufida.T.SA.Report.LANVAVIA.SAReportWithSimpleSearchBase
        {
            public void RegisterSimpleSearch()
            {
                RegisterEventAndHandleSimpleSearch();
            }
        }

        /// <summary>The search service, whose default plan is the one the test gives; it keeps the plan the page adds.</summary>
        private class PlanCopySearchService : Ufida.T.EAP.QueryExt.Interface.SearchService, Ufida.T.EAP.QueryExt.Interface.ISearchService
        {
            /// <summary>
            /// DefaultPlan is returned for any search name, style and user. Added holds the last
            /// plan passed to AddSearchPlanInfo and stays null until one is added, so the asserts
            /// on Added.UserID would throw if the page never adds a plan.
            /// </summary>
            public SearchPlanInfo DefaultPlan, Added;

            /// <summary>
            /// The members are implemented explicitly, so only calls made through ISearchService
            /// reach these stubs instead of the base class.
            /// </summary>
            SearchPlanInfo Ufida.T.EAP.QueryExt.Interface.ISearchService.GetDefaultSearchPlan(string searchName, SearchStyle style, object userId)
            {
                return DefaultPlan;
            }

            void Ufida.T.EAP.QueryExt.Interface.ISearchService.AddSearchPlanInfo(SearchPlanInfo searchPlanInfo)
            {
                Added = searchPlanInfo;
            }

            /// <summary>
            /// Setting the current plan is ignored, so these tests neither store nor check that
            /// step.
            /// </summary>
            void Ufida.T.EAP.QueryExt.Interface.ISearchService.SetCurrentSearchPlan(string searchName, SearchStyle style, SearchPlanInfo searchPlanInfo, object userId)
            {
            }
        }

        [Fact]
        public void CustomerCreditPageOpenedFromACustomerCopiesAnotherUsersDefaultPlanKeepingItsId()
        {
            // The default plan belongs to u2 while the context user is u1, so the page has to copy
            // the plan rather than use it as it is.
            var search = new PlanCopySearchService { DefaultPlan = new SearchPlanInfo { ID = "shared", UserID = "u2" } };
            var context = new TReportControllerContext { ReportName = "SA_CustomerCreditQueryRpt", UserID = "u1", SearchService = search,
                ReportSolution = new Ufida.T.EAP.ReportModel.ReportSolution { ReportName = "SA_CustomerCreditQueryRpt" } };
            // The customerid parameter is what the test name calls opening the page from a
            // customer.
            context.QueryString["customerid"] = "c1";
            context.SearchPlanInfo.SearchPlanItems.Add(new SearchPlanItem { FieldName = "AnalysisBy" });
            // the page reads its request's form: a request with none
            System.Web.HttpContext.Current = new System.Web.HttpContext(new System.Web.HttpRequest("", "http://127.0.0.1/", ""), new System.Web.HttpResponse(System.IO.TextWriter.Null));
            // The finally block resets HttpContext.Current, so later tests in the same process
            // never see this request.
            try
            {
                new Ufida.T.SA.Report.LANVAVIA.CustomerCreditQueryRpt().Init(context);
            }
            finally
            {
                System.Web.HttpContext.Current = null;
            }

            Assert.Equal("u1", search.Added.UserID);
            // The copy gets an id of its own, and the OldPlanId attribute points back to the
            // shared plan.
            Assert.NotEqual("shared", search.Added.ID);
            Assert.Equal("shared", search.Added.Attributes["OldPlanId"]);
        }

        [Fact]
        public void VatReportPageOpenedFromAnotherReportCopiesAnotherUsersDefaultPlanKeepingItsId()
        {
            var search = new PlanCopySearchService { DefaultPlan = new SearchPlanInfo { ID = "shared", UserID = "u2" } };
            // the page saves the solution it regroups: one of the test's own
            var context = new TReportControllerContext { ReportName = "SA_InOutTaxContrastQueryRpt", UserID = "u1", SearchService = search,
                ReportSolution = new Ufida.T.EAP.ReportModel.ReportSolution { ReportName = "tst" + Guid.NewGuid().ToString("N").Substring(0, 8) } };
            // SourceReportName names a different report, which is the case this test checks.
            context.QueryString["SourceReportName"] = "SA_SaleInvoiceDetailRpt";
            context.SearchPlanInfo.SearchPlanItems.Add(new SearchPlanItem { FieldName = "VoucherDate" });

            new InOutTaxPage().Init(context);

            Assert.Equal("u1", search.Added.UserID);
            Assert.NotEqual("shared", search.Added.ID);
            Assert.Equal("shared", search.Added.Attributes["OldPlanId"]);
        }

        [Fact]
        public void SalesReportPagesPresetTheLabourCostFilterFromItsEnumeration()
        {
            // "on conflict do nothing" lets repeated runs seed the same enumeration rows without
            // failing.
            SalesReportTests.Sql("insert into eap_enum(id,name) values('SearchLaborCostInventory','SearchLaborCostInventory') on conflict do nothing");
            SalesReportTests.Sql("insert into eap_enumitem(id,idenum,code,name) values('SearchLaborCostInventory01','SearchLaborCostInventory','01','All') on conflict do nothing");
            // A fresh System.Web.UI.Page gives the step a ClientScript manager to register on.
            var page = new LabourCostPage { UIPage = new System.Web.UI.Page() };

            page.RegisterSimpleSearch();

            // IsClientScriptBlockRegistered matches both the type and the key, so the block has to
            // be registered under LabourCostPage itself.
            Assert.True(page.UIPage.ClientScript.IsClientScriptBlockRegistered(typeof(LabourCostPage), "SetisLaborCostSearchValue"));
        }

        [Fact]
        public void VatReportPageShowsThePeriodTotalsTheServiceSums()
        {
            // the page sums every invoice of the period: only this test's may be in it
            foreach (var table in new[] { "pu_purchaseinvoice|idpurchaseinvoicedto", "sa_saleinvoice|idsaleinvoicedto" })
            {
                // Each entry is "table|column on its line table that points to the header". Lines
                // are deleted first because they are found through their headers.
                string[] t = table.Split('|');
                SalesReportTests.Sql("delete from " + t[0] + "_b where " + t[1] + " in (select id from " + t[0] + " where voucherdate >= cast(@p0 as timestamp))", "2033-05-01");
                SalesReportTests.Sql("delete from " + t[0] + " where voucherdate >= cast(@p0 as timestamp)", "2033-05-01");
            }
            // Seeds invoices of 700 and 250 in the period under a fresh code, and the assertions
            // below expect them as the in and out amounts.
            SalesReportTests.Invoices("P" + Guid.NewGuid().ToString("N").Substring(0, 10), 700m, "2033-05-03", 250m, "2033-05-20");
            var context = new TReportControllerContext { ReportName = "SA_InOutTaxContrastQueryRpt", UserID = "u1" };
            context.QueryString["IsSearched"] = "1";
            context.SearchPlanInfo.SearchPlanItems.Add(new SearchPlanItem { FieldName = "VoucherDate", BeginValue = "2033-05-01", EndValue = "2033-05-31" });
            // The context is set directly, without Init, so only the header step runs.
            var page = new InOutTaxPage { Context = context };
            var keys = new[] { "TotalRetainedAmount", "TotalCurInInvoiceAmount", "TotalCurOutInvoiceAmount", "TotalBalanceAmount" };

            // Builds one empty item per key, runs the header step, and maps each key to the value
            // it shows.
            var shown = page.Header(keys.Select(k => new CarriedItemInfo { ItemKey = k }).ToList()).ToDictionary(i => i.ItemKey, i => i.ShowedValue);

            Assert.Equal("700.00", shown["TotalCurInInvoiceAmount"]);
            Assert.Equal("250.00", shown["TotalCurOutInvoiceAmount"]);
            // The retained amount depends on earlier data, so only the difference is checked:
            // balance = retained + 700 − 250 = retained + 450.
            Assert.Equal(decimal.Parse(shown["TotalRetainedAmount"]) + 450m, decimal.Parse(shown["TotalBalanceAmount"]));
        }
    }
}
