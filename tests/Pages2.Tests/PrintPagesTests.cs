/*
 * Drives the print template tree of a test voucher. It seeds three templates: t1 both default and
 * backup, t2 a user template, and t3 hidden by isselect 0. The test checks the tree's texts and
 * categories, renames t2, and makes it the default through a page request. Reloading the tree then
 * shows that the default marker has moved.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using Site.Tests;
using Xunit;

namespace Pages2.Tests
{
    [Collection("site")]
    public class PrintPagesTests
    {
        private const string LeftDesign = "LeftDesign,App_Web_leftdesign";

        [Fact]
        public void TemplateTreeMarksTheDefaultsAndRenamesAndSetsTheDefault()
        {
            Pages.Resource("Voucher", "ClientTip_Voucher_PrintLeftsetDef");
            Pages.Resource("Common", "CommonRename", "CommonDelete");
            SiteFixture.Sql("delete from eap_printdir where name = 'TstVoucher'; delete from eap_printtemplate where vouchername = 'TstVoucher';"
                + " insert into eap_printdir (id, name, title) values ('tst-dir', 'TstVoucher', 'Test voucher');"
                + " insert into eap_printtemplate (id, vouchername, title, isdefault, isbackup, ts) values ('tst-t1', 'TstVoucher', 'System', 1, 1, '1'), ('tst-t2', 'TstVoucher', 'Mine', 0, 0, '2'), ('tst-t3', 'TstVoucher', 'Hidden', 0, 0, '3');"
                + " update eap_printtemplate set isselect = 0 where id = 'tst-t3'");
            Browser browser = Pages.SignedIn();
            Assert.Contains("var _voucherTitle='Test voucher';", browser.Text("CommonPage/PrintServices/LeftDesign.aspx?vouchername=TstVoucher"));

            // LoadTreeNodes returns the nodes as JSON objects with Text and Attributes.Category.
            JArray nodes = JArray.Parse(browser.Ajax(LeftDesign, "LoadTreeNodes", "{\"voucherName\":\"TstVoucher\",\"actionPara\":\"\",\"issys\":\"0\"}"));
            // The hidden template t3 is left out of the tree.
            Assert.Equal(new[] { "System", "Mine" }, nodes.Select(n => (string)n["Text"]));
            // t1 is default and backup, so its category joins both words; t2 is a plain node.
            Assert.Equal("default_backupnode", (string)nodes[0]["Attributes"]["Category"]);
            Assert.Equal("node", (string)nodes[1]["Attributes"]["Category"]);
            Assert.Equal("true", browser.Ajax(LeftDesign, "renameNodeTemplateTitle", "{\"nodeId\":\"tst-t2\",\"newText\":\"Ours\"}"));
            // After renaming t2 to Ours, notExistTemplateTitle answers true for that title.
            Assert.Equal("true", browser.Ajax(LeftDesign, "notExistTemplateTitle", "{\"voucherName\":\"TstVoucher\",\"title\":\"Ours\"}"));

            // The setDefault action is a plain GET with the template id.
            browser.Text("CommonPage/PrintServices/LeftDesign.aspx?vouchername=TstVoucher&action=setDefault&templateid=tst-t2");
            nodes = JArray.Parse(browser.Ajax(LeftDesign, "LoadTreeNodes", "{\"voucherName\":\"TstVoucher\",\"actionPara\":\"\",\"issys\":\"0\"}"));
            // t1 keeps only backupnode, and t2 becomes default_usernode.
            Assert.Equal("backupnode", (string)nodes[0]["Attributes"]["Category"]);
            Assert.Equal("default_usernode", (string)nodes[1]["Attributes"]["Category"]);
        }

        [Fact]
        public void DesignerIsRefusedTheCellControlAsTheDemoEdition()
        {
            // The answer is a resource key rather than a message text.
            Assert.Equal("\"SysManage_DemoEdition\"", Pages.SignedIn().Ajax("PrintDesign,App_Web_printdesign", "CheckQualifyingPeriod", "{\"ActiveXName\":\"CellWeb5\"}"));
        }
    }
}
