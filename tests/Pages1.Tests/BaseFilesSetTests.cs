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

        /// <summary>A card template (style 6) of the DTO, with a head tab of two fields (Code, Name) and a grid of two columns; its ids are
        /// the prefix and 0 to 6.</summary>
        private static void Card(string prefix, string name)
        {
            SiteFixture.Sql("delete from eap_vouchercontrols where voucherid = @p0; delete from eap_vouchertablecolumn where voucherid = @p0;"
                + " delete from eap_vouchertable where voucherid = @p0; delete from eap_vouchertab where voucherid = @p0; delete from eap_voucher where id = @p0;"
                + " insert into eap_voucher (id, name, title, dtoname, voucherstyle) values (@p0, @p1, @p1, 'TstCardDTO', 6);"
                + " insert into eap_vouchertab (id, voucherid, name, title) values (@p2, @p0, 'TabHead1', 'Head');"
                + " insert into eap_vouchercontrols (id, voucherid, tabid, tabpagename, name, fieldname, dtoprop, title, originaltitle, ctlindex, showsysfield, allowuserdef) values"
                + " (@p3, @p0, @p2, 'TabHead1', 'Code', 'Code', 'Code', 'Code', 'Code', 1, 1, 1), (@p4, @p0, @p2, 'TabHead1', 'Name', 'Name', 'Name', 'Name', 'Name', 2, 1, 1);"
                + " insert into eap_vouchertable (id, voucherid, name, title, tabletype) values (@p5, @p0, 'Lines', 'Lines', 'Table');"
                + " insert into eap_vouchertablecolumn (id, tableid, voucherid, name, fieldname, title, colindex) values"
                + " (@p6, @p5, @p0, 'Qty', 'Qty', 'Quantity', 1), (@p7, @p5, @p0, 'Price', 'Price', 'Price', 2)",
                prefix + "0", name, prefix + "1", prefix + "2", prefix + "3", prefix + "4", prefix + "5", prefix + "6");
        }

        [Fact]
        public void FieldsAreRetitledAndHiddenAndTheTitleGoesToTheOtherCardsOfTheDto()
        {
            Card("7e500000-0000-0000-0000-00000000001", "TstCard");
            Card("7e500000-0000-0000-0000-00000000002", "TstCard2");
            Browser browser = Pages.SignedIn();

            string page = browser.Text("CommonPage/CardDesigner/BaseFilesSet.aspx?VoucherName=TstCard");
            Assert.Contains("<span value=\"TabHead1\">Head</span><span value=\"Lines\">Lines</span>", page);
            JArray fields = JArray.Parse(browser.Text(Designer, "{\"voucherName\":\"TstCard\",\"tabName\":\"TabHead1\",\"tabType\":\"TabInfo\"}", "GetVoucherMetaData"));
            Assert.Equal(new[] { "Code", "Name" }, new[] { (string)fields[0]["Title"], (string)fields[1]["Title"] });

            string save = new JObject
            {
                { "voucherName", "TstCard" }, { "tabName", "TabHead1" }, { "tabType", "TabInfo" },
                { "dtAjax", new JObject { { "Columns", Columns() }, { "Rows", new JArray { Row(fields[0], "Item code", true), Row(fields[1], "Name", false) } } } }
            }.ToString();
            Assert.Equal("true", browser.Text(Designer, save, "SaveVoucherMetaData"));

            fields = JArray.Parse(browser.Text(Designer, "{\"voucherName\":\"TstCard\",\"tabName\":\"TabHead1\",\"tabType\":\"TabInfo\"}", "GetVoucherMetaData"));
            Assert.Equal("Item code", (string)fields[0]["Title"]);
            Assert.False((bool)fields[1]["Visible"]);
            JArray other = JArray.Parse(browser.Text(Designer, "{\"voucherName\":\"TstCard2\",\"tabName\":\"TabHead1\",\"tabType\":\"TabInfo\"}", "GetVoucherMetaData"));
            Assert.Equal("Item code", (string)other[0]["Title"]);
            Assert.True((bool)other[1]["Visible"]);
        }

        private static JArray Columns()
        {
            var columns = new JArray();
            foreach (string column in new[] { "ID:Guid", "Parent:String", "CtlIndex:Int32", "Name:String", "Title:String", "Visible:Boolean", "AllowNull:Boolean",
                "RecordValue:Boolean", "Top:Int32", "Left:Int32", "TabIndex:Int32" })
                columns.Add(new JObject { { "Name", column.Split(':')[0] }, { "__type", "System." + column.Split(':')[1] } });
            return columns;
        }

        /// <summary>A row of the designer's grid as its client posts it: texts and numbers as strings.</summary>
        private static JObject Row(JToken field, string title, bool visible)
        {
            return new JObject
            {
                { "ID", (string)field["ID"] }, { "Parent", (string)field["Parent"] }, { "CtlIndex", (string)field["CtlIndex"] }, { "Name", (string)field["Name"] },
                { "Title", title }, { "Visible", visible }, { "AllowNull", false }, { "RecordValue", false }, { "Top", "0" }, { "Left", "0" }, { "TabIndex", "0" }
            };
        }
    }
}
