/*
 * Calls VerifyFormula with three formulas. It answers an empty string for a valid one, the name of
 * an unknown function, or, for an unclosed call, the formula text itself.
 */
using Site.Tests;
using Xunit;

namespace Pages2.Tests
{
    [Collection("site")]
    public class FormulaGuideTests
    {
        [Fact]
        public void VerifyTakesTheShippedFunctionsAndNamesAnUnknownOneOrTheOpenCall()
        {
            Browser browser = Pages.SignedIn();
            const string guide = "FormReport_FormulaGuide,App_Web_formulaguide";

            // The triple backslash gives an escaped quote inside the JSON string, so the formula
            // holds the quoted "1001".
            Assert.Equal("\"\"", browser.Ajax(guide, "VerifyFormula", "{\"formula\":\"QM(\\\"1001\\\",,2026,3)*2\",\"curCols\":3,\"curRows\":3}"));
            Assert.Equal("\"TSTXX\"", browser.Ajax(guide, "VerifyFormula", "{\"formula\":\"QM(\\\"1001\\\",,2026,3)+TSTXX(1)\",\"curCols\":3,\"curRows\":3}"));
            Assert.Equal("\"QM(\\\"1001\\\",,年\"", browser.Ajax(guide, "VerifyFormula", "{\"formula\":\"QM(\\\"1001\\\",,年\",\"curCols\":3,\"curRows\":3}"));
        }
    }
}
