using System;
using System.Collections.Generic;
using System.Linq;
using Site.Tests;
using Xunit;
using static SalesReports.Tests.ReportPageHttpTests;

namespace SalesReports.Tests
{
    /// <summary>The sales analysis reports from the report page, signed in, on their shipped metadata (db/reports-sales-analysis.sql)
    /// and on vouchers of April 2037 that the tests make: two items, two customers, and a row of May that the search leaves out.</summary>
    [Collection("site")]
    public class SaleAnalysisReportPageTests
    {
        private readonly string k = Guid.NewGuid().ToString("N").Substring(0, 8);
        private readonly Browser browser = new Browser();

        public SaleAnalysisReportPageTests()
        {
            // the ranking and the shares sum every voucher of the month: only this test's may be in it
            foreach (string table in new[] { "sa_saledelivery", "sa_saleorder", "sa_saleinvoice" })
                SiteFixture.Sql("delete from " + table + " where voucherdate >= cast(@p0 as timestamp)", "2037-04-01");
            SiteFixture.Sql("insert into aa_unit (id, name) values (@p0, 'pcs'); insert into aa_inventory (id, code, name, invscost, issale, idunit, idunitbysale)"
                + " values (@p1, @p1, 'a', 50, 1, @p0, @p0), (@p2, @p2, 'b', 20, 1, @p0, @p0); insert into aa_partner (id, code, name) values (@p3, @p3, 'x'), (@p4, @p4, 'y')",
                "u" + k, "A" + k, "B" + k, "X" + k, "Y" + k);
            // deliveries: 2 of A for 200 (X), 3 of B for 330 (Y); May: 9 of A for 999 (X)
            Voucher("sa_saledelivery", "D1", "2037-04-05", "X", "A", 2, 200);
            Voucher("sa_saledelivery", "D2", "2037-04-20", "Y", "B", 3, 330);
            Voucher("sa_saledelivery", "D3", "2037-05-02", "X", "A", 9, 999);
            Assert.True(browser.SignIn(SiteFixture.UserA, SiteFixture.Password));
        }

        /// <summary>A voucher of one line (its amount without tax; with tax 1.1 times that).</summary>
        private void Voucher(string table, string code, string date, string customer, string item, decimal quantity, decimal amount)
        {
            SiteFixture.Sql("insert into " + table + " (id, code, voucherdate, idcustomer) values (@p0, @p0, cast(@p1 as timestamp), @p2);"
                + " insert into " + table + "_b (id, id" + table.Substring(3) + "dto, idinventory, idbaseunit, quantity, basequantity, discountamount, taxamount, origtaxamount, ispresent)"
                + " values (@p0, @p0, @p3, @p4, @p5, @p5, @p6, @p7, @p7, 0)", code + k, date, customer + k, item + k, "u" + k, quantity, amount, amount * 1.1m);
        }

        private List<string[]> Search(string report, string search)
        {
            return Rows(browser.Text("BAPView/ReportBasic.aspx?ReportName=" + report, "__SEARCH=1&" + search));
        }

        [Fact]
        public void GrossProfitReportsSumTheMonthsDeliveriesPerItemAndVoucher()
        {
            string april = "sp:SaleDelivery.voucherdate=2037-04-01&sp:SaleDelivery.voucherdate:end=2037-04-30&sp:Inventory.code=";

            // item, name, quantity, income, cost (quantity times the item's reference cost), gross profit
            Assert.Equal("2.00|200.00|100.00|100.00", string.Join("|", Search("SA_BusinessGrossProfitSumRpt", april + "A" + k).Single(r => r[0] == "A" + k).Skip(2)));
            // the analysis page first updates its solution's and search's metadata in one batch
            List<string[]> analysis = Search("SA_GrossProfitAnalysisRpt", april + "&sp:SaleDelivery.voucherState=");
            Assert.Equal("D2" + k + "|B" + k + "|3.00|330.00|60.00|270.00", string.Join("|", analysis.Single(r => r[0] == "D2" + k).Where((c, i) => i < 2 || i > 3)));
            Assert.Equal(new[] { "D1" + k, "D2" + k }, analysis.Select(r => r[0]).Where(c => c.EndsWith(k)).OrderBy(c => c));
        }

