/*
 * Calls server-side classes through Site.Ajax by type name and method with JSON arguments and
 * checks the JSON that comes back: a member's password check and change, the export of voucher
 * metadata as SQL inserts, and the service-call recorder that replays a call. Each test seeds its
 * own rows under a new GUID.
 */
using System;
using System.Linq;
using Newtonsoft.Json.Linq;
using Xunit;

namespace WebParts.Tests
{
    public class AjaxToolsTests
    {
        /// <summary>
        /// Each target is written as "Type,Assembly", the form Site.Ajax passes on.
        /// </summary>
        private const string ChangePassword = "Ufida.T.CodeBehind.BaseInfo.DR.Member.ChangePassword,App_Code";
        private const string Export = "Ufida.T.EAP.LANVAVIA.Tools.ExportTableDataToSQL,Ufida.T.EAP.LANVAVIA";
        private const string Watch = "Ufida.T.EAP.LANVAVIA.Tools.ServiceWatch,Ufida.T.EAP.LANVAVIA";

        [Fact]
        public void MemberPasswordIsCheckedAndChanged()
        {
            string id = Guid.NewGuid().ToString();
            Site.Sql("insert into aa_member (id, code, name, password) values (@p0, 'M1', 'Member', 'old')", id);
            // check sends a memberDTO with the member's id and a password and returns the raw text
            // CheckPwd answers.
            Func<string, string> check = pwd => Site.Ajax(ChangePassword, "CheckPwd", new JObject { { "memberDTO", new JObject { { "ID", id }, { "Password", pwd } } } }.ToString());

            // Before the change only "old" matches; after ChangePwd only "new" does.
            Assert.Equal("false", check("new"));
            Assert.Equal("true", check("old"));
            // ChangePwd answers with the member as JSON, whose Code must be the seeded "M1".
            JObject changed = JObject.Parse(Site.Ajax(ChangePassword, "ChangePwd", new JObject { { "memberDTO", new JObject { { "ID", id }, { "Password", "new" } } } }.ToString()));
            Assert.Equal("M1", (string)changed["Code"]);
            Assert.Equal("true", check("new"));
            Assert.Equal("false", check("old"));
        }

        /// <summary>
        /// Every part uses the voucher's id both as its own id and as its link, so the tab, table
        /// and column all hang off one id; the tab name "tab''s" is stored with one apostrophe.
        /// </summary>
        private static string VoucherWithParts()
        {
            string id = Guid.NewGuid().ToString();
            string name = "V" + id;
            Site.Sql("insert into eap_voucher (id, name) values (@p0, @p1)", id, name);
            Site.Sql("insert into eap_vouchertab (id, voucherid, name) values (@p0, @p0, 'tab''s')", id);
            Site.Sql("insert into eap_vouchertable (id, voucherid, name) values (@p0, @p0, 'detail')", id);
            Site.Sql("insert into eap_vouchertablecolumn (id, tableid, name) values (@p0, @p0, 'qty')", id);
            return name;
        }

        [Fact]
        public void AShippedVoucherExportedRunsBackAsTheSameRows()
        {
            // export sends one named argument with the value "StoreEdit" and unwraps the JSON
            // string the method returns.
            Func<string, string, string> export = (method, argument) => JToken.Parse(Site.Ajax(Export, method, new JObject { { argument, "StoreEdit" } }.ToString())).Value<string>();
            string sql = export("ExportReportSQL", "searchPlanID");
            // Deletes the "AADR-StoreEdit" voucher's rows child tables first, then runs the
            // exported SQL in the same batch, so the voucher is rebuilt from the export alone.
            Site.Sql("delete from eap_vouchertablecolumngroup where tableid in (select id from eap_vouchertable where voucherid = @p0); delete from eap_vouchertablecolumn where tableid in"
                + " (select id from eap_vouchertable where voucherid = @p0); delete from eap_vouchertable where voucherid = @p0; delete from eap_vouchercontrols where voucherid = @p0;"
                + " delete from eap_voucherwebcontrols where voucherid = @p0; delete from eap_vouchertab where voucherid = @p0; delete from eap_voucher where id = @p0;\n" + sql, "AADR-StoreEdit");

            Assert.Contains("insert into EAP_VoucherTableColumn ", sql);
            // The report-plan export and the voucher export must give the same lines, compared in
            // sorted order so line order does not matter.
            Assert.Equal(sql.Split('\n').OrderBy(line => line), export("ExportVoucherSQL", "voucherName").Split('\n').OrderBy(line => line));
        }

        [Fact]
        public void ServiceWatchRecordsAServiceCallAndRunsItAgain()
        {
            string name = VoucherWithParts();
            // Clear and Record come before the export so that the export is the call captured, and
            // Run follows it so that the call is replayed.
            Site.Ajax(Watch, "Clear", "{}");
            Site.Ajax(Watch, "Record", "{}");
            string sql = JToken.Parse(Site.Ajax(Export, "ExportVoucherSQL", new JObject { { "voucherName", name } }.ToString())).Value<string>();
            Site.Ajax(Watch, "Run", "{}");

            JArray calls = JArray.Parse(Site.Ajax(Watch, "GetRecordAll", "{}"));
            // Exactly one ExportTableDataSQL call must be recorded; its recorded return is the
            // exported SQL, and its replayed return must match it and pass.
            JToken call = Assert.Single(calls, c => (string)c["MethodName"] == "ExportTableDataSQL");
            Assert.Equal(sql, JToken.Parse((string)call["ReturnValueJSON"]).Value<string>());
            Assert.Equal(call["ReturnValueJSON"], call["RunReturnVaueJSON"]);
            Assert.True((bool)call["RunPassed"]);
        }
    }
}
