using System;
using Site.Tests;
using Xunit;

namespace Pages2.Tests
{
    /// <summary>030 BaseInfo/InventoryCentre.aspx: the page's view set names 097's InventoryCentreController, which runs over the page.</summary>
    [Collection("site")]
    public class InventoryCentreTests
    {
        [Fact]
        public void InventoryCentreRunsItsControllerWhichFindsTheClassesOfAnItem()
        {
            string k = Guid.NewGuid().ToString("N").Substring(0, 8);
            SiteFixture.Sql("insert into aa_inventoryclass (id, code, name, depth, inid) values (@p0, @p0, 'top', 1, @p0), (@p1, @p1, 'sub', 2, @p0 || '_' || @p1);"
                + " insert into aa_inventory (id, code, name, idinventoryclass) values (@p2, @p2, 'item', @p1)", "c1" + k, "c2" + k, "i" + k);
            Browser browser = Pages.SignedIn();

            Assert.Contains("业务情况", browser.Text("BaseInfo/InventoryCentre.aspx"));
            Assert.Equal("[\"c1" + k + "\",\"c2" + k + "\"]", browser.Ajax("Ufida.T.ST.Report.LANVAVIA.InventoryCentreController,Ufida.T.ST.Report.LANVAVIA",
                "GetPartnerClassInId", "{\"idPartner\":\"i" + k + "\"}"));
        }
    }
}
