// Stand-in for the system manager's period carry-forward service (Ufida.T.SM.Interface.IPeroidCarryForward).
using System.Security.Principal;
using Ufida.T.EAP.DataStruct.Context;

namespace Ufida.T.SM.Interface
{
    public interface IPeroidCarryForward
    {
        void ClearCarryForwordState();
        Ufida.T.EAP.ErrorInfo.CarryForwardStateInf GetCarryForwordState();
        bool PeroidValidate(AccountStruct account, PeriodDTO period);
        bool UnPeroidCarryForward(AccountStruct account, ref string state);
        /// <summary>Makes the new account set from the original one at the period (with details, sales and stock as chosen), after a backup into backPath.</summary>
        void PeroidCarryForward(AccountStruct original, PeriodDTO originalPeriod, AccountStruct created, PeriodDTO newPeriod, out string state,
            bool withDetail, bool withSale, bool withStock, bool backup, string backPath, WindowsIdentity identity, string hostAndPort);
    }
}
