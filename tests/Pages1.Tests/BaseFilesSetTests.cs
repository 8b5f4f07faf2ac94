/*
 * Makes two card templates of the same DTO through the voucher card's ajax controller. It then
 * reads one card's head fields from the base-file settings page, saves a grid that retitles the
 * first field and hides the second, and reads both cards back. The new title reaches the other
 * card, but the hiding does not. A final postback of the page's save button must re-render the
 * tabs, clear the changed flag and write exactly one operation-log entry.
 */
using Newtonsoft.Json.Linq;
using Site.Tests;
using Xunit;

namespace Pages1.Tests
{
    /// <summary>010 CommonPage/CardDesigner/BaseFilesSet.aspx: a base-file card's fields are opened, retitled and hidden, saved and read back.</summary>
    [Collection("site")]
    public class BaseFilesSetTests
    {
        private const string Designer = "ajaxpro/DragDesign_BaseFilesSet,App_Web_basefilesset.ashx";

        private static readonly string run = System.Guid.NewGuid().ToString("N").Substring(0, 8);

        /// <summary>A card template (style 6) of the DTO made on the designer's voucher card: a head tab of two fields (Code, Name) and a grid
        /// of two columns, the fields and columns shown.</summary>
        private static void Card(Browser browser, string name)
        {
            const string card = "ajaxpro/Ufida.T.IDE.LANVAVIA.VoucherEditController,Ufida.T.IDE.LANVAVIA.ashx";
            // The raw JSON body with action and data is what the ajax client sends; the Data of
            // New's response is the template filled in below.
            JToken dto = JObject.Parse(browser.Text(card, "{\"action\":\"New\",\"data\":{\"NodeValue\":\"root\"}}", "ExecuteAjaxActionInternal"))["Data"];
            dto["Name"] = dto["Title"] = name;
            dto["DtoName"] = "TstCardDTO";
            dto["VoucherStyle"] = 6;
            dto["Tabs"] = new JArray(JObject.FromObject(new { Name = "TabHead1", Title = "Head", LabelControls = new[] {
                new { Name = "Code", Title = "Code", FieldName = "Code", DtoProp = "Code", OriginalTitle = "Code", CtlIndex = 1, Visible = true, ShowSysField = true, AllowUserDef = true },
                new { Name = "Name", Title = "Name", FieldName = "Name", DtoProp = "Name", OriginalTitle = "Name", CtlIndex = 2, Visible = true, ShowSysField = true, AllowUserDef = true } } }));
            dto["Tables"] = new JArray(JObject.FromObject(new { Name = "Lines", Title = "Lines", TableType = "Table", Columns = new[] {
                new { Name = "Qty", Title = "Quantity", FieldName = "Qty", ColIndex = 1, Visible = true, ShowSysField = true },
                new { Name = "Price", Title = "Price", FieldName = "Price", ColIndex = 2, Visible = true, ShowSysField = true } } }));
            // The saved template's JSON must echo its name; nothing else of the response is
            // checked.
            Assert.Contains("\"Name\":\"" + name + "\"", browser.Text(card, new JObject { { "action", "Save" }, { "data", new JObject { { "dto", dto } } } }.ToString(), "ExecuteAjaxActionInternal"));
        }

