/*
 * Calls Formula_Guide directly, without a site. LoadTreeNodes with "root" gives the four shipped
 * categories, and a category's Value gives that category's functions as leaves. GetFormula gives a
 * function's parameter format by its id. The second test sets up a throwaway HttpContext and a
 * page, hooks a search handler, raises a "Search:" callback, and checks the JSON that
 * GetCallbackResult builds from the handler's XML.
 */
using System.IO;
using System.Linq;
using System.Web;
using Ufida.T.EAP.Formula;
using Xunit;

namespace Formula.Tests
{
    [Collection("periods")]
    public class FormulaGuideTests
    {
        [Fact]
        public void TheGuideTreeShowsTheShippedCategoriesThenTheirFunctions()
        {
            var guide = new Formula_Guide();

            var roots = guide.LoadTreeNodes("root", "", "SYSTEM");
            // The first category's Value serves as the parent key of the next level.
            var balances = guide.LoadTreeNodes(roots[0].Value, "", "SYSTEM");
            Formula_Guide.Formula fs = guide.GetFormula("f0a20000-0000-0000-0000-000000000005");

            Assert.Equal(new[] { "余额函数", "发生额函数", "现金流量函数", "现金流量补充资料函数" }, roots.Select(n => n.Text));
            Assert.False(roots[0].IsLeaf);
            Assert.Equal(new[] { "期初余额(QC)", "期末余额(QM)", "数量期初余额(SQC)", "数量期末余额(SQM)" }, balances.Select(n => n.Text));
            Assert.All(balances, n => Assert.True(n.IsLeaf));
            Assert.Equal("FS(科目编码,[币种],年度,[会计期间],[方向],[取值方式],[起始日期],[结束日期],[摘要],[摘要匹配方式],[是否包含未记账凭证],[辅助核算])", fs.FormulaFormat);
        }

        [Fact]
        public void ASearchCallbackAnswersTheHostsFunctionsAsJson()
        {
            // The callback needs a current HttpContext; it is cleared again at the end so later
            // tests start without one.
            HttpContext.Current = new HttpContext(new HttpRequest("", "http://127.0.0.1/", ""), new HttpResponse(new StringWriter()));
            var guide = new Formula_Guide { Page = new System.Web.UI.Page() };
            // The handler answers an array whose second entry is formula XML; the search text
            // becomes the name.
            guide.funcSearchEventHandler += text => new[] { "", "<formulas><formula id='1' name='" + text + "' title='期末&lt;余额&gt;' /></formulas>" };

            guide.RaiseCallbackEvent("Search:QM");
            string json = guide.GetCallbackResult();
            HttpContext.Current = null;

            // The title's escaped entities reach the JSON as written in the XML.
            Assert.Equal("{\"formula\":[{\"id\":\"1\",\"name\":\"QM\",\"title\":\"期末&lt;余额&gt;\"}]}", json);
        }
    }
}
