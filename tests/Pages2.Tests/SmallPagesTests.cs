/*
 * Signed-in checks of several small pages: most tests first seed or reset their rows with
 * SiteFixture.Sql, then read a page, post it back or call one of its ajax methods, and look for
 * exact markup, script arrays or returned values. Being in the "site" collection, these tests run
 * one after another with the other classes of that collection, so their seeded rows are not
 * disturbed mid-test.
 */
using Site.Tests;
using Xunit;

namespace Pages2.Tests
{
    [Collection("site")]
    public class SmallPagesTests
    {
        [Fact]
        public void FcWizardStepThreeShowsTheControlsItHandsToTheWizard()
        {
            string page = Pages.SignedIn().Text("SM/FC/FcWizardStep3.aspx");
            // Each id is matched with its surrounding quotes, so an id that only begins one of
            // these names does not count.
            foreach (string id in new[] { "gridContainer", "isMergePurchaseArrivalAndRdRecive", "IsMergePurchaseInvoiceAndRdRecive", "DropDownGrid2", "cbDocData1", "EntryOrder" })
                Assert.Contains("id=\"" + id + "\"", page);
        }

        [Fact]
        public void FreeItemEnumListsAvailableAndChosenValuesAndSavesTheChoice()
        {
            Pages.Resource("AA", "AA_ReplacePartner_Confirm", "AA_ReplacePartner_Cancel", "AA_EnumAdd", "AA_SelectFreeItem_FilterAlert");
            // Old rows are deleted before the inserts so a rerun starts from the same state; the
            // enum's name carries the same 7 that the URL passes as id, and only Blue is marked
            // available for tst-inv.
            SiteFixture.Sql("delete from eap_enumitem where idenum = 'tst-enum'; delete from eap_enum where id = 'tst-enum'; delete from aa_freeitemsavailable where idinventory = 'tst-inv';"
                + " insert into eap_enum (id, name) values ('tst-enum', 'enumfreeitem7');"
                + " insert into eap_enumitem (id, idenum, code, name) values ('tst-a', 'tst-enum', '1', 'Red'), ('tst-b', 'tst-enum', '2', 'Blue'), ('tst-c', 'tst-enum', '3', 'Green');"
                + " insert into aa_freeitemsavailable (idinventory, enumname, idenumitem) values ('tst-inv', 'enumfreeitem7', 'tst-b')");
            Browser browser = Pages.SignedIn();
            const string path = "BaseInfo/FreeitemsEnum.aspx?id=7&idInventory=tst-inv";

            string page = browser.Text(path);
            // The left array holds the items not yet available (Red, Green, in code order) and the
            // right array the available one (Blue).
            Assert.Contains("var LeftArray = [{'text':'Red','value':'tst-a'},{'text':'Green','value':'tst-c'}];var RightArray = [{'text':'Blue','value':'tst-b'}];", page);
            // The post puts tst-b in HiddenField1 and tst-a,tst-c in HiddenField2; Button1 carries
            // the confirm resource key.
            string saved = browser.PostBack(path, page, "HiddenField1=tst-b&HiddenField2=tst-a,tst-c&Button1=AA_ReplacePartner_Confirm");
            // After the save the sides swap: HiddenField2's items become the available set on the
            // right and Blue moves to the left.
            Assert.Contains("var LeftArray = [{'text':'Blue','value':'tst-b'}];var RightArray = [{'text':'Red','value':'tst-a'},{'text':'Green','value':'tst-c'}];", saved);
            Assert.Contains("SaveSuccess()", saved);
        }

        [Fact]
        public void DeleteAlertListsTheLaterVouchersPaddedToEightRows()
        {
            SiteFixture.Sql("delete from am_voucherafter where idvoucher = 'tst-v1';"
                + " insert into am_voucherafter (idvoucher, vouchertype, aftertype, aftercode) values ('tst-v1', 'AssetCard', 'Depreciation', 'ZJ-2'), ('tst-v1', 'AssetCard', 'Change', 'BD-1')");
            string page = Pages.SignedIn().Text("AM/Asset/frm_DeleteAlert.aspx?IDs=tst-v1&Codes=KP-9&VoucherType=AssetCard");
            Assert.Contains(">KP-9: Change BD-1</td>", page);
            Assert.Contains(">KP-9: Depreciation ZJ-2</td>", page);
            // Two later vouchers still give eight "<tr" tags, so the table is padded with empty
            // rows.
            Assert.Equal(8, System.Text.RegularExpressions.Regex.Matches(page, "<tr").Count);
        }

        [Fact]
        public void RegistOrgOffersTheAccountAsTheOrganisationAndFailsWithoutTheCloud()
        {
            Browser browser = Pages.SignedIn();
            // The organisation array offers the signed-in account set's name.
            Assert.Contains("var orgName =  new Array('Test account');", browser.Text("GZQ/RegistOrg.aspx"));
            // The first argument names the ajax class and its assembly, then the method and its
            // JSON arguments.
            Assert.Contains("无法连接到云服务", browser.Ajax("RegistOrg,App_Web_registorg", "AjaxGetRedirectUrl", "{\"absoluteUrl\":\"/\"}"));
            Assert.Contains("var isJoined =  new Array(", browser.Text("GZQ/GZQIntroduce.aspx"));
        }

        [Fact]
        public void RegistOrgKeepsItsAjaxScriptsAndArraysOnPostBack()
        {
            // A postback with an empty page body must still render the ajax script and both
            // arrays.
            string posted = Pages.SignedIn().PostBack("GZQ/RegistOrg.aspx", "");
            Assert.Contains("ajaxpro/RegistOrg,App_Web_registorg.ashx", posted);
            Assert.Contains("var orgName =  new Array('Test account');", posted);
            Assert.Contains("var isJoined =  new Array('0');", posted);
        }

        [Fact]
        public void QuantityControlChecksTheStockControlPassword()
        {
            SiteFixture.Sql("delete from sm_accinformation where name = 'HLStockControlPassword'; insert into sm_accinformation (sysid, name, value) values ('ST', 'HLStockControlPassword', 'p4ss')");
            Browser browser = Pages.SignedIn();
            const string type = "UA_CommonStock_QuantityControl,App_Web_quantitycontrol";
            Assert.Equal("true", browser.Ajax(type, "HLStockPasswordValid", "{\"password\":\"p4ss\"}"));
            // The wrong password differs from the stored one only in the case of its last letter.
            Assert.Equal("false", browser.Ajax(type, "HLStockPasswordValid", "{\"password\":\"p4sS\"}"));
        }
    }
}