        [Fact]
        public void FieldsAreRetitledAndHiddenAndTheTitleGoesToTheOtherCardsOfTheDto()
        {
            Browser browser = Pages.SignedIn();
            string card = "TstCard" + run, other = "TstCard2" + run;
            Card(browser, card);
            Card(browser, other);

            string page = browser.Text("CommonPage/CardDesigner/BaseFilesSet.aspx?VoucherName=" + card);
            // The page lists the card's tabs as spans in this order; GetVoucherMetaData for the
            // head tab returns Code first and Name second.
            Assert.Contains("<span value=\"TabHead1\">Head</span><span value=\"Lines\">Lines</span>", page);
            JArray fields = JArray.Parse(browser.Text(Designer, "{\"voucherName\":\"" + card + "\",\"tabName\":\"TabHead1\",\"tabType\":\"TabInfo\"}", "GetVoucherMetaData"));
            Assert.Equal(new[] { "Code", "Name" }, new[] { (string)fields[0]["Title"], (string)fields[1]["Title"] });

            // The body is shaped like a posted table: the column list from Columns, plus one row
            // per field that keeps the ID, Parent and CtlIndex read above, so each row matches an
            // existing field.
            string save = new JObject
            {
                { "voucherName", card }, { "tabName", "TabHead1" }, { "tabType", "TabInfo" },
                { "dtAjax", new JObject { { "Columns", Columns() }, { "Rows", new JArray { Row(fields[0], "Item code", true), Row(fields[1], "Name", false) } } } }
            }.ToString();
            Assert.Equal("true", browser.Text(Designer, save, "SaveVoucherMetaData"));

            fields = JArray.Parse(browser.Text(Designer, "{\"voucherName\":\"" + card + "\",\"tabName\":\"TabHead1\",\"tabType\":\"TabInfo\"}", "GetVoucherMetaData"));
            Assert.Equal("Item code", (string)fields[0]["Title"]);
            Assert.False((bool)fields[1]["Visible"]);
            // The other card of the same DTO shows the new title but keeps Name visible.
            JArray others = JArray.Parse(browser.Text(Designer, "{\"voucherName\":\"" + other + "\",\"tabName\":\"TabHead1\",\"tabType\":\"TabInfo\"}", "GetVoucherMetaData"));
            Assert.Equal("Item code", (string)others[0]["Title"]);
            Assert.True((bool)others[1]["Visible"]);

            // Posts the form back with the card chosen in rcbBaseFiles and btnSave pressed.
            string saved = Pages.PostBack(browser, "CommonPage/CardDesigner/BaseFilesSet.aspx?VoucherName=" + card, page, "rcbBaseFiles=" + card, "btnSave=");
            Assert.Contains("<span value=\"TabHead1\">Head</span><span value=\"Lines\">Lines</span>", saved);
            Assert.Contains("bChanged=false;TalertOnServer(", saved);
            var log = Ufida.T.EAP.Dal.DBSessionFactory.getDBSession();
            log.addParamenter("@p0", "修改单据设置：" + card);
            // The log row is matched by menu code SYS0803 and by a message holding the card's
            // name; a count of 1 means the save was logged once.
            Assert.Equal(1, log.findValue("select count(*) from eap_operationlog where menucode = 'SYS0803' and optname = @p0"));
        }

        private static JArray Columns()
        {
            var columns = new JArray();
            // Each entry is Name:Type, and the type becomes a System-qualified __type; ID:Guid,
            // for example, yields Name ID with __type System.Guid.
            foreach (string column in new[] { "ID:Guid", "Parent:String", "CtlIndex:Int32", "Name:String", "Title:String", "Visible:Boolean", "AllowNull:Boolean",
                "RecordValue:Boolean", "Top:Int32", "Left:Int32", "TabIndex:Int32" })
                columns.Add(new JObject { { "Name", column.Split(':')[0] }, { "__type", "System." + column.Split(':')[1] } });
            return columns;
        }

        /// <summary>A row of the designer's grid as its client posts it: texts and numbers as strings.</summary>
        private static JObject Row(JToken field, string title, bool visible)
        {
            // Only Visible, AllowNull and RecordValue are real booleans; Top, Left and TabIndex
            // are fixed at "0", and ID, Parent, CtlIndex and Name are copied from the field read
            // back.
            return new JObject
            {
                { "ID", (string)field["ID"] }, { "Parent", (string)field["Parent"] }, { "CtlIndex", (string)field["CtlIndex"] }, { "Name", (string)field["Name"] },
                { "Title", title }, { "Visible", visible }, { "AllowNull", false }, { "RecordValue", false }, { "Top", "0" }, { "Left", "0" }, { "TabIndex", "0" }
            };
        }
    }
}
