/*
 * Seeds a voucher template, TstOrder, straight into the EAP tables and drives four pages built
 * over it through a signed-in Browser: the print field tree, the user-defined item designer, the
 * SMS message template with its brace check, and manual sending. Order resets and rebuilds the
 * template before each test and returns the browser. PostBack replays a page's ASP.NET hidden
 * fields so a form post is accepted, and Value reads one string back from the database using
 * numbered parameters. The tests assert on ajax JSON, page HTML and table rows.
 */
using System.Linq;
using Newtonsoft.Json.Linq;
using Site.Tests;
using Ufida.T.EAP.Dal;
using Xunit;

namespace Pages3.Tests
{
    /// <summary>Pages over a voucher's template: 049 print field tree, 062 user-defined items, 064 message template, 055 manual send.</summary>
    [Collection("site")]
    public class VoucherTemplatePagesTests
    {
        private const string Prefix = "7e500000-0000-0000-0000-0000000001";

        /// <summary>The template TstOrder of TstOrderDTO: a head tab with the fields Code and Memo, a grid Lines (TstLineDTO) with Qty and Price.</summary>
        private static Browser Order()
        {
            // Deletes the children before the voucher and inserts them after it, so every rerun
            // starts from the same rows; sm_vouchertype tst-vt ties the name Order to TstOrder and
            // is the message object the SMS tests pass.
            SiteFixture.Sql("delete from eap_printdesignfield where vouchername = 'TstOrder'; delete from eap_vouchercontrols where voucherid = @p0; delete from eap_vouchertablecolumn where voucherid = @p0;"
                + " delete from eap_vouchertable where voucherid = @p0; delete from eap_vouchertab where voucherid = @p0; delete from eap_voucher where id = @p0;"
                + " insert into eap_voucher (id, name, title, dtoname, voucherstyle) values (@p0, 'TstOrder', 'Order', 'TstOrderDTO', 1);"
                + " insert into eap_vouchertab (id, voucherid, name, title) values (@p1, @p0, 'TabHead1', 'Head');"
                + " insert into eap_vouchercontrols (id, voucherid, tabid, tabpagename, name, fieldname, controlid, fieldtype, title, ctlindex, showsysfield) values"
                + " (@p2, @p0, @p1, 'TabHead1', 'Code', 'Code', 'Code', 'String', 'Number', 1, 1), (@p3, @p0, @p1, 'TabHead1', 'Memo', 'Memo', 'Memo', 'String', 'Memo', 2, 1);"
                + " insert into eap_vouchertable (id, voucherid, name, title, dtoname, tabletype, parentfieldname) values (@p4, @p0, 'Lines', 'Lines', 'TstLineDTO', 'Table', 'Lines');"
                + " insert into eap_vouchertablecolumn (id, tableid, voucherid, name, fieldname, fieldtype, title, colindex, showsysfield) values"
                + " (@p5, @p4, @p0, 'Qty', 'Qty', 'Decimal', 'Quantity', 1, 1), (@p6, @p4, @p0, 'Price', 'Price', 'Decimal', 'Price', 2, 1);"
                + " delete from sm_vouchertype where id = 'tst-vt'; insert into sm_vouchertype (id, name, vouchername, displayorder) values ('tst-vt', 'Order', 'TstOrder', 0)",
                Prefix + "00", Prefix + "01", Prefix + "02", Prefix + "03", Prefix + "04", Prefix + "05", Prefix + "06");
            var browser = new Browser();
            Assert.True(browser.SignIn(SiteFixture.UserA, SiteFixture.Password));
            return browser;
        }

