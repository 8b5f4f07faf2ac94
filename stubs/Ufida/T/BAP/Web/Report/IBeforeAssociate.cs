// Stand-in for the platform's drill-down hook of a report page (Ufida.T.BAP.Web.Report.IBeforeAssociate): the page may
// change the url, menu code and title of a drill-down before it opens; it returns them.
namespace Ufida.T.BAP.Web.Report
{
    public interface IBeforeAssociate
    {
        string[] BeforeAssociate(Ufida.T.BAP.Web.Util.UrlInfo url, string code, string title);
    }
}
