/*
 * Seeds four TST accounts, registers the button texts the page reads, then posts the copy form
 * twice for a signed-in user. The first post copies TST1's subtree under the leaf TSTX; the second
 * is answered with the not-a-leaf alert.
 */
using Site.Tests;
using Xunit;

namespace Pages1.Tests
{
    /// <summary>003 AA/AccountCopy.aspx: copies the accounts under one account to a leaf account.</summary>
    [Collection("site")]
    public class AccountCopyTests
    {
        [Fact]
        public void OkCopiesTheSubtreeUnderTheLeafTargetOnce()
        {
            // The deletes run first, parent links before accounts, so the fixed IDs 990001 to
            // 990004 can be inserted again on every run.
            SiteFixture.Sql("delete from aa_parentaccount where idson in (select id from aa_account where code like 'TST%'); delete from aa_account where code like 'TST%';"
                + " insert into aa_account (id, code, name, isendnode) values (990001, 'TST1', 'Cash', 0), (990002, 'TST101', 'Bank', 0), (990003, 'TST10101', 'Branch', 1), (990004, 'TSTX', 'Target', 1)");
            foreach (string[] text in new[] { new[] { "ClientTip_Common_016", "确定" }, new[] { "ClientTip_Common_Affirmance", "确定" }, new[] { "ClientTip_Common_017", "取消" },
                new[] { "ClientTip_Common_Cancel", "取消" } })
                Pages.Resource("AA", text[0], text[1]);
            Browser browser = Pages.SignedIn();
            string form = browser.Text("AA/AccountCopy.aspx");

            Assert.Contains("CopySuccess();", Pages.PostBack(browser, "AA/AccountCopy.aspx", form, "refTxtBoxSrc=AA_Account:990001", "refTxtBoxTarget=990004", "btnOK=确定"));
            // TSTX_% needs at least one character after TSTX, so the target itself is left out;
            // string_agg returns the new codes sorted and comma-joined.
            Assert.Equal("TSTX01,TSTX0101", Ufida.T.EAP.Dal.DBSessionFactory.getDBSession().findValue("select string_agg(code, ',' order by code) from aa_account where code like 'TSTX_%'"));
            Assert.Contains("MessageBox.Alert('msg','目标科目不是末级科目');", Pages.PostBack(browser, "AA/AccountCopy.aspx", form, "refTxtBoxSrc=990001", "refTxtBoxTarget=990004", "btnOK=确定"));
        }
    }
}
