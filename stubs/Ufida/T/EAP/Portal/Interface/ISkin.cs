// Stand-in for the platform's skin service (Ufida.T.EAP.Portal.Interface.ISkin).
using Ufida.T.EAP.Data;

namespace Ufida.T.EAP.Portal.Interface
{
    public interface ISkin
    {
        UFTable GetUserSkin();
    }
}
