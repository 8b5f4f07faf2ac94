/*
 * Drives multi-step pages through real form posts: the FC wizard moving between its third and
 * fourth steps, the asset delete alert for several ids, the cloud join flag on two pages, and the
 * back button of the report search's second step. PostBackBody copies the ASP.NET hidden state
 * fields of a fetched page into the posted body, so every post follows a fresh GET of the same
 * page.
 */
using System.Net;
using Site.Tests;
using Xunit;

namespace Pages2.Tests
{
    [Collection("site")]
    public class WizardAndSitePagesTests
    {
        [Fact]
        public void TheFcWizardGoesFromStepThreeToFourAndKeepsTheChoices()
        {
            Browser browser = Pages.SignedIn();
            const string step3 = "SM/FC/FcWizardStep3.aspx";
            string page = browser.Text(step3);
            // A fresh session starts with no box ticked, so any later checked attribute can only
            // come from the post.
            Assert.DoesNotContain("checked", page);
            // Posting next with one merge box on must answer 302 with a redirect to step four, not
            // re-render the page.
            using (HttpWebResponse next = browser.Send(step3, PostBackBody(page, "isMergePurchaseArrivalAndRdRecive=on&NavigatorAction=next")))
            {
                Assert.Equal(HttpStatusCode.Found, next.StatusCode);
                Assert.EndsWith("/SM/FC/FcWizardStep4.aspx", next.Headers["Location"]);
            }
            // Reopening step three shows that the ticked box was kept, while the other merge box
            // stays unticked.
            page = browser.Text(step3);
            Assert.Contains("id=\"isMergePurchaseArrivalAndRdRecive\" type=\"checkbox\" name=\"isMergePurchaseArrivalAndRdRecive\" checked=\"checked\"", page);
            Assert.DoesNotContain("id=\"IsMergePurchaseInvoiceAndRdRecive\" type=\"checkbox\" name=\"IsMergePurchaseInvoiceAndRdRecive\" checked", page);
            // Step four's previous action redirects back to step three.
            using (HttpWebResponse back = browser.Send("SM/FC/FcWizardStep4.aspx", PostBackBody(browser.Text("SM/FC/FcWizardStep4.aspx"), "NavigatorAction=previous")))
                Assert.EndsWith("/SM/FC/FcWizardStep3.aspx", back.Headers["Location"]);
        }

        [Fact]
        public void AssetDeleteAlertListsTheVouchersAfterEachOfSeveralAssets()
        {
            SiteFixture.Sql("delete from am_voucherafter where idvoucher in ('tst-w1', 'tst-w2');"
                + " insert into am_voucherafter (idvoucher, vouchertype, aftertype, aftercode) values ('tst-w1', 'AssetCard', 'Change', 'BD-5'), ('tst-w2', 'AssetCard', 'Depreciation', 'ZJ-6')");
            // IDs and Codes pair up by position, so tst-w1 is labelled KP-5 and tst-w2 is labelled
            // KP-6.
            string page = Pages.SignedIn().Text("AM/Asset/frm_DeleteAlert.aspx?IDs=tst-w1,tst-w2&Codes=KP-5,KP-6&VoucherType=AssetCard");
            Assert.Contains(">KP-5: Change BD-5</td>", page);
            Assert.Contains(">KP-6: Depreciation ZJ-6</td>", page);
        }

        [Fact]
        public void IntroductionAndRegistrationAgreeThatAnUnboundUserHasNotJoined()
        {
            Browser browser = Pages.SignedIn();
            // The signed-in user has no cloud binding, so both pages render the flag as '0'.
            Assert.Contains("var isJoined =  new Array('0');", browser.Text("GZQ/RegistOrg.aspx"));
            Assert.Contains("var isJoined =  new Array('0');", browser.Text("GZQ/GZQIntroduce.aspx"));
        }

        [Fact]
        public void SearchStepTwoGoesBackToARootRelativeAddressOnly()
        {
            Browser browser = Pages.SignedIn();
            const string local = "FormReport/SearchCreate_Step2.aspx?mode=2&returnUrl=%2FFormReport%2FDefault.aspx";
            // A returnUrl starting with one slash is followed as given.
            using (HttpWebResponse back = browser.Send(local, PostBackBody(browser.Text(local), "btnBack=Back")))
            {
                Assert.Equal(HttpStatusCode.Found, back.StatusCode);
                Assert.Equal("/FormReport/Default.aspx", back.Headers["Location"]);
            }
            const string other = "FormReport/SearchCreate_Step2.aspx?mode=2&returnUrl=%2F%2Fevil.example%2F";
            // A returnUrl starting with two slashes is not followed, and the back post answers 200
            // with the page instead of a redirect.
            using (HttpWebResponse back = browser.Send(other, PostBackBody(browser.Text(other), "btnBack=Back")))
                Assert.Equal(HttpStatusCode.OK, back.StatusCode);
        }

        private static string PostBackBody(string page, string fields)
        {
            // Only hidden inputs whose names are two underscores plus capitals, such as
            // __VIEWSTATE, are copied, and only when written in exactly this attribute order. Each
            // value is HTML-decoded from the page and then URL-encoded into the body.
            foreach (System.Text.RegularExpressions.Match hidden in System.Text.RegularExpressions.Regex.Matches(page, "<input type=\"hidden\" name=\"(__[A-Z]+)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
                fields += "&" + hidden.Groups[1].Value + "=" + WebUtility.UrlEncode(WebUtility.HtmlDecode(hidden.Groups[2].Value));
            return fields;
        }
    }
}
