/*
 * Checks the period list of the report import page for two years. The first year's periods begin
 * in March, while the account start date is in May, and the next year has all twelve. The list
 * begins at the first period that exists, not at the start date's month.
 */
using System.Linq;
using Ufida.T.EAP.FormReport.UI;
using Xunit;
using static Formula.Tests.LedgerFormulaTests;

namespace Formula.Tests
{
    [Collection("periods")]
    public class ImportTests
    {
        [Fact]
        public void TheImportPageOffersThePeriodsFromTheAccountsFirstPeriodOn()
        {
            // Clears both years and the start date so that only the rows below are seen.
            Sql("delete from sm_period where currentyear in (2029, 2030); delete from sm_accinformation where sysid='SM'");
            for (int month = 1; month <= 12; month++)
                foreach (int year in new[] { 2029, 2030 })
                    if (year == 2030 || month >= 3)
                        Sql("insert into sm_period(code,currentyear,currentperiod,begindate,enddate) values(@p0,@p1,@p2,make_date(@p1,@p2,1),make_date(@p1,@p2,1) + interval '1 month' - interval '1 day')", year + "-" + month.ToString("00"), year, month);
            Sql("insert into sm_accinformation(sysid,name,value) values('SM','StdAccount','2029-05-10')");
            var page = new FormReport_Import();

            var first = page.GetPeriodList("2029");
            var next = page.GetPeriodList("2030");

            // Range(3, 10) is 3 to 12: every 2029 period from the first, though StdAccount says
            // May.
            Assert.Equal(Enumerable.Range(3, 10), first.Select(p => p.CurrentPeriod));
            Assert.Equal("2029-03", first[0].Code);
            Assert.Equal(12, next.Count);
        }
    }
}
