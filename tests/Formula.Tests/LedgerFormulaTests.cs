/*
 * Integration tests for the report formula service, run against the database through DBSession.
 * Ledger wipes and rewrites a fixed year-2031 ledger and some 2032 vouchers, and each test calls
 * it first so the test starts from known rows. Keywords supplies the report's year, month and
 * posting filter. The test builds each formula call with Call and evaluates them all in one
 * ReportFormulaBP.Invoke, then compares every result with a sum worked out from the seeded rows.
 * The test that runs the keyword service restores gl_keyword in a finally block.
 */
using System;
using System.Collections.Generic;
using Ufida.T.BAP.Base;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.FormReport.DTO;
using Ufida.T.TUFO.BP;
using Xunit;

namespace Formula.Tests
{
    /// <summary>
    /// Tests in the same xUnit collection never run in parallel with each other, so these tests and
    /// ReportFunctionChecksTests, which also delete and insert sm_period and the 'SM' rows of
    /// sm_accinformation, cannot overwrite each other's periods mid-test.
    /// </summary>
    [Collection("periods")]
    public class LedgerFormulaTests
    {
        static LedgerFormulaTests()
        {
            // the web application a page runs in, as a host sets it (Mono's configuration reads it when a page is made)
            AppDomain.CurrentDomain.SetData(".appPath", System.IO.Path.GetTempPath());
            AppDomain.CurrentDomain.SetData(".appVPath", "/");
        }

        internal static void Sql(string sql, params object[] values)
        {
            DBSession session = DBSessionFactory.getDBSession();
            for (int i = 0; i < values.Length; i++)
                session.addParamenter("p" + i, values[i]);
            session.executeNonQuery(sql);
        }

        /// <summary>
        /// Passed as dcdirection for 6601 and its two leaves, and as direction for 660101's 2032
        /// rows, while 6602 gets 'C'; the expected signs of every balance below depend on this
        /// split.
        /// </summary>
        const string Debit = "BCB904BB-5154-4B1F-8A46-6ECAF2BE4E12";

        /// <summary>The year 2031 of a ledger: 6601 (leaves 660101, 660102) and 6602, periods, an opening balance and vouchers.</summary>
        static void Ledger()
        {
            // Deletes first so the method can be rerun: every id in 9001 to 9004 and every 2031
            // row is removed before being inserted again.
            Sql("delete from gl_journal where year=2031; delete from aa_account where id between 9001 and 9004; delete from aa_parentaccount where idparent between 9001 and 9004;"
                + "delete from sm_period where currentyear=2031; delete from sm_accinformation where sysid='SM'");
            // 6601 is a parent (isendnode 0) and holds no journal rows of its own, so its results
            // can only come from its leaves 660101 and 660102 through aa_parentaccount.
            Sql("insert into aa_account(id,code,name,dcdirection,isendnode) values(9001,'6601','A',@p0,0),(9002,'660101','A1',@p0,1),(9003,'660102','A2',@p0,1),(9004,'6602','B','C',1)", Debit);
            // Each leaf also maps to itself, so one join on idparent reaches a leaf's own rows as
            // well as a parent's children.
            Sql("insert into aa_parentaccount(idparent,idson) values(9001,9002),(9001,9003),(9002,9002),(9003,9003),(9004,9004)");
            for (int month = 1; month <= 12; month++)
                Sql("insert into sm_period(currentyear,currentperiod,begindate,enddate) values(2031,@p0,make_date(2031,@p0,1),make_date(2031,@p0,1) + interval '1 month' - interval '1 day')", month);
            // Sets the ledger's start date to the first day of 2031, so no period of the year
            // falls before the ledger starts.
            Sql("insert into sm_accinformation(sysid,name,value) values('SM','StdAccount','2031-01-01')");
            // Creates three vouchers in March on days 5, 10 and 15, each carrying cash flow item
            // 901; only the third (9003, amount 500) is left unposted, so posted-only sums give 40
            // + 2 = 42.
            Sql("delete from gl_cashflowinfo where iddocdto between 9001 and 9003; delete from gl_doc where id between 9001 and 9003; delete from aa_cashflowitem where id=9001;"
                + "insert into aa_cashflowitem(id,code,name) values(9001,'901','sales receipts');"
                + "insert into gl_doc(id,idperiod,voucherdate,ispost) select 9000 + p, id, make_date(2031,3,p*5), case when p=3 then 0 else 1 end from sm_period, generate_series(1,3) p where currentyear=2031 and currentperiod=3;"
                + "insert into gl_cashflowinfo(iddocdto,idcashflowitem,amount) values(9001,9001,40),(9002,9001,2),(9003,9001,500)");
            // Adds the opening balance of 100 on the debit side of 660101, which every balance up
            // to a period includes.
            Sql("insert into gl_journal(idaccount,year,currentperiod,madedate,ispost,isperiodbegin,periodbeginamountdr) values(9002,2031,1,'2031-01-01',1,1,100)");
            // Each row is account, period, debit, credit, posted flag. Period 3 of 660101 has 7
            // posted and 1000 unposted, and period 4's 300 lies after March, so it stays out of
            // any March balance.
            foreach (var row in new[] { new[] { 9002, 1, 50, 0, 1 }, new[] { 9003, 2, 0, 20, 1 }, new[] { 9002, 3, 7, 0, 1 }, new[] { 9002, 3, 1000, 0, 0 }, new[] { 9002, 4, 300, 0, 1 }, new[] { 9004, 2, 0, 5, 1 } })
                Sql("insert into gl_journal(idaccount,year,currentperiod,madedate,amountdr,amountcr,ispost,isperiodbegin) values(@p0,2031,@p1,make_date(2031,@p1,15),@p2,@p3,@p4,0)", row[0], row[1], row[2], row[3], row[4]);
            // Only 6602's rows get the currency, so a USD balance of 6601 is 0 while 6602's is 5.
            Sql("delete from aa_currency where id=9001; insert into aa_currency(id,code,name) values(9001,'USD','US dollar'); update gl_journal set idcurrency=9001 where idaccount=9004");
            // 2032, period 5: two vouchers of 660101 against 6602 with quantities and no summary, the second not posted
            Sql("delete from gl_journal where year=2032; insert into gl_journal(idaccount,docid,direction,amountdr,amountcr,quantitydr,quantitycr,ispost,idcurrency,year,currentperiod,madedate,isperiodbegin)"
                + " select *, 1, 2032, 5, '2032-05-15', 0 from (values (9002,9201,@p0,8,0,2,0,1), (9004,9201,'C',0,8,0,2,1), (9002,9202,@p0,50,0,5,0,0), (9004,9202,'C',0,50,0,5,0)) v", Debit);
        }