        [Fact]
        public void StockEstimateOffersItsCostsToTheAdministratorByTheBusinessesFieldRightsAndToAnotherUserByHisOwn()
        {
            const string page = "BAPView/ReportBasic.aspx?ReportName=AA_StoctInventoryGrossProfitEstimateRpt", none = "<input name=\"sp:cost\" value=\"\" readonly=\"readonly\" />";
            SiteFixture.Sql("delete from eap_fieldauth where userid in (@p0, @p1)", SiteFixture.IdA, SiteFixture.IdB);
            var bob = new Browser();
            Assert.True(bob.SignIn(SiteFixture.UserB, SiteFixture.Password));

            // the administrator has every cost right of AA1022 (db/reports-sales.sql); Bob none until a row gives him one
            Assert.Contains("<input name=\"sp:cost\" value=\"01\" />", browser.Text(page));
            Assert.Contains(none, bob.Text(page));
            SiteFixture.Sql("insert into eap_fieldauth (userid, businesscode, fieldcode) values (@p0, 'AA1022', 'LatestCost')", SiteFixture.IdB);
            Assert.DoesNotContain(none, bob.Text(page));
            // the latest cost alone: the comprehensive rank's cost type is that one (02), in a box whose cost types do not ship
            Assert.Contains("<input name=\"sp:CostPriceType\" value=\"02\" />", bob.Text("BAPView/ReportBasic.aspx?ReportName=SA_SalesComprehensiveRankRpt"));
        }

        [Fact]
        public void SaleSumAnalysisSetsOrdersDeliveriesAndInvoicesOfTheMonthSideBySide()
        {
            Voucher("sa_saleorder", "O1", "2037-04-02", "X", "A", 4, 400);
            Voucher("sa_saleorder", "O2", "2037-05-01", "X", "A", 7, 700);
            Voucher("sa_saleinvoice", "I1", "2037-04-25", "X", "A", 2, 200);

            List<string[]> rows = Search("SA_SaleSumAnalysisRpt", "sp:SaleSum.voucherdate=2037-04-01&sp:SaleSum.voucherdate:end=2037-04-30&sp:Inventory.code=");

            // ordered 4 for 440, delivered 2 for 220, invoiced 2 for 220 (tax included)
            Assert.Equal("4.00|440.00|2.00|220.00|2.00|220.00", string.Join("|", rows.Single(r => r[0] == "A" + k).Skip(2)));
            Assert.Equal("0.00|0.00|3.00|363.00|0.00|0.00", string.Join("|", rows.Single(r => r[0] == "B" + k).Skip(2)));
        }

        [Fact]
        public void SaleOrderRankStagesTheCustomersSalesAndWorksOutProfitAndShares()
        {
            List<string[]> rows = Search("SA_SaleOrderRankRpt", "sp:SaleDelivery.voucherdate=2037-04-01&sp:SaleDelivery.voucherdate:end=2037-04-30&sp:Cost=01&sp:XNum=10");

            // customer, name, amount, with tax, cost, gross profit, its rate, its share of 370, the share of 583 with tax
            Assert.Equal("200.00|220.00|100.00|100.00|0.50|0.27|0.38", string.Join("|", rows.Single(r => r[0] == "X" + k).Skip(2)));
            Assert.Equal("330.00|363.00|60.00|270.00|0.82|0.73|0.62", string.Join("|", rows.Single(r => r[0] == "Y" + k).Skip(2)));
            // its default sort is the amount, the biggest first: the top one is Y
            Assert.Equal(new[] { "Y" + k }, Search("SA_SaleOrderRankRpt", "sp:SaleDelivery.voucherdate=2037-04-01&sp:SaleDelivery.voucherdate:end=2037-04-30&sp:Cost=01&sp:XNum=1")
                .Select(r => r[0]).Where(c => c.EndsWith(k)));
        }

