/*
 * Checks that the sale order execution reports rewrite a row's delivery link when the delivery
 * dates from before the account was in use, and leave it as it is otherwise. Each test seeds a
 * period, a sale order with one line, deliveries, and a join map from the lines to their orders.
 * It then stores a solution whose columns carry delivery editor links, and reads the rendered row
 * of its order from the report page. The class's Dispose puts back the shipped metadata of every
 * report whose solution a test replaced.
 */
using System;
using System.Text.RegularExpressions;
using Site.Tests;
using Xunit;

namespace SalesReports.Tests
{
    /// <summary>A page's drill-down hook that it implements as IBeforeAssociate (094 SaleOrderExecuteRpt) turns the row's links.</summary>
    [Collection("site")]
    public class ReportDrillHookTests : System.IDisposable
    {
        /// <summary>
        /// Solution records every report it touches, so this call restores that report's shipped
        /// solution, plan and join map after each test.
        /// </summary>
        public void Dispose()
        {
            ReportPageHttpTests.Shipped();
        }

        [Fact]
        public void DeliveryBeforeTheAccountOpenedLinksToTheOpeningDeliveryEditor()
        {
            const string report = "SA_SaleOrderExecuteRpt";
            string k = Guid.NewGuid().ToString("N").Substring(0, 8);
            // The period row is added only when sm_period is empty, so a period that already
            // exists is kept. The "old" delivery is dated 2000, before that period, and the "new"
            // one 2099; the join map roots the report at the order lines and joins their orders.
            SiteFixture.Sql("insert into sm_period (code, currentyear, currentperiod, begindate, enddate) select '203101', 2031, 1, '2031-01-01', '2031-01-31'"
                + " where not exists (select 1 from sm_period); insert into sa_saleorder (id, code, voucherdate) values (@p0, @p0, '2031-03-05');"
                + " insert into sa_saleorder_b (id, idsaleorderdto, basequantity) values (@p0, @p0, 2);"
                + " insert into sa_saledelivery (id, code, voucherdate) values (@p1, @p1, '2000-01-05'), (@p2, @p2, '2099-01-05');"
                + " delete from eap_reportrelationentity where reportname = @p3; insert into eap_reportrelationentity (id, reportname, entityname, dtoname, ismainentity,"
                + " jointype, joinwhere, relationentity) values (@p0 || '1', @p3, 'SaleOrder_b', 'SA_SaleOrder_b', 1, 'from', '', ''), (@p0 || '2', @p3, 'SaleOrder',"
                + " 'SA_SaleOrder', 0, 'inner join', 'SaleOrder_b.idSaleOrderDTO=SaleOrder.id', 'SaleOrder_b')", "so" + k, "old" + k, "new" + k, report);
            // The leading =" makes the link a quoted expression. Both columns point at the same
            // editor with mId=SA04 and differ only in the delivery id.
            const string link = "=\"SA/SaleDelivery/Edit.aspx?mId=SA04&FromField=saleDeliveryCode&ID=";
            ReportPageHttpTests.Solution(report, new[] { new[] { "SaleOrder.Code", "单号", null, link + "old" + k + "\"" },
                new[] { "SaleOrder_b.BaseQuantity", "数量", null, link + "new" + k + "\"" } });
            var browser = new Browser();
            Assert.True(browser.SignIn(SiteFixture.UserA, SiteFixture.Password));

            // The lazy .*? stops at the first </tr>, so the match is exactly the row whose first
            // cell is a link reading this order's code.
            string row = Regex.Match(browser.Text("BAPView/ReportBasic.aspx?ReportName=" + report), "<tr><td><a [^>]*>so" + k + "</a>.*?</tr>").Value;

            // The link of the 2000 delivery has its mId turned to SYS0921, while the link of the
            // 2099 delivery keeps SA04. The rendered href gains a leading slash and its ampersands
            // are escaped as &amp;.
            Assert.Contains("href=\"/SA/SaleDelivery/Edit.aspx?mId=SYS0921&amp;FromField=saleDeliveryCode&amp;ID=old" + k + "\"", row);
            Assert.Contains("href=\"/SA/SaleDelivery/Edit.aspx?mId=SA04&amp;FromField=saleDeliveryCode&amp;ID=new" + k + "\"", row);
        }

        /// <summary>094 SaleOrderPurchaseExecuteSumRpt reads the voucher's id from the link's query string, wherever it stands in it.</summary>
        [Fact]
        public void OpeningDeliveryWhoseIdComesFirstInItsLinkOpensTheOpeningDeliveryEditor()
        {
            const string report = "SA_SaleOrderPurchaseExecuteSumRpt";
            string k = Guid.NewGuid().ToString("N").Substring(0, 8);
            // This test also sets the SA in-use date to 1 January 2031, so the delivery of 2000
            // falls before it; any earlier value is removed first, so the insert finds no
            // duplicate.
            SiteFixture.Sql("insert into sm_period (code, currentyear, currentperiod, begindate, enddate) select '203101', 2031, 1, '2031-01-01', '2031-01-31'"
                + " where not exists (select 1 from sm_period); insert into sa_saleorder (id, code, voucherdate) values (@p0, @p0, '2031-03-05');"
                + " insert into sa_saleorder_b (id, idsaleorderdto, basequantity) values (@p0, @p0, 2); insert into sa_saledelivery (id, code, voucherdate) values (@p1, @p1, '2000-01-05');"
                + " delete from sm_accinformation where sysid = 'SA' and name = 'SystemInuseDate'; insert into sm_accinformation (sysid, name, value) values ('SA', 'SystemInuseDate', '2031-01-01');"
                + " delete from eap_reportrelationentity where reportname = @p2; insert into eap_reportrelationentity (id, reportname, entityname, dtoname, ismainentity,"
                + " jointype, joinwhere, relationentity) values (@p0 || '1', @p2, 'SaleOrder_b', 'SA_SaleOrder_b', 1, 'from', '', ''), (@p0 || '2', @p2, 'SaleOrder',"
                + " 'SA_SaleOrder', 0, 'inner join', 'SaleOrder_b.idSaleOrderDTO=SaleOrder.id', 'SaleOrder_b')", "so" + k, "old" + k, report);
            // Here the ID parameter comes before mId, the reverse of the other test's link.
            ReportPageHttpTests.Solution(report, new[] { new[] { "SaleOrder.Code", "单号", null, "=\"SA/SaleDelivery/Edit.aspx?ID=old" + k + "&mId=SA04\"" } });
            var browser = new Browser();
            Assert.True(browser.SignIn(SiteFixture.UserA, SiteFixture.Password));

            string row;
            // The in-use date row is removed even if the page request throws, so later tests do
            // not read 2031 as the in-use date.
            try
            {
                row = Regex.Match(browser.Text("BAPView/ReportBasic.aspx?ReportName=" + report), "<tr><td><a [^>]*>so" + k + "</a>.*?</tr>").Value;
            }
            finally
            {
                SiteFixture.Sql("delete from sm_accinformation where sysid = 'SA' and name = 'SystemInuseDate'");
            }

            // mId is replaced where it stands, after ID, and the order of the parameters is kept.
            Assert.Contains("href=\"/SA/SaleDelivery/Edit.aspx?ID=old" + k + "&amp;mId=SYS0921\"", row);
        }
    }
}
