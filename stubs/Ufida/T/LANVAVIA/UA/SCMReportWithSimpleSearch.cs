// Stand-in for the supply-chain report page base (Ufida.T.LANVAVIA.UA.SCMReportWithSimpleSearch): the platform's report page with a simple search, as the SCM pages extend it.
using Ufida.T.BAP.Web.Report;

namespace Ufida.T.LANVAVIA.UA
{
    public class SCMReportWithSimpleSearch : ReportWithSimpleSearch
    {
        /// <summary>The host's drill-down hook hands the url on to the SCM pages' form of it.</summary>
        public override string[] SetBeforeAssociateSpecialInfo(Ufida.T.BAP.Web.Util.UrlInfo url, string code, string title)
        {
            return SetBeforeAssociateSpecialInfo(url as Ufida.T.LANVAVIA.Util.UrlInfo ?? (url == null ? null : new Ufida.T.LANVAVIA.Util.UrlInfo(url.Url)), code, title);
        }

        public virtual string[] SetBeforeAssociateSpecialInfo(Ufida.T.LANVAVIA.Util.UrlInfo url, string code, string title)
        {
            return base.SetBeforeAssociateSpecialInfo((Ufida.T.BAP.Web.Util.UrlInfo)url, code, title);
        }
    }
}
