/*
 * Drives the form-report web pages over HTTP as a signed-in browser does, against a 2025 ledger
 * that the constructor writes straight into the database. Each test imports templates through the
 * upload page and saves their formulas with the UpdateAll Ajax call. It then opens report, list,
 * search and guide pages, or calls their Ajax methods, and checks the HTML, redirects, quoted JSON
 * strings or database rows that come back. Every helper shares one Browser, whose cookies carry
 * user A's session. A second Browser signs in as user B to test rights, and Dispose removes the
 * 2025 periods afterwards.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;
using Site.Tests;
using Xunit;
using static Site.Tests.SiteFixture;

namespace Formula.Tests
{
    /// <summary>The form-report pages over HTTP (018 lists, 028 import, 043 report page, 023/052 guide, 046 search, 047 query-create,
    /// 079 step 2) on a ledger of 2025: 5301 (leaves 530101, 530102) and 5302.</summary>
    [Collection("periods")]
    public class FormReportSiteTests : IClassFixture<SiteFixture>, IDisposable
    {
        /// <summary>
        /// Monthly receives every imported template. Empty is a sibling type under the same parent
        /// with nothing in it, which is why only its deletion succeeds.
        /// </summary>
        const string Monthly = "10a00000-0000-0000-0000-000000000002", Empty = "10a00000-0000-0000-0000-000000000003";
        /// <summary>
        /// Ajax type names are written as class name, then assembly, which is the form the
        /// ajaxpro/&lt;type&gt;.ashx paths take.
        /// </summary>
        const string Page = "FormReport_ReportPage,App_Web_reportpage", List = "FormReport_Default,App_Web_formreport_default";
        const string Import = "Ufida.T.EAP.FormReport.UI.FormReport_Import,Ufida.T.EAP.FormReport.UI", Hander = "FormReport_SearchCreate_Step2_Hander,App_Web_searchcreate_step2_hander";
        /// <summary>
        /// The sheet XML that UpdateAll stores holds three calc cells, at rows 2, 3 and 4 of column
        /// 2, and one date cell at row 1, column 3; their values are traced in
        /// AnImportedTemplateIsComputedFromTheLedgerRows.
        /// </summary>
        const string Cells = "<formulas><sheet><formula type=\"calc\"><cell row=\"2\" col=\"2\" formulatext='QM(\"5301\",,年,月)'/>"
            + "<cell row=\"3\" col=\"2\" formulatext='QM(\"530101\",,年,月)+QM(\"5302\",,年,月)'/><cell row=\"4\" col=\"2\" formulatext='FS(\"5301\",,年,月)*2'/></formula>"
            + "<formula type=\"date\"><cell row=\"1\" col=\"3\" formulatext=\"TYEAR()\"/></formula></sheet></formulas>";
        /// <summary>
        /// This single browser is user A for every helper; Upload reuses its cookie container so
        /// that the raw multipart post belongs to the same session.
        /// </summary>
        readonly Browser browser = new Browser();

        public FormReportSiteTests()
        {
            // Clears anything an earlier run may have left, including user B's function right,
            // which one test deletes on purpose, so each test starts from the same rows.
            Sql("delete from gl_journal where idaccount between 9101 and 9104; delete from aa_account where id between 9101 and 9104; delete from aa_parentaccount where idparent between 9101 and 9104;"
                + "delete from sm_period where currentyear = 2025; delete from sm_accinformation where sysid = 'SM'; delete from eap_reporttype where id like '10a00000%';"
                + "delete from eap_functionauth where userid = @p0; delete from eap_reporttemplatebasic where typeid = @p1", IdB, Monthly);
            // Account 5301 is the parent of the leaves 530101 and 530102, and every leaf is also
            // listed as its own parent. The journal holds a 500 opening balance on 530101, posted
            // debits of 80, 170 and 12, an unposted 999 debit, and a posted 45 credit on 5302,
            // which is the C-direction account. Twelve periods run from the first to the last day
            // of each month, and only user B gets the FIR20 right.
            Sql("insert into aa_account(id,code,name,dcdirection,isendnode) values(9101,'5301','Bank',@p0,0),(9102,'530101','A',@p0,1),(9103,'530102','B',@p0,1),(9104,'5302','Payables','C',1);"
                + "insert into aa_parentaccount(idparent,idson) values(9101,9102),(9101,9103),(9102,9102),(9103,9103),(9104,9104);"
                + "insert into sm_period(code,currentyear,currentperiod,begindate,enddate) select '2025-' || m, 2025, m, make_date(2025,m,1), make_date(2025,m,1) + interval '1 month' - interval '1 day' from generate_series(1,12) m;"
                + "insert into sm_accinformation(sysid,name,value) values('SM','StdAccount','2025-01-01'),('SM','TUFO','1');"
                + "insert into gl_journal(idaccount,year,currentperiod,madedate,ispost,isperiodbegin,periodbeginamountdr) values(9102,2025,1,'2025-01-01',1,1,500);"
                + "insert into gl_journal(idaccount,year,currentperiod,madedate,amountdr,amountcr,ispost,isperiodbegin) values(9102,2025,2,'2025-02-10',80,0,1,0),"
                + "(9103,2025,3,'2025-03-05',170,0,1,0),(9102,2025,3,'2025-03-06',12,0,1,0),(9102,2025,3,'2025-03-07',999,0,0,0),(9104,2025,3,'2025-03-08',0,45,1,0);"
                + "insert into eap_keyworddef values (1,'KeyYear','Year'),(2,'KeyMonth','Month'),(3,'KeyDeptName','Department'),(4,'KeyProof','Unposted') on conflict do nothing;"
                + "insert into eap_reporttype values ('10a00000-0000-0000-0000-000000000001', null, 'Reports', 1, 0), (@p1, '10a00000-0000-0000-0000-000000000001', 'Monthly', 0, 0),"
                + " (@p2, '10a00000-0000-0000-0000-000000000001', 'Empty', 0, 0);"
                + "insert into eap_functionauth values (@p3, 'FIR20', 'Read');", "BCB904BB-5154-4B1F-8A46-6ECAF2BE4E12", Monthly, Empty, IdB);
            // Each resource's value is its own key followed by {0}, so a message a page fills in
            // can be matched exactly, as in DelTemplate's "FPT0001 Kept".
            foreach (string key in new[] { "Common:CommonNewAdd", "Common:CommonModify", "Common:CommonDelete", "FormReport:FPT0001" })
                Sql("delete from eap_resource where module = @p0 and key = @p1; insert into eap_resource (module, key, value) values (@p0, @p1, @p2)", key.Split(':')[0], key.Split(':')[1], key.Split(':')[1] + " {0}");
            // The sign-in date falls in March 2025, the period most reports below are computed
            // for.
            Assert.True(browser.SignIn(UserA, Password, "2025-03-15"));
        }

        /// <summary>The periods of 2025 go again: the accounts' first period is the earliest there is (ImportTests).</summary>
        public void Dispose()
        {
            Sql("delete from sm_period where currentyear = 2025");
        }

        string Ajax(string type, string method, object arguments)
        {
            // The arguments travel as a JSON body, with the method name passed alongside. The raw
            // answer is returned, so string results keep their JSON quotes, as in "\"2025-3\"".
            return browser.Text("ajaxpro/" + type + ".ashx", JObject.FromObject(arguments).ToString(), method);
        }

        /// <summary>Posts a page's form back as a browser does with a file (multipart), with the hidden fields of its first answer.</summary>
        string Upload(string path, string file, string content, params string[] fields)
        {
            // The page is fetched first so that the hidden fields it renders, whose names start
            // with two underscores and capitals, can be sent back with the file; a fresh boundary
            // is made for each call.
            string page = browser.Text(path), boundary = "----t" + Guid.NewGuid().ToString("N");
            var body = new StringBuilder();
            foreach (Match hidden in Regex.Matches(page, "<input type=\"hidden\" name=\"(__[A-Z]+)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
                fields = fields.Concat(new[] { hidden.Groups[1].Value, System.Web.HttpUtility.HtmlDecode(hidden.Groups[2].Value) }).ToArray();
            // fields must hold names and values in alternating order with an even count, since
            // each step reads a pair.
            for (int i = 0; i < fields.Length; i += 2)
                body.Append("--" + boundary + "\r\nContent-Disposition: form-data; name=\"" + fields[i] + "\"\r\n\r\n" + fields[i + 1] + "\r\n");
            // The file part goes last, under the field name UploadTemplate, and the closing
            // boundary with two trailing dashes ends the body.
            body.Append("--" + boundary + "\r\nContent-Disposition: form-data; name=\"UploadTemplate\"; filename=\"" + file + "\"\r\nContent-Type: application/octet-stream\r\n\r\n" + content + "\r\n--" + boundary + "--\r\n");
            var request = (HttpWebRequest)WebRequest.Create(Root + path);
            request.CookieContainer = browser.Cookies;
            request.Method = "POST";
            request.ContentType = "multipart/form-data; boundary=" + boundary;
            byte[] bytes = Encoding.UTF8.GetBytes(body.ToString());
            using (Stream stream = request.GetRequestStream())
                stream.Write(bytes, 0, bytes.Length);
            using (var reader = new StreamReader(request.GetResponse().GetResponseStream()))
                return reader.ReadToEnd();
        }

        /// <summary>The page's form as a browser posts it back: the hidden fields of its first answer and the given fields.</summary>
        string Form(string path, string fields)
        {
            // Unlike Upload, this matches any element carrying such a hidden name, URL-escapes the
            // decoded values, and appends the caller's fields as they are, so those must already
            // be URL-encoded.
            return string.Join("&", Regex.Matches(browser.Text(path), "name=\"(__[A-Z]+)\" id=\"[^\"]*\" value=\"([^\"]*)\"").Cast<Match>()
                .Select(m => m.Groups[1].Value + "=" + Uri.EscapeDataString(System.Web.HttpUtility.HtmlDecode(m.Groups[2].Value)))) + "&" + fields;
        }

        /// <summary>A template imported from a Cell file (028), its cells' formulas saved as the page's Cell script then does (UpdateAll),
        /// with the keywords year, month and (posted rows only) KeyProof.</summary>
        string Template(string name, string cells)
        {
            // Posting Button1=Import presses the page's import button. Its answer is a script
            // whose ReportPage.UpdateAll call names the new template's id, which the regex takes.
            string script = Upload("FormReport/Import.aspx?OperatorType=Template&TypeId=" + Monthly, name + ".cll", "cell file of " + name, "Button1", "Import");
            string id = Regex.Match(script, "ReportPage.UpdateAll\\(\"([^\"]+)\"").Groups[1].Value;
            // result carries the sheet XML plus an empty second entry. Cols 5 and Rows 10 size the
            // sheet, and that size reappears in the combined report's Sheet element.
            Assert.Equal("true", Ajax(Import, "UpdateAll", new { templateId = id, result = new[] { cells, "" }, Cols = 5, Rows = 10, CurSheet = 0, theUpdateId = id }));
            Sql("insert into eap_reportkeywords values (@p0,'KeyYear',''),(@p0,'KeyMonth',''),(@p0,'KeyProof','N')", id);
            return id;
        }

        static string Value(string sql, string value)
        {
            // The parameter is named with its at sign here, unlike Sql's p0; Convert.ToString
            // turns a null result into an empty string.
            Ufida.T.EAP.Dal.DBSession session = Ufida.T.EAP.Dal.DBSessionFactory.getDBSession();
            session.addParamenter("@p0", value);
            return Convert.ToString(session.findValue(sql));
        }

        /// <summary>A report of the template imported from a Cell file for the month (028), its sheet as the Cell control gives it.</summary>
        string ImportedReport(string template, string month, string sheet)
        {
            // The year 2025, the given month and the department HQ go in as form fields. What ends
            // up stored as the sheet is the dataSource passed to UpdateReportData below.
            string script = Upload("FormReport/Import.aspx?OperatorType=ReportData&TypeId=" + template, "R" + month + ".cll", "cell file", "Button1", "Import", "year", "2025", "month", month, "deptname", "HQ");
            string id = Regex.Match(script, "ReportPage.UpdateReportData\\(\"([^\"]+)\"").Groups[1].Value;
            Assert.Equal("true", Ajax(Import, "UpdateReportData", new { reportId = id, dataSource = sheet, cols = 5, rows = 10, curSheet = 0, sheetName = "", updateId = id }));
            return id;
        }

        [Fact]
        public void AnImportedTemplateIsComputedFromTheLedgerRows()
        {
            string template = Template("Balance", Cells);

            // posted rows up to March: 500 + 80 + 12 + 170 (QM 5301), 592 + 45 (5301's leaf plus 5302), March twice (FS * 2); the year
            string page = browser.Text("FormReport/ReportPage.aspx?OperatorType=ReportData&action=queryCreate&KeyYear=2025&KeyMonth=3&infoId=" + template);

            // Cell values come back as strings in the page's xmlData JSON. The 999 on 530101 is
            // left out because it is unposted, and the date cell holds text ending in 2025 rather
            // than a computed number.
            Assert.Contains("xmlData='[{\"r\":2,\"c\":2,\"v\":\"762\"},{\"r\":3,\"c\":2,\"v\":\"637\"},{\"r\":4,\"c\":2,\"v\":\"364\"},{\"r\":1,\"c\":3,\"v\":\"{ufo}$T2025\"}]'", page);
        }

        [Fact]
        public void ACallNamingSeveralAccountsGivesTheSumOfTheirsBesideOneAccountCallsOfTheSameFunction()
        {
            string template = Template("Several", "<formulas><sheet><formula type=\"calc\"><cell row=\"1\" col=\"2\" formulatext='QM(\"530102,5302\",,年,月)'/>"
                + "<cell row=\"2\" col=\"2\" formulatext='QM(\"5302\",,年,月)'/><cell row=\"3\" col=\"2\" formulatext='FS(\"5301,5302\",,年,月,借)-FS(\"5301,5302\",,年,月,贷)'/>"
                + "<cell row=\"4\" col=\"2\" formulatext='XJQM(\"5301,5302\",,年,月)'/><cell row=\"5\" col=\"2\" formulatext='QM(\"530101\",,年,月)'/></formula></sheet></formulas>");

            // posted rows up to March: 170 + 45 (530102 and 5302), 45 (5302 alone), March's debits 12 + 170 less its credits 45, 762 + 45, 592 (530101, after the list)
            string page = browser.Text("FormReport/ReportPage.aspx?OperatorType=ReportData&action=queryCreate&KeyYear=2025&KeyMonth=3&infoId=" + template);

            // 5302 is the C-direction account, so its 45 credit counts as a positive balance
            // beside 530102's 170 debits. In row 3, the debit and credit calls net that same 45
            // against March's 182 of debits.
            Assert.Contains("xmlData='[{\"r\":1,\"c\":2,\"v\":\"215\"},{\"r\":2,\"c\":2,\"v\":\"45\"},{\"r\":3,\"c\":2,\"v\":\"137\"},{\"r\":4,\"c\":2,\"v\":\"807\"},{\"r\":5,\"c\":2,\"v\":\"592\"}]'", page);
        }

        [Fact]
        public void AReportSavedOnTheReportPageIsFoundAndListedToThoseWithTheRight()
        {
            string template = Template("Saved", Cells);
            // CreateReport answers with the new report's id as a JSON string, and JToken.Parse
            // removes the quotes.
            string report = JToken.Parse(Ajax(Page, "CreateReport", new { reportName = "March", templateId = template, rows = 10, cols = 5, sheet = 0 })).ToString();
            Assert.Equal("true", Ajax(Page, "SendKeyWordsData", new { reportId = report, keyWords = "<k><KeyYear>2025</KeyYear><KeyMonth>3</KeyMonth></k>", sessionId = "s" }));
            // The keywords tie the report to March 2025 and CalcReport fills it, after which
            // HasSameReport names that period as "2025-3".
            Ajax(Page, "CalcReport", new { templateId = template, sheetIndex = 0, queryString = "<k><KeyYear>2025</KeyYear><KeyMonth>3</KeyMonth></k>", sessionId = "s", rows = 10, cols = 5 });

            Assert.Equal("\"2025-3\"", Ajax(Page, "HasSameReport", new { templateId = template, sessionId = "s" }));
            var bob = new Browser();
            Assert.True(bob.SignIn(UserB, Password, "2025-03-15"));
            // User B holds FIR20 Read, so the report A saved appears in B's find list; once that
            // right row is deleted, the same query no longer lists it.
            Assert.Contains("<td>March</td><td>2025</td><td>3</td>", bob.Text("FormReport/Default.aspx?OperatorType=ReportData&searchType=find&KeyYear=2025&KeyMonth=3"));
            Sql("delete from eap_functionauth where userid = @p0", IdB);
            Assert.DoesNotContain("<td>March</td>", bob.Text("FormReport/Default.aspx?OperatorType=ReportData&searchType=find&KeyYear=2025&KeyMonth=3"));
        }

        [Fact]
        public void ImportedReportsOfATemplateCombineCellByCell()
        {
            string template = Template("Combined", Cells);
            string april = ImportedReport(template, "4", "<Sheet><Cell row=\"2\" col=\"2\">900</Cell><Cell row=\"1\" col=\"1\">Cash</Cell></Sheet>");
            string may = ImportedReport(template, "5", "<Sheet><Cell row=\"2\" col=\"2\">100</Cell></Sheet>");

            string combined = JToken.Parse(Ajax(List, "CombineReport", new { reportIds = april + ";" + may, templateId = template })).ToString();

            // Cell 2,2 adds up to 900 + 100 = 1000. The text Cash, present in April only, is kept
            // as it is. The sheet takes the 10 by 5 size set when the reports were imported.
            Assert.Equal("<Sheet no=\"0\" rows=\"10\" cols=\"5\"><Cell row=\"1\" col=\"1\">Cash</Cell><Cell row=\"2\" col=\"2\">1000</Cell></Sheet>",
                Value("select reportdata from eap_reportdata where reportid = @p0", combined));
        }

        [Fact]
        public void ASheetImportedAsXmlKeepsTheCaseOfItsCellsText()
        {
            string template = Template("Xml", Cells);
            // With opFlag=importxml the upload is read as ReportModel XML rather than a Cell file,
            // and its cell text comes back in the page's script as an obj.S call.
            string script = Upload("FormReport/Import.aspx?OperatorType=ReportData&opFlag=importxml&TypeId=" + template, "R7.xml",
                "<ReportModel><Sheet><Total Rows=\"2\" Cols=\"2\"/><Cell Row=\"1\" Col=\"1\">Cash at Bank</Cell></Sheet></ReportModel>", "Button1", "Import", "year", "2025", "month", "7", "deptname", "HQ");

            Assert.Contains("obj.S(1,1,0,\"Cash at Bank\")", script);
        }

        [Fact]
        public void AnEmptyTypeAndATemplateWithoutReportsAreDeletedAndTheTemplateRestored()
        {
            string kept = Template("Kept", Cells), spare = Template("Spare", Cells);
            ImportedReport(kept, "6", "<Sheet/>");

            Assert.Equal("false", Ajax(List, "DelTemplateType", new { typeId = Monthly }));
            Assert.Equal("true", Ajax(List, "DelTemplateType", new { typeId = Empty }));
            // Kept has a report and Spare has none. Monthly still holds templates, so deleting it
            // gives false, while Empty gives true. DelTemplate removes Spare and names Kept in the
            // FPT0001 message instead.
            Assert.Equal("\"\\r\\nFPT0001 Kept\"", Ajax(List, "DelTemplate", new { templateId = kept + ";" + spare }));
            Assert.DoesNotContain("Spare", Ajax(List, "GetTemplateData", new { subSysId = "SYSTEM", typeId = Monthly }));
            // The deleted template is restored by id and appears in Monthly's template list again.
            Assert.Equal("true", Ajax(List, "RestoreTemplate", new { templateIds = spare }));
            Assert.Contains("Spare", Ajax(List, "GetTemplateData", new { subSysId = "SYSTEM", typeId = Monthly }));
        }

        [Fact]
        public void TheSearchPagesOpenForOneTemplateAndForSeveralAndFindTheReportsAlreadyMade()
        {
            string one = Template("One", Cells), two = Template("Two", "<formulas><sheet><formula type=\"calc\"><cell row=\"1\" col=\"1\" formulatext='QM(\"5302\",,年,月)'/></formula></sheet></formulas>");
            ImportedReport(one, "3", "<Sheet><Cell row=\"2\" col=\"2\">5</Cell><Cell row=\"3\" col=\"2\">6</Cell></Sheet>");
            // One's March report holds B2 = 5 and B3 = 6, so B3=B2+1 holds and B2>B3 fails; only
            // the second message comes back from CheckReport.
            Sql("delete from eap_reportformulacheck where templateid = @p0; insert into eap_reportformulacheck values (@p0, 'B3=B2+1', 'B3 is B2 plus one'), (@p0, 'B2>B3', 'B2 exceeds B3')", one);

            // 046: the keyword and report filters of one template, and of two; the back button goes to the local page it was given
            string search = "FormReport/search.aspx?mode=2&pageFlag=query&returnUrl=Default.aspx&templateId=";
            Assert.Contains("keysQuery[1] = \"KeyMonth\"", browser.Text(search + one + "," + two));
            Assert.Contains("id=\"createDate_End\"", browser.Text(search + one));
            // The back button posts the form; the redirect's target is read from its Location
            // header.
            using (HttpWebResponse back = browser.Send(search + one, Form(search + one, "btnBack=x")))
                Assert.EndsWith("/FormReport/Default.aspx", back.Headers["Location"]);

            // 079: the templates chosen before (the session value 043's SetSession keeps), and which of them have a report for March
            Ajax(Page, "SetSession", new { sessionId = "allTemplateIds", value = one + "," + two });
            Assert.Contains("keysQuery[1] = \"KeyMonth\"", browser.Text("FormReport/SearchCreate_Step2.aspx?mode=2"));
            // One already has a March report and Two has none, so names lists One and idsNew keeps
            // only Two's id.
            Assert.Equal("\"{result:true,names:\\\"One\\\",idsNew:\\\"" + two + "\\\"}\"",
                Ajax("FormReport_SearchCreate_Step2,App_Web_searchcreate_step2", "CheckExists", new { idstring = one + "," + two, paras = "KeyYear=2025&KeyMonth=3" }));

            // 047: the reports computed for both templates, the page's function lock taken, and its checks of the report made
            Sql("delete from eap_usefunctionlog where userid = @p0; delete from eap_functionlist where menucode = 'FIR01'; insert into eap_functionlist (menucode, functiontag) values ('FIR01', 'FR_DESIGN')", IdA);
            // FIR01 is mapped to FR_DESIGN, so opening the page must write that tag into user A's
            // function log, which was cleared above; 762 is One's QM 5301 value for March.
            Assert.Contains("\\\"v\\\":\\\"762\\\"", browser.Text("FormReport/SearchCreate_Step2_Hander.aspx?action=queryCreate&KeyYear=2025&KeyMonth=3&taskId=t10&infoId=" + one + "," + two));
            Assert.Equal("FR_DESIGN", Value("select functiontag from eap_usefunctionlog where userid = @p0", IdA));
            // The report the page just made for One is found by its template, then asked whether
            // it exists, whether it has checks, and which of its checks fail.
            string report = Value("select reportid from eap_reportbasic where templateid = @p0", one);
            Assert.Equal("true", Ajax(Hander, "ExistReport", new { reportId = report, currentOperate = "Report" }));
            Assert.Equal("true", Ajax(Hander, "HasCheck", new { reportId = report }));
            Assert.Equal("\"B2 exceeds B3\\r\\n\"", Ajax(Hander, "CheckReport", new { reportId = report }));
        }

        [Fact]
        public void TheAdministratorMayEditATemplateAndAUserWithoutTheRightMayNot()
        {
            var design = new { templateId = Template("Exit", Cells), reportId = "", operateType = "Design" };
            Assert.Equal("true", Ajax(Hander, "HasExitRight", design));
            var bob = new Browser();
            Assert.True(bob.SignIn(UserB, Password, "2025-03-15"));
            // User A, the administrator, passes the design exit-right check. User B, who holds
            // only FIR20 Read, gets false; B's call goes through bob's own cookies, because Ajax
            // always uses user A's browser.
            Assert.Equal("false", bob.Text("ajaxpro/" + Hander + ".ashx", JObject.FromObject(design).ToString(), "HasExitRight"));
        }

        [Fact]
        public void ExecuteGoesOnToTheNextTemplateAndOnceMoreFromThere()
        {
            string one = Template("Executed", Cells), two = Template("Next", Cells);
            string page = "FormReport/SearchCreate_Step2_Hander.aspx?action=view&KeyYear=2025&KeyMonth=3&infoId=" + one + "," + two + "&allids=" + one + "," + two;

            string next, last;
            // Each btnExecute post answers with a redirect, and the second execution is posted on
            // the page that first redirect pointed to.
            using (HttpWebResponse execute = browser.Send(page, Form(page, "btnExecute=x")))
                next = execute.Headers["Location"];
            using (HttpWebResponse execute = browser.Send(next, Form(next, "btnExecute=x")))
                last = execute.Headers["Location"];

            // the ids go in the session: the page of the next template, then the end of the chain (no id left)
            Assert.EndsWith("/FormReport/SearchCreate_Step2_Hander.aspx?action=view&KeyYear=2025&KeyMonth=3&infoId=&allids=&succ=1&from=session", next);
            Assert.EndsWith("/FormReport/SearchCreate_Step2_Hander.aspx?action=view&KeyYear=2025&KeyMonth=3&infoId=&from=session&allids=&succ=2", last);
        }

        [Fact]
        public void TheFormulaGuideListsSearchesAndDescribesTheShippedFunctionsAndPreselectsTheCellsOne()
        {
            // The session value set here is the cell's current formula; the guide preselects its
            // function, which the __DefalutSelFormula line checks.
            Ajax(Page, "SetSessionFormulaGuide", new { formulaText = "QM(\"5301\",,年,月)" });
            const string path = "FormReport/FormulaGuide.aspx?cols=3&rows=4";

            string guide = browser.Text(path);
            // A client callback to the Guider control with a Search term; its answer lists the
            // matching functions as JSON objects with name fields.
            string found = browser.Text(path, Form(path, "__CALLBACKID=Guider&__CALLBACKPARAM=" + Uri.EscapeDataString("Search:累计")));

            Assert.Equal(21, Regex.Matches(guide, "<option").Count);
            Assert.Contains("<option value=\"f0a20000-0000-0000-0000-000000000005\">发生额[FS]</option>", guide);
            Assert.Contains("<span id=\"lblFuncFormat\">QC(科目编码,[币种],年度,[会计期间],[方向],[取值方式],[截止日期],[是否包含未记账凭证],[辅助核算])</span>", guide);
            Assert.Contains("var __DefalutSelFormula = 'f0a20000-0000-0000-0000-000000000002#f0a10000-0000-0000-0000-000000000001#';", guide);
            // The three functions whose descriptions match the search come back in this order.
            Assert.Equal(new[] { "LFS", "SLFS", "LXJLL" }, Regex.Matches(found, "\"name\":\"([A-Z]+)\"").Cast<Match>().Select(m => m.Groups[1].Value));
        }

        [Fact]
        public void TheReportPagesCheckTakesEachShippedFunctionAndRefusesAnUnknownOneAndAnOpenCall()
        {
            Ufida.T.EAP.Dal.DBSession session = Ufida.T.EAP.Dal.DBSessionFactory.getDBSession();
            // Every stored example must verify with an empty answer. The function's name is put in
            // front of the answer so that a failure shows which function broke.
            foreach (System.Data.DataRow function in session.findDataTable("select formulaname, example from eap_reportformula order by showindex").Rows)
                Assert.Equal(function[0] + " \"\"", function[0] + " " + Ajax(Page, "VerifyFormula", new { formulaText = function[1] }));

            // An empty string means the formula is valid. Otherwise the answer names what failed:
            // the function with a malformed account code, the unknown function, or the text of an
            // unclosed call.
            Assert.Equal("\"\"", Ajax(Page, "VerifyFormula", new { formulaText = "QM(\"5301\",,年,月)-FS(\"5302\",,年,月,贷)*2" }));
            Assert.Equal("\"QM\"", Ajax(Page, "VerifyFormula", new { formulaText = "QM(\"53a1\",,年,月)" }));
            Assert.Equal("\"ABC\"", Ajax(Page, "VerifyFormula", new { formulaText = "QM(\"5301\",,年,月)+ABC(1)" }));
            Assert.Equal("\"QM(5301\"", Ajax(Page, "VerifyFormula", new { formulaText = "QM(5301" }));
        }
    }
}
