/*
 * Exercises the member pages' ajax controllers by posting the same action-and-data wrapper their
 * scripts send, then checks the JSON answers and the aa_member rows. Levels resets the test
 * members and seeds two member types whose codes prefix new member codes, returning a signed-in
 * browser; Act wraps each call and State reads a member's state id back. The card test walks one
 * member through its states, the list test acts on checked rows, and further tests cover field
 * rights, batch adding, import and export.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using Site.Tests;
using Xunit;

namespace Pages4.Tests
{
    /// <summary>082's member card and list through their ajax actions (ExecuteAjaxActionInternal), as the pages' scripts send them: a
    /// new member coded by the member code rule, its card moved through its states, the list's search and batch actions, a batch of
    /// new members, and the import and export of members.</summary>
    [Collection("site")]
    public class MemberCardTests
    {
        private const string Card = "ajaxpro/Ufida.T.AA.DR.LANVAVIA.MemberEditController,Ufida.T.AA.DR.LANVAVIA.ashx";
        private const string List = "ajaxpro/Ufida.T.AA.DR.LANVAVIA.MemberListController,Ufida.T.AA.DR.LANVAVIA.ashx";
        /// <summary>
        /// The member state ids that the answers' MemberState.Id and the memberstate column are
        /// compared with.
        /// </summary>
        private const string NotEnabled = "4A9D4144-3986-4F26-A99E-BC30402BB06C", Enabled = "C6CBFF38-386C-475C-ACAB-B60764F550DB",
            LoggedOut = "1E9E9EC5-793B-476F-A685-B9BE37B922FD", Lost = "3A0F52C4-CBD1-49BB-9B3E-8D71B0FD374B";

        private static Browser Levels()
        {
            // Deletes by id and code prefixes so a rerun leaves no members behind; Gold TG13 and
            // Silver TS13 supply the code prefixes seen below, such as TG130002 and TS130001.
            SiteFixture.Sql("delete from aa_member where id like 'tst-13%' or code like 'TG13%' or code like 'TS13%' or code like 'IMP13%'; delete from aa_dr_membertype where id like 'tst-13%'; delete from aa_dr_memberbatchadd where id like 'tst-13%';"
                + " insert into aa_dr_membertype (id, code, name, issystem) values ('tst-13g', 'TG13', 'Gold', 0), ('tst-13s', 'TS13', 'Silver', 0)");
            var browser = new Browser();
            Assert.True(browser.SignIn(SiteFixture.UserA, SiteFixture.Password));
            return browser;
        }

        /// <summary>Runs a card or list action of the page through the ajaxpro handler.</summary>
        internal static JObject Act(Browser browser, string page, string action, object data)
        {
            // data is serialized from any object into the data property; the whole answer is
            // parsed as an object, with results under Data and refusals under error.Message.
            return JObject.Parse(browser.Text(page, new JObject { { "action", action }, { "data", JObject.FromObject(data) } }.ToString(), "ExecuteAjaxActionInternal"));
        }

        private static string State(string id)
        {
            return (string)Ufida.T.EAP.Dal.DBSessionFactory.getDBSession().findValue("select memberstate from aa_member where id = '" + id + "'");
        }

        [Fact]
        public void CardIsSavedAndMovesThroughItsStates()
        {
            Browser browser = Levels();
            // A new card saved with Status 0 starts NotEnabled.
            JObject saved = Act(browser, Card, "Save", new { dto = new { ID = "tst-13m1", Code = "TG130001", Name = "Mia", Status = 0, MemberType = new { ID = "tst-13g" }, BalanceStorage = "80" } });
            Assert.Equal(NotEnabled, (string)saved["Data"]["MemberState"]["Id"]);
            // Loading for Add proposes the code after TG130001 under the same prefix: TG130002.
            Assert.Equal("TG130002", (string)Act(browser, Card, "Load", new { ID = "tst-13m1", AutoEncodingAction = "Add" })["Data"]["Code"]);

            // One payload is reused for every card action; IncomeItem reaches the card log written
            // when the balance is logged out.
            var member = new { dto = new { ID = "tst-13m1", Status = 1 }, IncomeItem = "tst-13inc" };
            Assert.Equal(Enabled, (string)Act(browser, Card, "Enabled", member)["Data"]["MemberState"]["Id"]);
            Assert.Equal(Lost, (string)Act(browser, Card, "RecordLoss", member)["Data"]["MemberState"]["Id"]);
            // Loss cannot be recorded twice: the second call comes back as an error.
            Assert.Contains("cannot take the action RecordLoss", (string)Act(browser, Card, "RecordLoss", member)["error"]["Message"]);
            Assert.Equal(Enabled, (string)Act(browser, Card, "UnRecordLoss", member)["Data"]["MemberState"]["Id"]);
            // Logging out the balance moves the card to LoggedOut, zeroes its balance of 80 and
            // writes the 80 to the card log under the income item.
            Assert.Equal(LoggedOut, (string)Act(browser, Card, "LogoutBalanceStorage", member)["Data"]["MemberState"]["Id"]);
            Assert.Equal("0", (string)Ufida.T.EAP.Dal.DBSessionFactory.getDBSession().findValue("select balancestorage from aa_member where id = 'tst-13m1'"));
            Assert.Equal("80", (string)Ufida.T.EAP.Dal.DBSessionFactory.getDBSession().findValue("select balancestorage from aa_dr_membercardlog where idmember = 'tst-13m1' and incomeitem = 'tst-13inc'"));

            // A second member with no member type goes straight from NotEnabled to LoggedOut
            // through Logout.
            Act(browser, Card, "Save", new { dto = new { ID = "tst-13m2", Code = "TG13009", Name = "Max", Status = 0 } });
            Assert.Equal(LoggedOut, (string)Act(browser, Card, "Logout", new { dto = new { ID = "tst-13m2", Status = 1 } })["Data"]["MemberState"]["Id"]);
        }

        [Fact]
        public void ListSearchesALevelAndActsOnTheCheckedRows()
        {
            Browser browser = Levels();
            // Ann is Enabled and Bo NotEnabled under Gold; Cy is NotEnabled under Silver.
            SiteFixture.Sql("insert into aa_member (id, code, name, idmembertype, memberstate) values ('tst-13a', 'TG13A', 'Ann', 'tst-13g', @p0),"
                + " ('tst-13b', 'TG13B', 'Bo', 'tst-13g', @p1), ('tst-13c', 'TG13C', 'Cy', 'tst-13s', @p1)", Enabled, NotEnabled);

            // Searching the Gold node returns its two members only.
            JArray rows = (JArray)Act(browser, List, "Search", new { NodeValue = "tst-13g" })["Data"]["DataTable"];
            Assert.Equal(new[] { "TG13A", "TG13B" }, rows.Select(r => (string)r["code"]));
            // Rows arrive as a JSON string with SequenceNumber; Ann's row 0 succeeds and is listed
            // in Data, while Bo's row comes back in Message as RowNumber 2, his SequenceNumber 1
            // plus one.
            JObject loss = Act(browser, List, "RecordLoss", new { data = "[{\"ID\":\"tst-13a\",\"SequenceNumber\":0},{\"ID\":\"tst-13b\",\"SequenceNumber\":1}]" });
            Assert.Equal(new[] { "0" }, loss["Data"].Select(r => (string)r));
            Assert.Equal(2, (int)loss["Message"][0]["RowNumber"]);
            Assert.Equal(Lost, State("tst-13a"));
            // Enabling Bo and Cy together leaves Bo Enabled.
            Act(browser, List, "Enabled", new { data = "[{\"ID\":\"tst-13b\",\"SequenceNumber\":1},{\"ID\":\"tst-13c\",\"SequenceNumber\":2}]" });
            Assert.Equal(Enabled, State("tst-13b"));

            // Once marked isfromes, Cy is refused by Logout with a message naming his code.
            SiteFixture.Sql("update aa_member set isfromes = 1 where id = 'tst-13c'");
            Assert.Contains("TG13C", (string)Act(browser, List, "Logout", new { data = "[{\"ID\":\"tst-13c\",\"SequenceNumber\":0}]" })["error"]["Message"]);
        }

        /// <summary>The list's three association buttons and the card's consumer tab (TabHead2 in the template's BodyTabOrder) go
        /// with the field right AA1060 ConsumerFieldInfo (and the function right ConsumerInfo): an administrator holds it; another
        /// user once a row of eap_fieldauth gives it him.</summary>
        [Fact]
        public void CardAndListShowTheConsumerPartsToWhoHoldsTheConsumerFieldRight()
        {
            // The list and card pages of menu AA1060.
            const string page = "BAPView/BaseInfoList.aspx?sysId=AADR&pId=baseInfoListView&mId=AA1060", card = "BAPView/BaseInfoCard.aspx?sysId=AADR&pId=baseInfoCardView&mId=AA1060";
            // Bob gets the function right ConsumerInfo but no field right, so the first checks see
            // the list with AssociateRetail and the card without TabHead2.
            SiteFixture.Sql("delete from eap_functionauth where userid = @p0; delete from eap_fieldauth where userid = @p0;"
                + " insert into eap_functionauth (userid, menucode, operation) values (@p0, 'AA1060', 'ConsumerInfo')", SiteFixture.IdB);
            var bob = new Browser();
            Assert.True(bob.SignIn(SiteFixture.UserB, SiteFixture.Password));
            Assert.Contains("\"AssociateRetail\":5", bob.Text(page));
            Assert.Contains("\"BodyTabOrder\":\"TabHead0,TabHead3,IntegralDetails\"", bob.Text(card));
            // A single eap_fieldauth row gives Bob the field right: AssociateRetail disappears
            // from the list and TabHead2 joins the tab order.
            SiteFixture.Sql("insert into eap_fieldauth (userid, businesscode, fieldcode) values (@p0, 'AA1060', 'ConsumerFieldInfo')", SiteFixture.IdB);
            Assert.DoesNotContain("AssociateRetail", bob.Text(page));
            Assert.Contains("\"BodyTabOrder\":\"TabHead0,TabHead2,TabHead3,IntegralDetails\"", bob.Text(card));
            Browser admin = Levels();
            Assert.DoesNotContain("AssociateRetail", admin.Text(page));
            Assert.Contains("\"BodyTabOrder\":\"TabHead0,TabHead2,TabHead3,IntegralDetails\"", admin.Text(card));
        }

        [Fact]
        public void BatchAddMakesCodedMembers()
        {
            Browser browser = Levels();
            const string batch = "ajaxpro/Ufida.T.AA.DR.LANVAVIA.MemberBatchAddController,Ufida.T.AA.DR.LANVAVIA.ashx";
            // Quantity 2 under Silver makes two members coded TS130001 and TS130002, and the
            // answer's script closes the window.
            JObject saved = Act(browser, batch, "Save", new { dto = new { ID = "tst-13batch", Status = 0, Quantity = 2, Password = "pw", MemberType = new { ID = "tst-13s" } } });

            Assert.Equal("window.close();", (string)saved["Script"][0]);
            Assert.Equal(2, Ufida.T.EAP.Dal.DBSessionFactory.getDBSession().findValue("select count(*) from aa_member where idmembertype = 'tst-13s' and code in ('TS130001', 'TS130002')"));
            // The next free code under TS13 is then TS130003.
            Assert.Equal("\"TS130003\"", browser.Text(batch, "{\"codingPrefixions\":[\"TS13\"]}", "GetMemberCode"));
        }

        [Fact]
        public void MembersAreImportedAndExported()
        {
            Browser browser = Levels();
            // Imports two members with states given in the rows; both states are kept as sent.
            JObject imported = Act(browser, List, "Import", new
            {
                VoucherName = "Member", dtos = new object[]
                {
                    new { ID = "tst-13i1", Code = "IMP13A", Name = "Ivo", Status = 0, MemberState = new { Id = Enabled } },
                    new { ID = "tst-13i2", Code = "IMP13B", Name = "Isa", Status = 0, MemberState = new { Id = Lost } }
                }
            });

            Assert.Equal(2, (int)imported["Data"]["SuccessCount"]);
            Assert.Equal(Enabled, State("tst-13i1"));
            Assert.Equal(Lost, State("tst-13i2"));
            // Export returns the members as an array in Data, and IMP13B must be among them with
            // IsWritedCard true.
            JArray exported = (JArray)Act(browser, List, "Export", new { VoucherName = "Member" })["Data"];
            Assert.Contains(exported, m => (string)m["Code"] == "IMP13B" && (bool)m["IsWritedCard"]);
        }
    }
}