        [Fact]
        public void PrintTreeListsTheHeadFieldsAndGridColumnsOfAVoucherAndTheItemsOfAReport()
        {
            Browser browser = Order();
            // A report TstRpt made of a template, a solution, one filter item and one column Qty
            // of datatype 1.
            SiteFixture.Sql("delete from eap_reporttablecol where ideap_reportsolution = 'tst-rs'; delete from eap_reportfilteritem where ideap_reportsolution = 'tst-rs';"
                + " delete from eap_reportsolution where id = 'tst-rs'; delete from eap_reporttemplate where id = 'tst-rt';"
                + " insert into eap_reporttemplate (id, name) values ('tst-rt', 'TstRpt'); insert into eap_reportsolution (id, ideap_reporttemplate) values ('tst-rs', 'tst-rt');"
                + " insert into eap_reportfilteritem (id, ideap_reportsolution, fieldname, displayname) values ('tst-rf', 'tst-rs', 'VoucherDate', 'Date');"
                + " insert into eap_reporttablecol (id, ideap_reportsolution, fieldname, title, datatype, showindex) values ('tst-rc', 'tst-rs', 'Qty', 'Quantity', 1, 1)");
            const string tree = "ajaxpro/CommonPage_printservices_SetDataSource,App_Web_setdatasource.ashx";
            // Left open so each call appends a nodeValue and the closing brace.
            string voucher = "{\"voucherName\":\"TstOrder\",\"templetaID\":\"\",\"printDirType\":\"0\",\"isSys\":false,\"nodeValue\":";

            JArray root = JArray.Parse(browser.Text(tree, voucher + "\"root\"}", "LoadTreeNodes"));
            Assert.Equal(new[] { "sysRootNode", "headRootNode", "DetailRootNode" }, root.Select(n => (string)n["Value"]));
            // The first grid under DetailRootNode lists _rowNo, then its columns as name:type in
            // colindex order.
            Assert.Equal(new[] { "_rowNo", "Qty:Decimal", "Price:Decimal" }, root[2]["Items"][0]["Items"].Select(n => (string)n["Value"]));
            JArray head = JArray.Parse(browser.Text(tree, voucher + "\"headRootNode\"}", "LoadTreeNodes"));
            Assert.Equal(new[] { "Number", "Memo" }, head.Select(n => (string)n["Text"]));

            // With showsysfield 0, Price leaves the tree; the mustshow flags set next override
            // that both ways, so 1 brings Price back and -1 hides the head field Memo.
            SiteFixture.Sql("update eap_vouchertablecolumn set showsysfield = 0 where id = @p0", Prefix + "06");
            Assert.Equal(new[] { "_rowNo", "Qty:Decimal" }, JArray.Parse(browser.Text(tree, voucher + "\"root\"}", "LoadTreeNodes"))[2]["Items"][0]["Items"].Select(n => (string)n["Value"]));
            Assert.Equal("1", browser.Text(tree, "{\"printDirName\":\"TstOrder\",\"fieldName\":\"Lines.Price:Decimal\",\"mustShowCode\":1}", "setMustShow"));
            browser.Text(tree, "{\"printDirName\":\"TstOrder\",\"fieldName\":\"headRootNode.Memo:String\",\"mustShowCode\":-1}", "setMustShow");
            Assert.Equal(new[] { "_rowNo", "Qty:Decimal", "Price:Decimal" }, JArray.Parse(browser.Text(tree, voucher + "\"root\"}", "LoadTreeNodes"))[2]["Items"][0]["Items"].Select(n => (string)n["Value"]));
            Assert.Equal(new[] { "Number" }, JArray.Parse(browser.Text(tree, voucher + "\"headRootNode\"}", "LoadTreeNodes")).Select(n => (string)n["Text"]));
            JArray report = JArray.Parse(browser.Text(tree, "{\"voucherName\":\"TstRpt\",\"templetaID\":\"\",\"printDirType\":\"1\",\"isSys\":false,\"nodeValue\":\"root\"}", "LoadTreeNodes"));
            // Report columns appear as Details.fieldname:datatype, here Details.Qty:1.
            Assert.Equal("Details.Qty:1", (string)report[2]["Items"][0]["Items"][0]["Value"]);
        }

