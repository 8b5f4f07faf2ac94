// Stand-in for the platform's often-used functions service (Ufida.T.EAP.Portal.Interface.IOftenUsingFunc).
using Ufida.T.EAP.Data;

namespace Ufida.T.EAP.Portal.Interface
{
    public interface IOftenUsingFunc
    {
        UFTable GetOftenUsingFuncByUser();
    }
}
