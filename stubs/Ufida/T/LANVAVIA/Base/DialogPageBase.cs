// Stand-in for the dialog page base under the name some pages give it (Ufida.T.LANVAVIA.Base.DialogPageBase): the same as Ufida.T.EAP.DialogPageBase.
namespace Ufida.T.LANVAVIA.Base
{
    public class DialogPageBase : Ufida.T.EAP.DialogPageBase
    {
    }
}
