// Stand-in for the platform's performance-check page base (Ufida.T.SM.LANVAVIA.TPerformanceContainer): the tool's page; the checks
// themselves are the platform's and not here.
namespace Ufida.T.SM.LANVAVIA
{
    public class TPerformanceContainer : System.Web.UI.Page
    {
    }
}
