/*
 * Checks on the running site that the card designer's mutex check names the user who holds a
 * function it excludes. It seeds a rule that makes TSTCARD, under the designer's menu, exclude
 * TSTF9 under menu TST09. A second session, bob, then opens and closes TST09 through the portal,
 * and the designer's error appears and clears in step with it.
 */
using Site.Tests;
using Xunit;

namespace Pages1.Tests
{
    /// <summary>010 CommonPage/CardDesigner/BaseFilesSet.aspx: the card designer (function SYS0803) checks that no one holds a function it excludes.</summary>
    [Collection("site")]
    public class CardDesignerTests
    {
        [Fact]
        public void MutexErrorNamesTheUserHoldingAnExcludedFunction()
        {
            // Leftover TST rows for the designer's menu are deleted before the inserts, so a rerun
            // does not meet rows from an earlier run.
            SiteFixture.Sql("delete from eap_functionlist where menucode = 'SYS0803' and functiontag like 'TST%';"
                + " insert into eap_functionlist (functiontag, menucode) values ('TSTCARD', 'SYS0803'), ('TSTF9', 'TST09'); insert into eap_mutexcontent (functiontag, mutexfunction) values ('TSTCARD', 'TSTF9')");
            var bob = new Browser();
            Assert.True(bob.SignIn(SiteFixture.UserB, SiteFixture.Password));
            Browser alice = Pages.SignedIn();
            const string designer = "ajaxpro/DragDesign_BaseFilesSet,App_Web_basefilesset.ashx";

            // With no one holding TSTF9 yet, the designer answers an empty JSON string.
            Assert.Equal("\"\"", alice.Text(designer, "{}", "GetMutexError"));
            // Bob opening menu TST09 through the portal makes him a holder of the excluded
            // function; the request URL and task id are passed along with it.
            Assert.Equal("\"\"", bob.Portal("GetMutexInfo", "{\"munCode\":\"TST09\",\"requestUrl\":\"T/Nine.aspx?taskid=t9\"}"));
            Assert.Contains("tstbob", alice.Text(designer, "{}", "GetMutexError"));
            // Closing the tab with the same menu and URL releases bob's hold, so the designer's
            // error is empty again.
            Assert.Equal("true", bob.Portal("ClearMutexAsCloseTab", "{\"mnuCode\":\"TST09\",\"requestUrl\":\"T/Nine.aspx?taskid=t9\"}"));
            Assert.Equal("\"\"", alice.Text(designer, "{}", "GetMutexError"));
        }
    }
}
