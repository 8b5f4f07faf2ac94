/*
 * Defines the xUnit collection "site", whose test classes share a single SiteFixture instance.
 */
using Site.Tests;
using Xunit;

namespace SalesReports.Tests
{
    [CollectionDefinition("site")]
    public class SiteCollection : ICollectionFixture<SiteFixture>
    {
    }
}
