/*
 * Signs in as user B, who is granted only AccuracyQuery on ME06. It checks that the member query
 * page shows only the search button and that a lookup by card picks out one member. The two seeded
 * members share a phone number, so only the card number tells them apart.
 */
using Newtonsoft.Json.Linq;
using Site.Tests;
using Xunit;

namespace Pages2.Tests
{
    [Collection("site")]
    public class MemberAndCloudPagesTests
    {
        [Fact]
        public void MemberQueryShowsTheButtonsTheUserMayUseAndFindsAMemberByCard()
        {
            Pages.Resource("ME", "ME_MemberAccuracyQuery_codeno", "ME_MemberAccuracyQuery_cardno", "ME_MemberAccuracyQuery_cellphone",
                "ME_MemberAccuracyQuery_Query", "ME_MemberAccuracyQuery_Add", "ME_MemberAccuracyQuery_ReadCard");
            // Clearing B's function rights first leaves exactly the one grant inserted here.
            SiteFixture.Sql("delete from aa_member where code like 'TSTM%'; delete from eap_functionauth where userid = @p0;"
                + " insert into aa_member (id, code, name, cardcode, mobilephone) values ('5e000000-0000-0000-0000-00000000e001', 'TSTM1', 'Ann', 'C-77', '139'), ('5e000000-0000-0000-0000-00000000e002', 'TSTM2', 'Ben', 'C-78', '139');"
                + " insert into eap_functionauth (userid, menucode, operation) values (@p0, 'ME06', 'AccuracyQuery')", SiteFixture.IdB);
            Browser browser = Pages.SignedIn(SiteFixture.UserB);

            string page = browser.Text("DR/Member/MemberAccuracyQuery/MemberAccuracyQuery.aspx");
            // The query right shows the search button, while add and read-card stay hidden without
            // their own rights.
            Assert.Contains("id=\"btnSearch\"", page);
            Assert.DoesNotContain("id=\"btnAdd\"", page);
            Assert.DoesNotContain("id=\"btnReadCard\"", page);
            JArray found = JArray.Parse(browser.Ajax("ASP.DR_Member_MemberAccuracyQuery_MemberAccuracyQuery,App_Web_memberaccuracyquery", "GetMemberRes",
                "{\"codeno\":\"\",\"cardno\":\"C-78\",\"cellphone\":\"139\"}"));
            // Single fails if the shared phone number alone matched both members.
            Assert.Equal("TSTM2", (string)Assert.Single(found)["Code"]);
            Assert.Equal("Ben", (string)found[0]["Name"]);
        }
    }
}