        /// <summary>
        /// Builds the argument array Invoke expects: the parsed arguments, then the function name
        /// (the text before the first '('), then the full call text last. The caller keys the
        /// dictionary by that last element.
        /// </summary>
        static string[] Call(string text, params string[] args)
        {
            // For example, Call("FS(\"6601\",,年,月)", "6601", "", "年", "月") gives { "6601", "",
            // "年", "月", "FS", the full text }.
            var list = new List<string>(args) { text.Substring(0, text.IndexOf('(')), text };
            return list.ToArray();
        }

        /// <summary>The report's keywords: the year 2031, March, and KeyProof empty (posted rows only).</summary>
        static List<ReportKeyWordsDataDTO> Keywords()
        {
            return new List<ReportKeyWordsDataDTO>
            {
                new ReportKeyWordsDataDTO { KeyName = "keyyear", KeyValue = "2031" },
                new ReportKeyWordsDataDTO { KeyName = "keymonth", KeyValue = "3" },
                new ReportKeyWordsDataDTO { KeyName = "keyproof", KeyValue = "" }
            };
        }

        [Fact]
        public void ReportFormulasOfAnAccountAndPeriodComeFromItsLedgerRows()
        {
            Ledger();
            // Sets the business context's accountant year and login date to March 2031, matching
            // the keywords, before any formula is evaluated.
            BusinessContext.Current.UserInfo = new UserInfo { AccountantYear = 2031, LoginDate = new DateTime(2031, 3, 10) };
            var keywords = Keywords();
            // Keyed by call text, so each result is read back with the same string; Add throws if
            // the same text appears twice.
            var calls = new Dictionary<string, string[]>();
            foreach (string[] call in new[] { Call("QM(\"6601\",,年,月)", "6601", "", "年", "月"), Call("QM(\"6602\",,年,月)", "6602", "", "年", "月"),
                Call("QM(\"6601\",\"USD\",年,月)", "6601", "USD", "年", "月"), Call("QM(\"6602\",\"USD\",年,月)", "6602", "USD", "年", "月"),
                Call("QC(\"6601\",,年,月)", "6601", "", "年", "月"), Call("FS(\"6601\",,年,月)", "6601", "", "年", "月"),
                Call("FS(\"6601\",,年,2,贷)", "6601", "", "年", "2", "贷"), Call("FS(\"6602\",,年,2,借)", "6602", "", "年", "2", "借"),
                Call("XJLL(年,月,,,\"901\")", "年", "月", "", "", "901"), Call("XYZ(\"6601\")", "6601"),
                Call("SJE(\"6601\",,2032,5)", "6601", "", "2032", "5"), Call("SDFS(\"6601\",\"6602\",,2032,5)", "6601", "6602", "", "2032", "5"),
                Call("DFS(\"6602\",\"6601\",,2032,5,借)", "6602", "6601", "", "2032", "5", "借"), Call("DFS(\"6601\",\"6602\",,2032)", "6601", "6602", "", "2032"),
                Call("QM(\"6601\",,年,月,,,2031-12-31)", "6601", "", "年", "月", "", "", "2031-12-31"), Call("FZZJ(\"6602\",\"USD\",年,2)", "6602", "USD", "年", "2"),
                Call("FJYFS(\"6602\",\"USD\",年,2,贷)", "6602", "USD", "年", "2", "贷"),
                Call("ZCCZ(\"6601\",\"6602\",,年,月)", "6601", "6602", "", "年", "月") })
                calls.Add(call[call.Length - 1], call);

            // All calls are evaluated in one Invoke, which returns a value for each key of calls.
            Dictionary<string, string> values = new ReportFormulaBP().Invoke(calls, keywords);

            // posted rows only (keyproof), periods up to March (QM), before March (QC), in March (FS), the credit side (贷) and the debit
            // side (借, of a credit account) in February, by the direction words shipped in gl_keyword,
            // the cash flow item in March (XJLL), in US dollars
            Assert.Equal(137m, decimal.Parse(values["QM(\"6601\",,年,月)"]));
            // 6602 holds only the posted credit of 5 in February; as 'C', not the debit value, is
            // its direction, the result is 5 and not −5.
            Assert.Equal(5m, decimal.Parse(values["QM(\"6602\",,年,月)"]));
            Assert.Equal(0m, decimal.Parse(values["QM(\"6601\",\"USD\",年,月)"]));
            Assert.Equal(5m, decimal.Parse(values["QM(\"6602\",\"USD\",年,月)"]));
            // The balance before March: 100 + 50 − 20 = 130. The balance up to March (QM) adds
            // March's posted 7 to give 137, and the unposted 1000 stays out.
            Assert.Equal(130m, decimal.Parse(values["QC(\"6601\",,年,月)"]));
            Assert.Equal(7m, decimal.Parse(values["FS(\"6601\",,年,月)"]));
            Assert.Equal(20m, decimal.Parse(values["FS(\"6601\",,年,2,贷)"]));
            // 6602 has no debit in February, so the debit side is 0.
            Assert.Equal(0m, decimal.Parse(values["FS(\"6602\",,年,2,借)"]));
            // Posted March vouchers only: 40 + 2 = 42, leaving out the unposted 500.
            Assert.Equal(42m, decimal.Parse(values["XJLL(年,月,,,\"901\")"]));
            // A function name the service does not know yields an empty string instead of a
            // number.
            Assert.Equal("", values["XYZ(\"6601\")"]);

            // a liability's increase in a currency in a period (FZZJ); with no KeyProof keyword, posted rows only (XJLL)
            Assert.Equal(5m, decimal.Parse(values["FZZJ(\"6602\",\"USD\",年,2)"]));
            Assert.Equal(5m, decimal.Parse(values["FJYFS(\"6602\",\"USD\",年,2,贷)"]));
            Assert.Equal(7m, decimal.Parse(values["ZCCZ(\"6601\",\"6602\",,年,月)"]));
            string xjll = "XJLL(年,月,,,\"901\")";
            // Passing only the year and month keywords (no keyproof entry) still gives 42, so the
            // unposted 500 is left out when the keyword is absent, just as when it is empty.
            Assert.Equal(42m, decimal.Parse(new ReportFormulaBP().Invoke(new Dictionary<string, string[]> { { xjll, Call(xjll, "年", "月", "", "", "901") } }, keywords.GetRange(0, 2))[xjll]));
            // posted rows only (keyproof) in 2032 too: the net quantity of 6601 (SJE) and its quantity against 6602 (SDFS), the debit
            // side of 6602 against 6601 (DFS, 借) and the year of 6601 against 6602 (DFS); QM up to March with an end date
            Assert.Equal(2m, decimal.Parse(values["SJE(\"6601\",,2032,5)"]));
            // In 2032 only voucher 9201 is posted, so its quantity of 2 counts and 9202's 5 does
            // not; 9201's amount of 8 is the whole year of 6601 against 6602 checked below.
            Assert.Equal(2m, decimal.Parse(values["SDFS(\"6601\",\"6602\",,2032,5)"]));
            Assert.Equal(0m, decimal.Parse(values["DFS(\"6602\",\"6601\",,2032,5,借)"]));
            Assert.Equal(8m, decimal.Parse(values["DFS(\"6601\",\"6602\",,2032)"]));
            // Adding an end date of the year's last day to QM leaves the balance up to March at
            // 137.
            Assert.Equal(137m, decimal.Parse(values["QM(\"6601\",,年,月,,,2031-12-31)"]));
        }