        [Fact]
        public void UserDefinedItemTakenIntoUseBecomesAHeadFieldOfTheTemplate()
        {
            Browser browser = Order();
            // TstOrderDTO gets two user-defined properties, a String and a Decimal, listed in
            // sortno order; with eap_userdefineitem cleared, neither starts in use.
            SiteFixture.Sql("delete from eap_dtoproperty where iddto = 'tst-udto'; delete from eap_dto where id = 'tst-udto'; delete from eap_userdefineitem where dtoname = 'TstOrderDTO';"
                + " insert into eap_dto (id, name) values ('tst-udto', 'TstOrderDTO'); insert into eap_dtoproperty (id, iddto, name, title, type, fieldlength, sortno) values"
                + " ('tst-up1', 'tst-udto', 'priuserdefnvc1', 'Text 1', 'String', 50, 1), ('tst-up2', 'tst-udto', 'priuserdefdecm1', 'Number 1', 'Decimal', 18, 2)");
            const string page = "ajaxpro/CommonPage_CardDesigner_UserDefineItems,App_Web_userdefineitems.ashx";
            const string load = "{\"voucherName\":\"TstOrder\",\"dtoName\":\"TstOrderDTO\",\"udtType\":\"TabInfo\",\"canEditPub\":1}";

            JArray items = JArray.Parse(browser.Text(page, load, "GetUserDefineItemData"));
            Assert.Equal(new[] { "priuserdefnvc1", "priuserdefdecm1" }, items.Select(i => (string)i["dpName"]));
            Assert.False((bool)items[0]["dpCustom_use"]);
            // Rebuilds the grid in the page's DataTable shape: one column per property of the
            // first row, typed System.Boolean or System.String from its JSON type.
            var columns = new JArray(((JObject)items[0]).Properties().Select(p => new JObject { { "Name", p.Name }, { "__type", p.Value.Type == JTokenType.Boolean ? "System.Boolean" : "System.String" } }));
            // Each row keeps its booleans and turns every other value into a string, with null
            // becoming an empty string.
            var rows = new JArray(items.Select(i => new JObject(((JObject)i).Properties().Select(p => new JProperty(p.Name, p.Value.Type == JTokenType.Boolean ? p.Value : (JToken)((string)p.Value ?? ""))))));
            // Only the first item is taken into use, titled Colour.
            rows[0]["dpCustom_use"] = true;
            rows[0]["ctTitle"] = "Colour";
            string save = new JObject { { "voucherName", "TstOrder" }, { "dtoName", "TstOrderDTO" }, { "tabName", "TabHead1" }, { "udtType", "TabInfo" }, { "canEditPub", 1 },
                { "tableIndex", "0" }, { "dtAjax", new JObject { { "Columns", columns }, { "Rows", rows } } } }.ToString();
            // The save answers 0; afterwards the first item is in use with its title, the second
            // is not, and the first has become a control on TabHead1.
            Assert.Equal("0", browser.Text(page, save, "SaveUserDefineIteData"));

            items = JArray.Parse(browser.Text(page, load, "GetUserDefineItemData"));
            Assert.True((bool)items[0]["dpCustom_use"]);
            Assert.Equal("Colour", (string)items[0]["ctTitle"]);
            Assert.False((bool)items[1]["dpCustom_use"]);
            Assert.Equal("Colour", Value("select title from eap_vouchercontrols where voucherid = @p0 and fieldname = 'priuserdefnvc1' and tabpagename = 'TabHead1'", Prefix + "00"));
        }

        [Fact]
        public void MessageTemplateListsTheItemsOfAVoucherRuleAndAnAlertRuleAndKeepsTheSubject()
        {
            Browser browser = Order();
            // An alert object: enum item tst-al, whose code names the column-set solution
            // TstAlertCS, with one ordinary column and one system column.
            SiteFixture.Sql("delete from eap_enumitem where id = 'tst-al'; insert into eap_enumitem (id, code, name) values ('tst-al', 'TstAlertCS', 'Low stock');"
                + " delete from eap_columnset where solutionid = 'tst-alcs'; delete from eap_columnsetsolution where id = 'tst-alcs';"
                + " insert into eap_columnsetsolution (id, name) values ('tst-alcs', 'TstAlertCS');"
                + " insert into eap_columnset (id, solutionid, colpos, field, caption, issystem) values ('tst-alc1', 'tst-alcs', 1, 'InvName', 'Inventory', 0), ('tst-alc2', 'tst-alcs', 2, 'ID', 'Id', 1)");
            const string rule = "SM/MessageCenter/SMSTemplate.aspx?messageRule=VoucherMessageSetting&MessageObject=tst-vt";

            string page = browser.Text(rule);
            // The voucher rule lists head fields as DTO.field with their bracketed title, grid
            // columns under the grid name, and a { entry that opens a block.
            foreach (string item in new[] { "value=\"TstOrderDTO.Code\">[Number]", "value=\"Lines.Qty\">[Quantity(", "value=\"{\">{" })
                Assert.Contains(item, page);
            // Saving answers with a PageAlert call, and the text shows again in the textarea on
            // reload.
            string saved = PostBack(browser, rule, page, "txtVoucher=" + System.Uri.EscapeDataString("[Number] {[Quantity(明细)]}") + "&txtDetail=&btnOK=OK");
            Assert.Contains("PageAlert(", saved);
            Assert.Contains("[Number] {[Quantity(明细)]}</textarea>", browser.Text(rule));
            // The same ajax check as in MessageCenterTests, with the rule and object chosen per
            // call and one detail item mapped to Lines.Qty.
            System.Func<string, string, string, string> check = (messageRule, messageObject, text) => browser.Text("ajaxpro/Ufida.T.SM.MessageCenter.UI.SMSTemplate,App_Web_smstemplate.ashx",
                "{\"str\":\"" + text + "\",\"messageRule\":\"" + messageRule + "\",\"messageObject\":\"" + messageObject + "\",\"objList\":[{\"ItemKey\":\"[Qty(明细)]\",\"ItemValue\":\"Lines.Qty\"}]}",
                "GetCheckDetailFormalStr");
            Assert.Equal("\"\"", check("VoucherMessageSetting", "tst-vt", "{[Qty(明细)]}"));
            Assert.Equal("\"模板中的大括号不成对\"", check("VoucherMessageSetting", "tst-vt", "{[Qty(明细)]"));
            // A closing brace before its opening one fails as a position error under the alert
            // rule too.
            Assert.Equal("\"模板中的大括号位置不正确\"", check("AlertMessageSetting", "tst-al", "}[Qty(明细)]{"));

            string alert = browser.Text("SM/MessageCenter/SMSTemplate.aspx?messageRule=AlertMessageSetting&MessageObject=tst-al");
            // The alert rule lists the non-system columns of its solution, not the voucher's
            // fields.
            Assert.Contains("value=\"InvName\">[Inventory]", alert);
            Assert.DoesNotContain("[Number]", alert);
            Assert.DoesNotContain("[Id]", alert);
        }

