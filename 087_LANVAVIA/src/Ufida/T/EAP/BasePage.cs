// The pages' base under the name that 062, 064, 074, 076, 078 and 025 give it (Ufida.T.EAP.BasePage): the same class as
// Ufida.T.EAP.LANVAVIA.Base.BasePage, which 025 casts it to.
namespace Ufida.T.EAP
{
    public class BasePage : Ufida.T.EAP.LANVAVIA.Base.BasePage
    {
    }
}
