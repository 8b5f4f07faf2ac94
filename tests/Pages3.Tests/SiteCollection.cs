/*
 * Puts every site test into one collection sharing SiteFixture, run serially.
 */
using Site.Tests;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Pages3.Tests
{
    [CollectionDefinition("site")]
    public class SiteCollection : ICollectionFixture<SiteFixture>
    {
    }
}
