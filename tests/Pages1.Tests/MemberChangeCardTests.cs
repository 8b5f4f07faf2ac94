/*
 * Exercises the member card-change form end to end. It seeds a voucher layout with three controls
 * and member M01, who holds card C-OLD with ts 1. The test loads the form, posts OK with a new
 * card, and checks both the value the page hands back and the card stored in the database. It then
 * reposts the same form to see that nothing changes.
 */
using Site.Tests;
using Xunit;

namespace Pages1.Tests
{
    /// <summary>011 BaseInfo/DR/Member/ChangeCard.aspx: the card-change form of a member and its OK.</summary>
    [Collection("site")]
    public class MemberChangeCardTests
    {
        [Fact]
        public void OkGivesTheMemberTheNewCardAndReturnsIt()
        {
            // The ts value '1' matches ts=1 in the page path below, and the control names match
            // the posted field names.
            SiteFixture.Sql("delete from eap_vouchercontrols where voucherid = 'tst-v9011'; delete from eap_voucher where id = 'tst-v9011'; delete from aa_member where id = 'tst-m1';"
                + " insert into eap_voucher (id, name) values ('tst-v9011', 'MemberChangeCard');"
                + " insert into eap_vouchercontrols (id, voucherid, name, fieldname, ctlindex) values ('tst-v901101', 'tst-v9011', 'Member_Code', 'Member_Code', 1),"
                + " ('tst-v901102', 'tst-v9011', 'Member_CardCode', 'Member_CardCode', 2), ('tst-v901103', 'tst-v9011', 'NewCardCode', 'NewCardCode', 3);"
                + " insert into aa_member (id, code, name, cardcode, ts) values ('tst-m1', 'M01', 'Mia', 'C-OLD', '1')");
            Pages.Resource("AADR", "AADR_Member_00004", "会员换卡");
            Browser browser = Pages.SignedIn();
            const string path = "BaseInfo/DR/Member/ChangeCard.aspx?id=tst-m1&ts=1";

            string form = browser.Text(path);
            // The current card is rendered read-only, so the user can only fill in NewCardCode.
            Assert.Contains("value=\"C-OLD\" readonly=\"ReadOnly\" name=\"Member_CardCode\"", form);
            // Posting back the loaded form with btnOK present triggers the OK handler.
            string done = Pages.PostBack(browser, path, form, "Member_Code=M01", "Member_CardCode=C-OLD", "NewCardCode=C-NEW", "btnOK=");

            // The returned object carries the new card and the member code; its Ts value is left
            // open because it is not fixed by the test.
            Assert.Contains("window.returnValue = eval({CardCode:'C-NEW',Code:'M01',Ts:'", done);
            Assert.Equal("C-NEW", MemberCard());
            // Reposting the original form, which still carries ts=1, must return no value and must
            // leave the stored card at C-NEW.
            Assert.DoesNotContain("window.returnValue", Pages.PostBack(browser, path, form, "NewCardCode=C-LATE", "btnOK="));
            Assert.Equal("C-NEW", MemberCard());
        }

        /// <summary>
        /// Reads the card straight from the database instead of through the page.
        /// </summary>
        private static string MemberCard()
        {
            return (string)Ufida.T.EAP.Dal.DBSessionFactory.getDBSession().findValue("select cardcode from aa_member where id = 'tst-m1'");
        }
    }
}
