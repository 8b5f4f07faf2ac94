using System;
using Site.Tests;
using Xunit;

namespace Pages1.Tests
{
    /// <summary>005 ARAP/ArapAdvReceiveArPage.aspx: the batch write-off page, advance receipts against receivables (Code 28) or advance
    /// payments against payables (29), on the searches the program ships.</summary>
    [Collection("site")]
    public class WriteOffTests
    {
        private const string HeadOffice = "4AD74463-E871-4DC1-BEB0-6E6EAA0A6386";

        /// <summary>A partner's AR (ar 1) or AP rows in the head office, the signed-in user's organisation: an advance of 100 on 03-01, then
        /// amounts of 60, 70 and 30 on 03-05, 03-08 and 03-12.</summary>
        private static string Partner(int ar)
        {
            string partner = "TSTP-" + Guid.NewGuid().ToString("N").Substring(0, 8);
            SiteFixture.Sql("insert into arap_detail (id, idpartner, voucherdate, idmarketingorgan, isarflag, isadvance, origamount) values"
                + " (@p0 || 'a', @p0, '2026-03-01', @p1, @p2, 1, 100), (@p0 || 'b', @p0, '2026-03-05', @p1, @p2, 0, 60),"
                + " (@p0 || 'c', @p0, '2026-03-08', @p1, @p2, 0, 70), (@p0 || 'd', @p0, '2026-03-12', @p1, @p2, 0, 30)", partner, HeadOffice, ar);
            return partner;
        }

        private static string[] Settled(string partner)
        {
            var settled = new System.Collections.Generic.List<string>();
            var session = Ufida.T.EAP.Dal.DBSessionFactory.getDBSession();
            session.addParamenter("partner", partner);
            foreach (System.Data.DataRow row in session.findDataTable("select coalesce(origsettleamount, 0) from arap_detail where idpartner = @partner order by id").Rows)
                settled.Add(Convert.ToDecimal(row[0]).ToString("0"));
            return settled.ToArray();
        }

        /// <summary>The panel shows the search's dates and customer; a date after the sign-in date (03-15) is refused and nothing is
        /// written off; OK writes the customer's advance receipt off against its receivables up to the date posted, oldest first.</summary>
        [Fact]
        public void OkWritesTheCustomersAdvanceReceiptOffAgainstItsReceivablesUpToTheDate()
        {
            string partner = Partner(1), path = "ARAP/ArapAdvReceiveArPage.aspx?Code=28";
            Browser browser = Pages.SignedIn();
            string page = browser.Text(path);
            Assert.Contains("预收冲应收", page);
            Assert.Contains("预收款截止日期<input id=\"ArapDetailDTO.VoucherDateAdv\"", page);
            Assert.Contains("客户<input id=\"ArapDetailDTO.IdPartner\" type=\"text\" name=\"ArapDetailDTO.IdPartner\" value=\"\" refDataSource=\"RefPartnerDTO\"", page);

            Assert.Contains("alertDate();", Pages.PostBack(browser, path, page, "ArapDetailDTO.VoucherDateAdv=2026-03-16", "ArapDetailDTO.IdPartner=" + partner, "btnOK=OK"));
            Assert.Equal(new[] { "0", "0", "0", "0" }, Settled(partner));

            Assert.Contains("alertMessage();", Pages.PostBack(browser, path, page, "ArapDetailDTO.VoucherDateAdv=2026-03-10", "ArapDetailDTO.IdPartner=" + partner, "btnOK=OK"));
            Assert.Equal(new[] { "100", "60", "40", "0" }, Settled(partner));
        }

        /// <summary>Code 29 writes advance payments off against payables, up to the sign-in date when no date is given; receivables stay.</summary>
        [Fact]
        public void OkWritesTheSuppliersAdvancePaymentOffAgainstItsPayables()
        {
            string supplier = Partner(0), customer = Partner(1), path = "ARAP/ArapAdvReceiveArPage.aspx?Code=29";
            Browser browser = Pages.SignedIn();
            string page = browser.Text(path);
            Assert.Contains("预付冲应付", page);

            Assert.Contains("alertMessage();", Pages.PostBack(browser, path, page, "ArapDetailDTO.IdPartner=" + supplier, "btnOK=OK"));
            Assert.Equal(new[] { "100", "60", "40", "0" }, Settled(supplier));
            Assert.Contains("alertMessage();", Pages.PostBack(browser, path, page, "ArapDetailDTO.IdPartner=" + customer, "btnOK=OK"));
            Assert.Equal(new[] { "0", "0", "0", "0" }, Settled(customer));
        }

        /// <summary>A write-off that fails (a cut-off date that is no date) releases the task's lock, so the task can be run again.</summary>
        [Fact]
        public void AFailedWriteOffReleasesTheTasksLock()
        {
            SiteFixture.Sql("delete from eap_functionlist where menucode = 'TSTAR28'; delete from eap_usefunctionlog where functiontag = 'ARAP030606';"
                + " insert into eap_functionlist (functiontag, menucode) values ('ARAP030606', 'TSTAR28')");
            string path = "ARAP/ArapAdvReceiveArPage.aspx?Code=28";
            Browser browser = Pages.SignedIn();
            string page = browser.Text(path);
            Assert.Equal("\"\"", browser.Portal("GetMutexInfo", "{\"munCode\":\"TSTAR28\",\"requestUrl\":\"" + path + "\"}"));

            Pages.PostBack(browser, path, page, "ArapDetailDTO.VoucherDateAdv=2026-02-30", "btnOK=OK");
            var session = Ufida.T.EAP.Dal.DBSessionFactory.getDBSession();
            Assert.Equal(0, Convert.ToInt32(session.findValue("select count(*) from eap_usefunctionlog where functiontag = 'ARAP030606'")));
        }
    }
}