        [Fact]
        public void MessageTemplateBraceCheckKeepsTheListedDetailItemInBraces()
        {
            Browser browser = Order();
            // Takes the exact label the page gives Lines.Qty, so the check below uses the item
            // just as listed, whatever its bracketed form.
            string item = System.Text.RegularExpressions.Regex.Match(browser.Text("SM/MessageCenter/SMSTemplate.aspx?messageRule=VoucherMessageSetting&MessageObject=tst-vt"),
                "value=\"Lines.Qty\">([^<]*)<").Groups[1].Value;
            System.Func<string, string> check = text => browser.Text("ajaxpro/Ufida.T.SM.MessageCenter.UI.SMSTemplate,App_Web_smstemplate.ashx",
                "{\"str\":\"" + text + "\",\"messageRule\":\"VoucherMessageSetting\",\"messageObject\":\"tst-vt\",\"objList\":[{\"ItemKey\":\"" + item + "\",\"ItemValue\":\"Lines.Qty\"}]}",
                "GetCheckDetailFormalStr");

            // A single occurrence outside braces fails even when the others are braced; the check
            // passes only when every occurrence is braced.
            Assert.Equal("\"明细项目" + item + "必须放在大括号中\"", check("{" + item + "}{" + item + "}" + item));
            Assert.Equal("\"明细项目" + item + "必须放在大括号中\"", check(item));
            Assert.Equal("\"\"", check("{" + item + "}{" + item + "}"));
        }

        [Fact]
        public void ManualSendWritesTheInternalMessageToTheUserNamedAsReceiver()
        {
            Browser browser = Order();
            // The query names the document, the save state, the voucher code TST-001 and the
            // message object tst-vt.
            const string path = "SM/MessageCenter/vouchermanualsendrule.aspx?id=tst-doc&state=save&voucherCode=TST-001&idMessageObject=tst-vt";
            // Removes earlier messages for TST-001 so the lookup below sees only this send.
            SiteFixture.Sql("delete from eap_messagebox where title like '%TST-001%'");

            // The receivers start with two empty entries before user B's name; the send must not
            // end in a null-reference page and must file the message under B's user id.
            string sent = PostBack(browser, path, browser.Text(path), "chkInterMessage=on&OtherReceivers=" + System.Uri.EscapeDataString(";;" + SiteFixture.UserB) + "&btnOK=OK");
            Assert.DoesNotContain("Object reference", sent);
            Assert.Equal(SiteFixture.IdB, Value("select userid from eap_messagebox where title like '%VoucherCode:TST-001%'"));
        }

        private static string PostBack(Browser browser, string path, string page, string fields)
        {
            // Carries only hidden fields named with __ followed by capitals, such as ASP.NET's
            // __VIEWSTATE, HTML-decoding each value before URL-escaping it so the server gets back
            // what it rendered.
            foreach (System.Text.RegularExpressions.Match hidden in System.Text.RegularExpressions.Regex.Matches(page, "<input type=\"hidden\" name=\"(__[A-Z]+)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
                fields += "&" + hidden.Groups[1].Value + "=" + System.Uri.EscapeDataString(System.Net.WebUtility.HtmlDecode(hidden.Groups[2].Value));
            return browser.Text(path, fields);
        }

        private static string Value(string sql, params object[] values)
        {
            DBSession session = DBSessionFactory.getDBSession();
            // Binds values[i] as p{i} to match @p0, @p1 in the SQL; the as string cast yields null
            // when no row or a non-string value comes back.
            for (int i = 0; i < values.Length; i++)
                session.addParamenter("p" + i, values[i]);
            return session.findValue(sql) as string;
        }
    }
}
