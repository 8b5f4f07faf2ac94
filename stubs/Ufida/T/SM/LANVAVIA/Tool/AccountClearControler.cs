// Stand-in for the platform's cache and account clearing page base (Ufida.T.SM.LANVAVIA.Tool.AccountClearControler): the tool's page;
// the clearing itself is the platform's and not here.
namespace Ufida.T.SM.LANVAVIA.Tool
{
    public class AccountClearControler : System.Web.UI.Page
    {
    }
}