        [Fact]
        public void TheTrailingPostingAndAuxiliaryArgumentsOfZCCZAndSDFSFilterTheirRows()
        {
            Ledger();
            BusinessContext.Current.UserInfo = new UserInfo { AccountantYear = 2031, LoginDate = new DateTime(2031, 3, 10) };
            var keywords = Keywords();
            // The seventh argument of this ZCCZ call is 本币 and the eighth is Y, placed after the
            // usual account, year and month arguments.
            string zccz = "ZCCZ(\"6601\",\"6602\",,年,月,本币,Y)";

            // the seventh argument Y takes the unposted 1000 of March in, whatever KeyProof says
            Assert.Equal(1007m, decimal.Parse(new ReportFormulaBP().Invoke(new Dictionary<string, string[]> { { zccz, Call(zccz, "6601", "6602", "", "年", "月", "本币", "Y") } }, keywords)[zccz]));

            // SDFS with every argument, unposted rows too (Y), and the person that the auxiliary argument names (its item and id, as
            // AuxAccBase reads 个人=code): the first voucher's 2 and not the second's 5
            Sql("update gl_journal set idauxaccperson = 77 where year = 2032 and docid = 9201");
            // Builds the formula object directly rather than through Invoke, so that the auxiliary
            // argument can be filled before Result runs. Argslists[9] is the tenth argument, the
            // trailing empty one, which the test casts to AuxAccBase and adds the person id 77 to.
            var sdfs = (Ufida.T.TUFO.BP.Formula.Base.FormulaBase)Ufida.T.TUFO.BP.Formula.FormulFactory.GetFotmulsObject("SDFS",
                Call("SDFS(\"6601\",\"6602\",,2032,5,,,,Y,)", "6601", "6602", "", "2032", "5", "", "", "", "Y", ""), keywords);
            ((Ufida.T.TUFO.BP.Parameter.Base.AuxAccBase)sdfs.Argslists[9]).AuxAcc.Add(new KeyValuePair<string, string>("auxaccperson", "77"));
            // With Y, unposted rows count as well, so without the person filter the quantity would
            // be 2 + 5 = 7; only 9201's rows have idauxaccperson 77, which leaves 2.
            Assert.Equal(2m, Convert.ToDecimal(sdfs.Result().DataTable.Rows[0][0]));
        }

