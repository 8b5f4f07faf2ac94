/*
 * Tests the carry-forward page's period choice and its function lock against the system database.
 * Periods are seeded with high ids that are cleared before each insert. The lock test uses two
 * sessions: alice takes a function, bob asks for one it excludes and is refused, and after alice
 * logs out bob is let in.
 */
using Newtonsoft.Json.Linq;
using Site.Tests;
using Xunit;

namespace Pages2.Tests
{
    [Collection("site")]
    public class CarryForwardPageTests
    {
        private const string CarryForward = "CommonPage_CarryForward_CarryForward,App_Web_carryforward";

        [Fact]
        public void ClosedPeriodsOfferTheNextPeriodForTheNewAccount()
        {
            // 2991.11 and 2991.12 are closed for both business and finance, and 2992.01 is open.
            SiteFixture.Sql("delete from sm_period where id in (990011, 990012, 990101);"
                + " insert into sm_period (id, currentyear, currentperiod, begindate, enddate, bizclosed, finclosed) values"
                + " (990011, 2991, 11, '2991-11-01', '2991-11-30', 1, 1), (990012, 2991, 12, '2991-12-01', '2991-12-31', 1, 1), (990101, 2992, 1, '2992-01-01', '2992-01-31', 0, 0)");
            Browser browser = Pages.SignedIn();

            JArray periods = JArray.Parse(browser.Ajax(CarryForward, "GetAccountCarryForwardPeriod", "{\"dsName\":\"ufidat\"}"));
            // A closed period is offered under its name and its sm_period id.
            Assert.Contains(periods, p => (string)p["Name"] == "2991.12" && (string)p["Id"] == "990012");
            // An open period is not offered.
            Assert.DoesNotContain(periods, p => (string)p["Name"] == "2992.01");
            // The period after 990012 (2991.12) is the next year's first, written with two digits
            // as 2992.01.
            Assert.Equal("\"2992.01\"", browser.Ajax(CarryForward, "GetNewAccountPeriod", "{\"dsName\":\"ufidat\",\"AccountCarryForwardPeriod\":\"990012\"}"));
        }

        [Fact]
        public void FunctionLockIsRefusedToAnotherSessionUntilReleased()
        {
            // The rule makes TSTCF1 exclude TSTCF2; old use logs of both are cleared so no earlier
            // hold remains.
            SiteFixture.Sql("delete from eap_mutexcontent where functiontag = 'TSTCF1'; delete from eap_usefunctionlog where functiontag in ('TSTCF1', 'TSTCF2');"
                + " insert into eap_mutexcontent (functiontag, mutexfunction) values ('TSTCF1', 'TSTCF2')");
            Browser alice = Pages.SignedIn(), bob = Pages.SignedIn(SiteFixture.UserB);
            const string url = "{\"url\":\"CommonPage/CarryForward/CarryForward.aspx\",\"accNum\":\"901\",\"functionTag\":\"";

            Assert.Equal("\"\"", alice.Ajax(CarryForward, "CheckMutex", url + "TSTCF1\"}"));
            // Bob's request for the excluded function is refused with a message naming alice.
            Assert.Contains("tstalice", bob.Ajax(CarryForward, "CheckMutex", url + "TSTCF2\"}"));
            alice.Ajax(CarryForward, "LogOutFunction", url + "TSTCF1\"}");
            Assert.Equal("\"\"", bob.Ajax(CarryForward, "CheckMutex", url + "TSTCF2\"}"));
            // Bob logs out too, so no hold of TSTCF2 outlives the test.
            bob.Ajax(CarryForward, "LogOutFunction", url + "TSTCF2\"}");
        }
    }
}
