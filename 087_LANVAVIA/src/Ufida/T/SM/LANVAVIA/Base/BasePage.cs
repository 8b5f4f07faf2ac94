// The pages' base under the name that 036 and 038 give it (Ufida.T.SM.LANVAVIA.Base.BasePage): the same class as
// Ufida.T.EAP.LANVAVIA.Base.BasePage.
namespace Ufida.T.SM.LANVAVIA.Base
{
    public class BasePage : Ufida.T.EAP.LANVAVIA.Base.BasePage
    {
    }
}
