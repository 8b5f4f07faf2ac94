using System.IO;
using Xunit;

namespace Site.Tests
{
    /// <summary>The pages that read texts (eap_resource) open with only the texts that ship (db/resources.sql).</summary>
    [Collection("site")]
    public class PageTextsTests
    {
        // Not here: pages that stop before their texts for want of another part (015 ConfirmPromotionPresent: its tab;
        // 033 OAResult: the query page's session; 044 RestartCostingVoucher: once a costing search plan is stored (Pages2), the
        // user's marketing organisation, which a user made on the user card has and this test's users have not;
        // 010 BaseFilesSet, 062 UserDefineItems, 064 SMSTemplate, 078 RefFreeEnumItemEdit: the voucher, rule or enumeration they open,
        // which a fresh database has none of).
        private static readonly string[] pages =
        {
            "default.aspx", "AA/AccountCopy.aspx", "ARAP/ArapAdvReceiveArPage.aspx", "CommonPage/printservices/BarcodePrint.aspx",
            "BaseInfo/DR/Member/ChangeCard.aspx", "MP/Common/DataCheck.aspx", "FormReport/Default.aspx", "FormReport/search.aspx", "SM/Privilege/First.aspx", "FormReport/FormulaGuide.aspx",
            "BaseInfo/FreeitemsEnum.aspx", "AM/Asset/frm_DeleteAlert.aspx?IDs=tst-none&Codes=KP-0&VoucherType=AssetCard", "FormReport/Import.aspx", "BaseInfo/InventoryBatchUpdate.aspx",
            "BaseInfo/InventoryCentre.aspx", "CommonPage/PrintServices/LeftDesign.aspx", "DR/Member/MemberAccuracyQuery/MemberAccuracyQuery.aspx",
            "Purchase/Common/OrderTracking.aspx", "CommonPage/CarryForward/CarryForward.aspx", "CommonPage/PrintServices/PrintDesign.aspx", "Stock/PSLocationOfInventory.aspx", "FormReport/ReportPage.aspx", "SM/BackUpRestore/RestoreChoose.aspx",
            "FormReport/SearchCreate_Step2_Hander.aspx", "SM/sitemanage.aspx", "SM/Privilege/UserCard.aspx",
            "SM/SetupAccount/VersionUpdate/VersionUpgrade.aspx", "SM/MessageCenter/vouchermanualsendrule.aspx",
            "CommonPage/Login/Images/ChangePassword.aspx", "FormReport/SearchCreate_Step2.aspx", "SA/Common/PriceQuery.aspx",
            "UA/CommonStock/QuantityControl.aspx?operation=add&Code=SA04",
        };

        /// <summary>Puts eap_resource back to the rows of db/resources.sql, as a fresh database has them.</summary>
        private static void ShippedTextsOnly()
        {
            string dir = System.AppDomain.CurrentDomain.BaseDirectory;
            while (!File.Exists(Path.Combine(dir, "db", "resources.sql")))
                dir = Path.GetDirectoryName(dir.TrimEnd('/'));
            SiteFixture.Sql("delete from eap_resource; " + File.ReadAllText(Path.Combine(dir, "db", "resources.sql")));
        }

        [Fact]
        public void EveryPageThatReadsTextsOpensWithoutANullReference()
        {
            ShippedTextsOnly();
            var browser = new Browser();
            Assert.True(browser.SignIn(SiteFixture.UserA, SiteFixture.Password));
            var failed = new System.Collections.Generic.List<string>();
            foreach (string page in pages)
                if (browser.Text(page).Contains("Object reference not set to an instance of an object"))
                    failed.Add(page);
            Assert.Empty(failed);
        }

        [Fact]
        public void APageShowsTheTextsItReads()
        {
            ShippedTextsOnly();
            var browser = new Browser();
            Assert.True(browser.SignIn(SiteFixture.UserA, SiteFixture.Password));
            string page = browser.Text("AA/AccountCopy.aspx");
            Assert.Contains("value=\"确定\" id=\"btnOK\" title=\"确定(Enter)\"", page);
            Assert.Contains("value=\"取消\" id=\"btnCancel\" title=\"取消(Esc)\"", page);
        }
    }
}