        [Fact]
        public void SavingTheAuxiliaryItemsInUseMarksTheirKeywordsUsedAndStopsTheOthers()
        {
            try
            {
                // Passes the auxiliary items in use, by name, to the keyword service, which
                // rewrites isused in gl_keyword.
                new Ufida.T.TUFO.BP.Common.KeyWordBP().Update(new List<Ufida.T.SM.AuxAccounting.DTO.AuxiliaryAccountingDTO>
                {
                    new Ufida.T.SM.AuxAccounting.DTO.AuxiliaryAccountingDTO { Name = "AuxAccDepartment", Title = "部门" },
                    new Ufida.T.SM.AuxAccounting.DTO.AuxiliaryAccountingDTO { Name = "AuxAccPerson", Title = "个人" }
                });

                // Loads every keyword code with its isused flag, for lookups by code.
                var used = new Dictionary<string, int>();
                foreach (System.Data.DataRow row in DBSessionFactory.getDBSession().findDataTable("select code, isused from gl_keyword").Rows)
                    used[(string)row["code"]] = Convert.ToInt32(row["isused"]);
                Assert.Equal(1, used["AuxAccDepartment"]);
                Assert.Equal(1, used["AuxAccPerson"]);
                // A customer auxiliary item missing from the list is marked unused.
                Assert.Equal(0, used["AuxAccCustomer"]);
                // The debit keyword is not an auxiliary item, and it stays in use.
                Assert.Equal(1, used["debit"]);
            }
            finally
            {
                // Marks every auxiliary keyword as used again, whether or not the asserts passed,
                // so tests run later that name an auxiliary item such as 个人 do not find it
                // stopped.
                Sql("update gl_keyword set isused = 1 where isauxacc = 1");
            }
        }
    }
}