        [Fact]
        public void SalesComprehensiveRankRanksTheItemsByTheirAmountWithTheirProfit()
        {
            // the ranking counts the audited deliveries
            SiteFixture.Sql("update sa_saledelivery set voucherstate = 'CB61249F-8222-44E0-B177-61FBC108AB61' where code like @p0", "%" + k);
            string april = "sp:SaleDeliveryDTO.voucherdate=2037-04-01&sp:SaleDeliveryDTO.voucherdate:end=2037-04-30&sp:CostPriceType=&sp:XNum=";

            // item, sale (quantity, amount, gross profit), retail (none), total amount, gross profit, its rate, the share of 530; B's 330 first
            Assert.Equal(new[] { "B" + k + "|3.00|330.00|270.00|0.00|0.00|0.00|330.00|270.00|0.82|0.62", "A" + k + "|2.00|200.00|100.00|0.00|0.00|0.00|200.00|100.00|0.50|0.38" },
                Search("SA_SalesComprehensiveRankRpt", april + "10").Where(r => r[0].EndsWith(k)).Select(r => r[0] + "|" + string.Join("|", r.Skip(2))));
            Assert.Equal(new[] { "B" + k }, Search("SA_SalesComprehensiveRankRpt", april + "1").Select(r => r[0]).Where(c => c.EndsWith(k)));
        }

        [Fact]
        public void SalesReportMessageListsTheLinesOfTheChosenVouchers()
        {
            Voucher("sa_saleorder", "O1", "2037-04-02", "X", "A", 4, 400);
            string april = "sp:Sales.voucherdate=2037-04-01&sp:Sales.voucherdate:end=2037-04-30&sp:Inventory.code=&sp:DataSource=";

            // the orders (the plan's default), or any other choice the deliveries
            Assert.Equal(new[] { "O1" + k }, Search("SA_SalesReportMessageRpt", april + "DD4F2C12-2BA7-4A04-9E4D-4F5D42A0C193").Select(r => r[1]).Where(c => c.EndsWith(k)));
            List<string[]> deliveries = Search("SA_SalesReportMessageRpt", april + "delivery").Where(r => r[1].EndsWith(k)).ToList();
            Assert.Equal(new[] { "D1" + k + "|否|2.00|220.00", "D2" + k + "|否|3.00|363.00" }, deliveries.Select(r => r[1] + "|" + string.Join("|", r.Skip(4))).OrderBy(r => r));
        }

        [Fact]
        public void StockEstimateDispatchesBilledAndPurchaseSaleStockSumStageTheirRows()
        {
            SiteFixture.Sql("insert into st_currentstock (idinventory, idwarehouse, basequantity, idbaseunit) values (@p0, @p1, 10, @p2);"
                + " insert into st_rdrecord (id, code, idvouchertype, voucherdate, voucherstate) values (@p3, @p3, 'BB007F33-C0F0-4A19-8588-1E0E314D1F56', '2037-04-06', @p4);"
                + " insert into st_rdrecord_b (id, idrdrecorddto, idinventory, idunit, idbaseunit, quantity, basequantity) values (@p3, @p3, @p0, @p2, @p2, 2, 2)",
                "A" + k, "w" + k, "u" + k, "R" + k, "CB61249F-8222-44E0-B177-61FBC108AB61");
            Voucher("sa_saleinvoice", "I1", "2037-04-25", "X", "A", 2, 200);
            Voucher("sa_saleinvoice", "I2", "2037-05-03", "X", "A", 5, 500);

            // the stock of 10 at the latest sale price (May's 999 for 9), read though PostgreSQL keeps more places than a decimal holds
            Assert.Equal("10.00|111.00|1110.00", string.Join("|", Search("AA_StoctInventoryGrossProfitEstimateRpt", "sp:Inventory.code=A" + k
                + "&sp:price=latestSalePrice&sp:cost=01&sp:unit=01").Single(r => r[0] == "A" + k).Skip(2)));
            // April's invoice is the sale (2 for 220 with tax); no warehouse chosen is every warehouse
            Assert.Equal("2.00|220.00", string.Join("|", Search("SA_PurchaseSaleStockSumRpt", "sp:CommanTable.voucherdate=2037-04-01&sp:CommanTable.voucherdate:end=2037-04-30"
                + "&sp:hasUnAudit=1&sp:IsLaborCost=01&sp:warehouse.code=").Single(r => r[0] == "A" + k).Skip(4).Take(2)));
            // April's sale dispatch of 2, none of it invoiced
            Assert.Equal("2.00|2.00", string.Join("|", Search("SA_SaleDispatchBilledExecuteRpt", "sp:RDRecord.voucherdate=2037-04-01&sp:RDRecord.voucherdate:end=2037-04-30"
                + "&sp:Inventory.code=").Single(r => r[0] == "R" + k).Skip(4)));
        }
    }
}
