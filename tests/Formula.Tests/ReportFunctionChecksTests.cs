/*
 * Tests for the checks and edge cases of report functions: whether VerifyFormula rejects an
 * account that is not a code even inside a larger expression, what Invoke returns for a call it
 * cannot compute, and which periods FormReport_Import offers for a year. The tests write the
 * period and ledger start rows they need through LedgerFormulaTests.Sql.
 */
using System.Collections.Generic;
using System.Linq;
using Ufida.T.EAP.FormReport.DTO;
using Ufida.T.EAP.FormReport.UI;
using Ufida.T.TUFO.BP;
using Xunit;
using static Formula.Tests.LedgerFormulaTests;

namespace Formula.Tests
{
    /// <summary>
    /// Uses the same collection as LedgerFormulaTests because both rewrite sm_period and the 'SM'
    /// rows of sm_accinformation.
    /// </summary>
    [Collection("periods")]
    public class ReportFunctionChecksTests
    {
        [Fact]
        public void AFormulaWithAnAccountThatIsNoCodeFailsItsCheck()
        {
            // Gives 2034 a March period, matching the login date set next, so that 年 and 月 in the
            // formulas below have a period to refer to.
            Sql("delete from sm_period where currentyear = 2034; insert into sm_period(currentyear,currentperiod,begindate,enddate) values(2034,3,'2034-03-01','2034-03-31')");
            Ufida.T.BAP.Base.BusinessContext.Current.UserInfo = new Ufida.T.EAP.DataStruct.Context.UserInfo { AccountantYear = 2034, LoginDate = new System.DateTime(2034, 3, 10) };
            var functions = new ReportFormulaBP();

            Assert.True(functions.VerifyFormula("QM(\"1002\",,年,月)"));
            // An account argument containing a letter fails the check, while the all-digit 1002
            // above passes.
            Assert.False(functions.VerifyFormula("QM(\"10a2\",,年,月)"));
            // a later call is checked too, also after one whose arguments hold a sign
            Assert.False(functions.VerifyFormula("QM(\"1002\",,年,月)+QM(\"10a2\",,年,月)"));
            // Here the first call's month argument is 月-1 and a *2 follows it; the check still
            // reaches the second call and rejects it.
            Assert.False(functions.VerifyFormula("QM(\"1002\",,年,月-1)*2+QM(\"10a2\",,年,月)"));
        }

        [Fact]
        public void ACallThatCannotBeComputedKeepsTheCellsCallTextWithNoValue()
        {
            string call = "QM(\"6602\",\"EUR\",年,月)";
            // Built by hand in the same layout Call produces: the arguments, then the function
            // name, then the call text as the last element.
            var calls = new Dictionary<string, string[]> { { call, new[] { "6602", "EUR", "年", "月", "QM", call } } };

            // Only a year keyword is given, spelled KeyYear.
            Dictionary<string, string> values = new ReportFormulaBP().Invoke(calls, new List<ReportKeyWordsDataDTO> { new ReportKeyWordsDataDTO { KeyName = "KeyYear", KeyValue = "2031" } });

            // The key is still present, and its value is an empty string rather than a number.
            Assert.Equal("", values[call]);
        }

        [Fact]
        public void AfterTheFirstYearTheImportOffersThePeriodsFromTheEnableMonthOn()
        {
            // Removing the 'SM' rows also drops the 2031 start date that LedgerFormulaTests
            // writes; the shared collection keeps the two classes from running at the same time.
            Sql("delete from sm_period where currentyear in (2034, 2035); delete from sm_accinformation where sysid='SM'");
            Sql("insert into sm_period(code,currentyear,currentperiod,begindate,enddate) select y || '-' || m, y, m, make_date(y,m,1), make_date(y,m,1) + interval '1 month' - interval '1 day'"
                + " from generate_series(2034, 2035) y, generate_series(1, 12) m");
            // The ledger starts on 1 April 2035, in the second of the two years seeded.
            Sql("insert into sm_accinformation(sysid,name,value) values('SM','StdAccount','2035-04-01')");

            // Enumerable.Range(4, 9) is 4 through 12, so the periods of 2035 begin at April, the
            // start month, and January to March are not offered.
            Assert.Equal(Enumerable.Range(4, 9), new FormReport_Import().GetPeriodList("2035").Select(p => p.CurrentPeriod));
        }
    }
}
