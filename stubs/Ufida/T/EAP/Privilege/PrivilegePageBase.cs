// Stand-in for the platform's page base of the rights pages (Ufida.T.EAP.Privilege.PrivilegePageBase).
namespace Ufida.T.EAP.Privilege
{
    public class PrivilegePageBase : System.Web.UI.Page
    {
    }
}
