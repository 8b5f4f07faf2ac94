/*
 * Tests a full cost recalculation of stock vouchers in one warehouse. A large seed builds the
 * period, the restart-costing search form and its default plan, a warehouse, two receipts and one
 * dispatch, and links user B to a marketing organ. The page is then driven in order: list, save
 * the warehouse, Start, pre-check, run, poll. Finally the dispatch's amount is read back.
 */
using Site.Tests;
using Xunit;

namespace Pages2.Tests
{
    /// <summary>044 Stock/StockTools/RestartCostingVoucher.aspx: the cost recalculation of the stock vouchers.</summary>
    [Collection("site")]
    public class RestartCostingTests
    {
        /// <summary>
        /// The page path and the AjaxPro type of the page's methods.
        /// </summary>
        private const string Page = "Stock/StockTools/RestartCostingVoucher.aspx", Ajax = "Ufida.T.ST.UI.Stock_StockTools_RestartCostingVoucher,App_Web_restartcostingvoucher";

        /// <summary>The page lists the warehouses; Start keeps the one chosen, and the run (told to the page when done) prices its
        /// dispatch at the moving average of the receipts before it.</summary>
        [Fact]
        public void StartRecalculatesTheChosenWarehousesDispatchesAtTheMovingAverage()
        {
            Pages.Resource("ST", "ClientTip_Common_Start", "ClientTip_Common_RestartCost_Title", "RestartCostingForWarOrder", "RestartCostingForProOrder");
            Pages.Resource("UA", "btnCancel");
            // First clears any saved plans and earlier test rows, then inserts, among other rows,
            // a period enum holding only 2026.03, a plan defaulting to that period, and the stock
            // records. The receipts are 10 units for 100 and 10 for 140. The dispatch is 5 units
            // with an amount of 1 that the run must overwrite.
            SiteFixture.Sql("delete from eap_searchplanitem_ext where planid in (select p.id from eap_searchplaninfo_ext p join eap_searchinfo_ext s on s.id = p.searchid where s.name = 'Stock_RestartInventoryCosting');"
                + " delete from eap_searchplaninfo_ext where searchid in (select id from eap_searchinfo_ext where name = 'Stock_RestartInventoryCosting');"
                + " delete from eap_searchitemctrlinfo_ext where idsearchinfo = 'tst14-sc'; delete from eap_searchitem_ext where searchid = 'tst14-sc';"
                + " delete from eap_searchinfo_ext where name = 'Stock_RestartInventoryCosting'; delete from eap_enumitem where idenum = 'tst14-e'; delete from eap_enum where id = 'tst14-e';"
                + " delete from st_costingchoice; delete from st_rdrecord_b where id like 'tst14%'; delete from st_rdrecord where id like 'tst14%'; delete from aa_warehouse where id = 'tst14-w';"
                + " delete from sm_period where currentyear = 2026 and currentperiod = 3; delete from sm_accinformation where sysid = 'SM' and name = 'Manufacture';"
                + " insert into sm_accinformation (sysid, name, value) values ('SM', 'Manufacture', '1');"
                + " insert into sm_period (code, currentyear, currentperiod, begindate, enddate) values ('2026-03', 2026, 3, '2026-03-01', '2026-03-31');"
                + " insert into aa_marketingorgan (id, code, name) select '4AD74463-E871-4DC1-BEB0-6E6EAA0A6386', 'HQ', 'Head office' where not exists (select 1 from aa_marketingorgan where id = '4AD74463-E871-4DC1-BEB0-6E6EAA0A6386');"
                + " update eap_user set idmarketingorgan = '4AD74463-E871-4DC1-BEB0-6E6EAA0A6386' where id = @p0;"
                + " insert into eap_enum (id, name) values ('tst14-e', 'Tst14Periods'); insert into eap_enumitem (id, idenum, code, name) values ('tst14-e3', 'tst14-e', '2026.03', '2026.03');"
                + " insert into eap_searchinfo_ext (id, name) values ('tst14-sc', 'Stock_RestartInventoryCosting');"
                + " insert into eap_searchitem_ext (id, searchid, fieldname, fieldtitle, controltype) values ('tst14-sc1', 'tst14-sc', 'period', 'Period', 'Reference'),"
                + " ('tst14-sc2', 'tst14-sc', 'costingBy', 'By', 'Reference'), ('tst14-sc3', 'tst14-sc', 'notAdd', 'Not added', 'CheckBox'), ('tst14-sc4', 'tst14-sc', 'transNotHave', 'Transfers', 'CheckBox'),"
                + " ('tst14-sc5', 'tst14-sc', 'isProdouctionCostSelect', 'By order', 'CheckBox');"
                + " insert into eap_searchitemctrlinfo_ext (id, itemid, idsearchinfo, enumname) values ('tst14-sc1c', 'tst14-sc1', 'tst14-sc', 'Tst14Periods');"
                + " insert into eap_searchplaninfo_ext (id, searchid, planname) values ('tst14-scp', 'tst14-sc', 'Default');"
                + " insert into eap_searchplanitem_ext (id, planid, searchitemid, ordernum, beginvalue) values ('tst14-scp1', 'tst14-scp', 'tst14-sc1', 1, '2026.03'),"
                + " ('tst14-scp2', 'tst14-scp', 'tst14-sc2', 2, '01'), ('tst14-scp3', 'tst14-scp', 'tst14-sc3', 3, '0'), ('tst14-scp4', 'tst14-scp', 'tst14-sc4', 4, '0'), ('tst14-scp5', 'tst14-scp', 'tst14-sc5', 5, '0');"
                + " insert into aa_warehouse (id, code, name) values ('tst14-w', 'TW14', 'Main store');"
                + " insert into st_rdrecord (id, code, voucherdate, idwarehouse, rddirectionflag) values ('tst14-d1', 'TR1', '2026-03-02', 'tst14-w', 1), ('tst14-d2', 'TR2', '2026-03-05', 'tst14-w', 1),"
                + " ('tst14-d3', 'TD1', '2026-03-06', 'tst14-w', 0);"
                + " insert into st_rdrecord_b (id, idrdrecorddto, idinventory, basequantity, amount) values ('tst14-l1', 'tst14-d1', 'tst14-i', 10, 100), ('tst14-l2', 'tst14-d2', 'tst14-i', 10, 140),"
                + " ('tst14-l3', 'tst14-d3', 'tst14-i', 5, 1)", SiteFixture.IdB);
            // The finally block unlinks B's marketing organ and clears costing choices even when
            // an assertion fails.
            try
            {
                Browser browser = Pages.SignedIn(SiteFixture.UserB);
                string page = browser.Text(Page);
                // The new warehouse is listed as chosen, with code, name and id.
                Assert.Contains("<td>true</td><td>TW14</td><td>Main store</td><td>tst14-w</td>", page);

                // The param string is a 1 followed by the warehouse id, separated by a comma.
                browser.Ajax(Ajax, "SaveWarehouse", "{\"isProduct\":false,\"param\":\"1,tst14-w\"}");
                // Posting Start makes the page emit a call to RestartCosting().
                Assert.Contains("RestartCosting();", browser.PostBack(Page, page, "btnSave=x"));
                // The pre-check answers true and the earliest voucher date, 2026-03-02.
                Assert.Equal("[true,\"2026-03-02\"]", browser.Ajax(Ajax, "InventoryRestartCosting_BeforOperation"));
                browser.Ajax(Ajax, "InvenoryRestartCosting");
                // The run is finished by the time it is polled, so the amount below is final.
                Assert.Equal("\"true\"", browser.Ajax(Ajax, "CheckIsFinished"));
                var session = Ufida.T.EAP.Dal.DBSessionFactory.getDBSession();
                // Moving average: (100 + 140) / (10 + 10) = 12 per unit, so 5 units dispatched
                // cost 60.
                Assert.Equal(60m, System.Convert.ToDecimal(session.findValue("select amount from st_rdrecord_b where id = 'tst14-l3'")));
            }
            finally
            {
                SiteFixture.Sql("update eap_user set idmarketingorgan = null where id = @p0; delete from st_costingchoice", SiteFixture.IdB);
            }
        }
    }
}
