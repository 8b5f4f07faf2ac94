using Site.Tests;
using Xunit;

namespace Pages2.Tests
{
    [Collection("site")]
    public class FormulaGuideTests
    {
        [Fact]
        public void VerifyNamesTheFirstFunctionOutsideTheCatalog()
        {
            SiteFixture.Sql("delete from eap_reportformula where formulaid = 'tst-f1'; insert into eap_reportformula (formulaid, typeid, formulaname, formulatitle) values ('tst-f1', 'tst-type', 'TSTQM', 'Closing balance')");
            Browser browser = Pages.SignedIn();
            const string guide = "FormReport_FormulaGuide,App_Web_formulaguide";

            Assert.Equal("\"\"", browser.Ajax(guide, "VerifyFormula", "{\"formula\":\"TSTQM(\\\"1001\\\",,年,月)*2\",\"curCols\":3,\"curRows\":3}"));
            Assert.Equal("\"TSTXX\"", browser.Ajax(guide, "VerifyFormula", "{\"formula\":\"TSTQM(\\\"1001\\\")+TSTXX(1)\",\"curCols\":3,\"curRows\":3}"));
        }
    }
}
