// Stand-in for the purchasing module's option service (Ufida.T.PU.Interface.IPurchaseOption).
using System;

namespace Ufida.T.PU.Interface
{
    public interface IPurchaseOption
    {
        DateTime GetLoginDate();
        object GetUserID();
        bool IsAmountByPurchaseArrival();
    }
}
