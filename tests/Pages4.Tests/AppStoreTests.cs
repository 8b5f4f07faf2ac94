using Site.Tests;
using Xunit;

namespace Pages4.Tests
{
    /// <summary>004's app store page with no online store reachable and nothing bought: it says the store cannot be reached.</summary>
    [Collection("site")]
    public class AppStoreTests
    {
        [Fact]
        public void StorePageSaysTheStoreCannotBeReached()
        {
            var browser = new Browser();
            Assert.True(browser.SignIn(SiteFixture.UserA, SiteFixture.Password));

            Assert.Contains("云应用商店无法连接，请检查网络！", browser.Text("AppStore.aspx"));
        }
    }
}
