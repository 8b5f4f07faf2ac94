using Newtonsoft.Json.Linq;
using Site.Tests;
using Ufida.T.EAP.Dal;
using Xunit;

namespace Pages3.Tests
{
    /// <summary>The print template's field tree page (049).</summary>
    [Collection("site")]
    public class PrintPagesTests
    {
        private const string Page = "ajaxpro/CommonPage_printservices_SetDataSource,App_Web_setdatasource.ashx";

        [Fact]
        public void SystemItemsAreListedAndFieldsMarkedMustPrint()
        {
            SiteFixture.Sql("delete from eap_printsysparameter; insert into eap_printsysparameter values ('voucher', 1, 'MakerName', 'Maker'), ('voucher', 2, 'PrintDate', 'Date');"
                + " delete from eap_printdesignfield where vouchername = 'TSTVoucher'");
            var browser = new Browser();
            Assert.True(browser.SignIn(SiteFixture.UserA, SiteFixture.Password));

            JArray nodes = JArray.Parse(browser.Text(Page, "{\"nodeValue\":\"sysRootNode\",\"voucherName\":\"TSTVoucher\",\"templetaID\":\"\",\"printDirType\":\"0\",\"isSys\":false}", "LoadTreeNodes"));
            Assert.Equal("Maker", (string)nodes[0]["Text"]);
            Assert.Equal("PrintDate", (string)nodes[1]["Value"]);

            Assert.Equal("1", browser.Text(Page, "{\"printDirName\":\"TSTVoucher\",\"fieldName\":\"Code:String\",\"mustShowCode\":1}", "setMustShow"));
            const string mustShow = "select mustshow from eap_printdesignfield where vouchername = 'TSTVoucher' and fieldname = 'Code'";
            Assert.Equal(1, System.Convert.ToInt32(DBSessionFactory.getDBSession().findValue(mustShow)));
            browser.Text(Page, "{\"printDirName\":\"TSTVoucher\",\"fieldName\":\"Code\",\"mustShowCode\":0}", "setMustShow");
            Assert.Null(DBSessionFactory.getDBSession().findValue(mustShow));
        }
    }
}
