/*
 * Runs this assembly's tests one at a time, with the "site" collection sharing one SiteFixture.
 */
using Site.Tests;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Pages4.Tests
{
    [CollectionDefinition("site")]
    public class SiteCollection : ICollectionFixture<SiteFixture>
    {
    }
}
