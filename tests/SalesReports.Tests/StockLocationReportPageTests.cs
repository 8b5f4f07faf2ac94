/*
 * Checks the location total report as rendered by the report page. The test stages an opening, two
 * receipts and the report's column and search metadata directly in the database. It then signs in
 * through Browser and picks its own location's row out of the page's HTML. The class runs in the
 * site collection, so SiteFixture has started the site and created the users before it runs.
 */
using System;
using System.Linq;
using Site.Tests;
using Xunit;

namespace SalesReports.Tests
{
    /// <summary>The location total report (096 RDSPositionTotalRpt) on the report page, signed in, over its staged T-SQL.</summary>
    [Collection("site")]
    public class StockLocationReportPageTests
    {
        [Fact]
        public void LocationTotalPageShowsTheOpeningAndTheReceiptsOfTheSearchedMonth()
        {
            // k is the id and code of every staged master row, and also the warehouse filter
            // value. audited is passed as the voucherstate of the opening detail and of both
            // receipt records.
            string k = Guid.NewGuid().ToString("N").Substring(0, 8), audited = "CB61249F-8222-44E0-B177-61FBC108AB61";
            // an opening of 10 at the location, a receipt of 5 in March and one of 100 in May, outside the search
            SiteFixture.Sql("insert into sm_period (code, currentyear, currentperiod, begindate, enddate) select '203101', 2031, 1, '2031-01-01', '2031-01-31'"
                + " where not exists (select 1 from sm_period); insert into sm_vouchertype (id, code, name, displayorder) values ('tst-st1001', 'ST1001', 'receipt', 0) on conflict do nothing;"
                + " insert into aa_inventory (id, code, name) values (@p1, @p1, 'item'); insert into aa_unit (id, name) values (@p1, 'pcs');"
                + " insert into aa_warehouse (id, code, name) values (@p1, @p1, 'w'); insert into aa_inventorylocation (id, code, name) values (@p1, @p1, 'L' || @p1);"
                + " insert into st_positioninit (id) values (@p1); insert into st_positioninitdetail (id, idpositioninitdto, idinventory, idbaseunit, idwarehouse, voucherstate)"
                + " values (@p1, @p1, @p1, @p1, @p1, @p0); insert into st_multilocationdetail (id, idpositioninitdetaildto, idinvlocation, basequantity, subquantity)"
                + " values (@p1, @p1, @p1, 10, 0); insert into st_rdrecord (id, code, idvouchertype, voucherdate, voucherstate, rddirectionflag, idwarehouse) values"
                + " (@p1 || 'm', @p1, 'tst-st1001', '2031-03-05', @p0, 1, @p1), (@p1 || 'y', @p1, 'tst-st1001', '2031-05-02', @p0, 1, @p1);"
                + " insert into st_rdrecord_b (id, idrdrecorddto, idinventory, idbaseunit, idwarehouse, basequantity) values"
                + " (@p1 || 'm', @p1 || 'm', @p1, @p1, @p1, 5), (@p1 || 'y', @p1 || 'y', @p1, @p1, @p1, 100);"
                + " insert into st_locationdetail (id, idrdrecorddetaildto, idinvlocation, basequantity, subquantity) values (@p1 || 'm', @p1 || 'm', @p1, 5, 0),"
                + " (@p1 || 'y', @p1 || 'y', @p1, 100, 0)", audited, k);
            const string report = "ST_RDSPositionTotalRpt";
            // Gives the report solution six columns as field and caption; the three quantity
            // columns are marked sum.
            ReportPageHttpTests.Solution(report, new[] { new[] { "InventoryLocation", "货位" }, new[] { "Warehouse", "仓库" }, new[] { "InventoryCode", "存货编码" },
                new[] { "BeginBaseQuantity", "期初", "sum" }, new[] { "ArrivalBaseQuantity", "入库", "sum" }, new[] { "DispatchBaseQuantity", "出库", "sum" } });
            // Points the three text columns at the related row's name or code, so the page shows
            // the location name, the warehouse name and the inventory code instead of ids.
            SiteFixture.Sql("update eap_reporttablecol c set selectfieldname = s.name from (values ('InventoryLocation', 'InventoryLocation.Name'), ('Warehouse', 'Warehouse.Name'),"
                + " ('InventoryCode', 'Inventory.Code')) s (field, name) where c.fieldname = s.field and c.ideap_reportsolution in (select id from eap_reportsolution where name = @p0)", report);
            // Search fields: a date range on VoucherDate and a text filter on Warehouse.ID.
            ReportPageHttpTests.Plan(report, new[] { "VoucherDate", "DateTime", "between" }, new[] { "Warehouse.ID", "Text" });
            var browser = new Browser();
            Assert.True(browser.SignIn(SiteFixture.UserA, SiteFixture.Password));

            // __SEARCH=1 with the sp: fields submits the search. The date range covers March only,
            // so the May receipt of 100 falls outside it.
            string page = browser.Text("BAPView/ReportBasic.aspx?ReportName=" + report, "__SEARCH=1&sp:VoucherDate=2031-03-01&sp:VoucherDate:end=2031-03-31&sp:Warehouse.ID=" + k);

            // Expected row traced: opening 10 from the location init, receipts 5 from the March
            // record, dispatches 0.
            Assert.Equal(new[] { "L" + k, "w", k, "10.00", "5.00", "0.00" }, ReportPageHttpTests.Rows(page).Single(r => r[0] == "L" + k));
        }
    }
}
