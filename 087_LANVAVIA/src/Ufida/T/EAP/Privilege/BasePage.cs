// The pages' base under the name that 045 gives it (BasePage, from the namespaces it imports only Ufida.T.EAP.Privilege can hold it
// without making another page's BasePage ambiguous): the same class as Ufida.T.EAP.LANVAVIA.Base.BasePage.
namespace Ufida.T.EAP.Privilege
{
    public class BasePage : Ufida.T.EAP.LANVAVIA.Base.BasePage
    {
    }
}
