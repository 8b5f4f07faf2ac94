using System;
using Site.Tests;
using Xunit;

namespace Pages1.Tests
{
    /// <summary>005 ARAP/ArapAdvReceiveArPage.aspx: the batch write-off page, advance receipts against receivables (Code 28) or advance payments against payables (29).</summary>
    [Collection("site")]
    public class WriteOffTests
    {
        [Fact]
        public void CodeChoosesTheWriteOffTheSearchPanelIsFor()
        {
            Pages.Resource("ARAP", "ARAP_BatchAdvReceiveAr_00001", "预收款转应收");
            Pages.Resource("ARAP", "ARAP_BatchAdvPaymentAp_00001", "预付款冲销应付");
            Browser browser = Pages.SignedIn();

            Assert.Contains("预收款转应收", browser.Text("ARAP/ArapAdvReceiveArPage.aspx?Code=28"));
            string payables = browser.Text("ARAP/ArapAdvReceiveArPage.aspx?Code=29");
            Assert.Contains("预付款冲销应付", payables);
            Assert.DoesNotContain("预收款转应收", payables);
            Assert.Contains("id=\"s\"", payables);
        }

        /// <summary>The panel shows the user's plan of the search (its dates and customer); OK writes the customer's advance receipt
        /// off against its receivables up to the date posted, oldest first.</summary>
        [Fact]
        public void OkWritesTheAdvanceReceiptOffAgainstTheReceivablesOfThePlan()
        {
            Pages.Resource("ARAP", "ARAP_BatchAdvReceiveAr_00001", "预收款转应收");
            string partner = "TSTP-" + Guid.NewGuid().ToString("N").Substring(0, 8), plan = Guid.NewGuid().ToString("N");
            SiteFixture.Sql("delete from eap_searchinfo_ext where id = 'tst-s28'; delete from eap_searchitem_ext where searchid = 'tst-s28'; delete from eap_searchplaninfo_ext where searchid = 'tst-s28'; delete from eap_searchcurrentplan where userid = @p0;"
                + " insert into eap_searchinfo_ext (id, name) values ('tst-s28', 'ARAP_StrikeBalanceAdvReceiveList01');"
                + " insert into eap_searchitem_ext (id, searchid, fieldname, fieldtitle, controltype, status1) values ('tst-s28-1', 'tst-s28', 'ArapDetailDTO.VoucherDateAdv', 'Advance date', 'DatePicker', 0),"
                + " ('tst-s28-2', 'tst-s28', 'ArapDetailDTO.VoucherDate', 'Receivable date', 'DatePicker', 0), ('tst-s28-3', 'tst-s28', 'ArapDetailDTO.IdPartner', 'Customer', 'Reference', 16);"
                + " insert into eap_searchplaninfo_ext (id, searchid, planname, userid) values (@p1, 'tst-s28', 'Mine', @p0);"
                + " insert into eap_searchplanitem_ext (id, planid, searchitemid, ordernum, beginvalue) values (@p1 || '1', @p1, 'tst-s28-1', 1, '2026-03-01'),"
                + " (@p1 || '2', @p1, 'tst-s28-2', 2, ''), (@p1 || '3', @p1, 'tst-s28-3', 3, @p2);"
                + " insert into arap_detail (id, idpartner, voucherdate, idmarketingorgan, isarflag, isadvance, origamount) values"
                + " (@p2 || 'a', @p2, '2026-03-01', '00000000-0000-0000-0000-000000000000', 1, 1, 100), (@p2 || 'b', @p2, '2026-03-05', '00000000-0000-0000-0000-000000000000', 1, 0, 60),"
                + " (@p2 || 'c', @p2, '2026-03-08', '00000000-0000-0000-0000-000000000000', 1, 0, 70), (@p2 || 'd', @p2, '2026-03-12', '00000000-0000-0000-0000-000000000000', 1, 0, 30)",
                SiteFixture.IdA, plan, partner);
            Browser browser = Pages.SignedIn();

            string page = browser.Text("ARAP/ArapAdvReceiveArPage.aspx?Code=28");
            Assert.Contains("Advance date<input id=\"ArapDetailDTO.VoucherDateAdv\" type=\"text\" name=\"ArapDetailDTO.VoucherDateAdv\" value=\"2026-03-01\"", page);
            Assert.Contains("name=\"ArapDetailDTO.IdPartner\" value=\"" + partner + "\"", page);

            string done = Pages.PostBack(browser, "ARAP/ArapAdvReceiveArPage.aspx?Code=28", page, "ArapDetailDTO.VoucherDateAdv=2026-03-10",
                "ArapDetailDTO.VoucherDate=", "ArapDetailDTO.IdPartner=" + partner, "btnOK=OK");
            Assert.Contains("alertMessage();", done);
            var settled = new System.Collections.Generic.List<string>();
            var session = Ufida.T.EAP.Dal.DBSessionFactory.getDBSession();
            session.addParamenter("partner", partner);
            foreach (System.Data.DataRow row in session.findDataTable("select coalesce(origsettleamount, 0) from arap_detail where idpartner = @partner order by id").Rows)
                settled.Add(Convert.ToDecimal(row[0]).ToString("0"));
            Assert.Equal(new[] { "100", "60", "40", "0" }, settled);
        }
    }
}
