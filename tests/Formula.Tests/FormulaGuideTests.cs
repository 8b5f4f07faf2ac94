using System.IO;
using System.Linq;
using System.Web;
using Ufida.T.EAP.Formula;
using Xunit;
using static Formula.Tests.LedgerFormulaTests;

namespace Formula.Tests
{
    [Collection("periods")]
    public class FormulaGuideTests
    {
        const string Ledger = "9a000000-0000-0000-0000-000000000001", Balance = "9a000000-0000-0000-0000-000000000002";
        const string Qm = "9a000000-0000-0000-0000-0000000000f1", Fs = "9a000000-0000-0000-0000-0000000000f2";

        [Fact]
        public void TheGuideTreeShowsTheSubsystemsCategoriesThenTheirFunctions()
        {
            Sql("delete from eap_reportformulatype where typeid like '9a000000%'; delete from eap_reportformula where formulaid like '9a000000%'");
            Sql("insert into eap_reportformulatype(typeid,idparent,typename,isendnode,typelevel,subsysid) values(@p0,'','账务函数',0,1,4),(@p1,@p0,'余额',0,2,4)", Ledger, Balance);
            Sql("insert into eap_reportformula(formulaid,typeid,formulacode,formulaname,formulatitle,formulaformat) values(@p0,@p1,'QM','QM','期末余额','QM(科目编码,币种,年度,期间)'),(@p2,@p3,'FS','FS','发生','FS()')", Qm, Ledger, Fs, Balance);
            var guide = new Formula_Guide();

            var roots = guide.LoadTreeNodes("root", "", "Voucher");
            var ledger = guide.LoadTreeNodes(Ledger, "", "Voucher");
            Formula_Guide.Formula qm = guide.GetFormula(Qm);
            // the catalog is the site's too (FormReportSiteTests): it goes back as it was
            Sql("delete from eap_reportformulatype where typeid like '9a000000%'; delete from eap_reportformula where formulaid like '9a000000%'");

            Assert.Equal(new[] { "账务函数" }, roots.Select(n => n.Text));
            Assert.False(roots[0].IsLeaf);
            Assert.Equal(new[] { "余额", "期末余额(QM)" }, ledger.Select(n => n.Text));
            Assert.Equal(new[] { false, true }, ledger.Select(n => n.IsLeaf));
            Assert.Equal("QM(科目编码,币种,年度,期间)", qm.FormulaFormat);
        }

        [Fact]
        public void ASearchCallbackAnswersTheHostsFunctionsAsJson()
        {
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://127.0.0.1/", ""), new HttpResponse(new StringWriter()));
            var guide = new Formula_Guide { Page = new System.Web.UI.Page() };
            guide.funcSearchEventHandler += text => new[] { "", "<formulas><formula id='1' name='" + text + "' title='期末&lt;余额&gt;' /></formulas>" };

            guide.RaiseCallbackEvent("Search:QM");
            string json = guide.GetCallbackResult();
            HttpContext.Current = null;

            Assert.Equal("{\"formula\":[{\"id\":\"1\",\"name\":\"QM\",\"title\":\"期末&lt;余额&gt;\"}]}", json);
        }
    }
}
