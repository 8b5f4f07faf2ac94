using Xunit;

namespace Pages1.Tests
{
    /// <summary>016 MP/Common/DataCheck.aspx: shows the results another page left in the session, once.</summary>
    [Collection("site")]
    public class DataCheckTests
    {
        [Fact]
        public void WithoutResultsInTheSessionThePageStops()
        {
            Pages.Resource("MP", "MP_Common_DataCheckTitle", "数据检查");
            string page = Pages.SignedIn().Text("MP/Common/DataCheck.aspx");
            Assert.Contains("Session Control Is Null", page);
        }
    }
}
