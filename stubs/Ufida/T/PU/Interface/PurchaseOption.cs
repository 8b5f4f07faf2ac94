// Stand-in for the purchasing module's option service (implements Ufida.T.PU.Interface.IPurchaseOption): the options are
// rows of sm_accinformation under module "PU"; the login date is the signed-in user's.
using System;
using Ufida.T.SM.AccountOption.Interface;

namespace Ufida.T.PU.Interface
{
    public class PurchaseOption : IPurchaseOption
    {
        public DateTime GetLoginDate()
        {
            return Ufida.T.BAP.Base.Util.LoginInfoHelper.GetLoginDate();
        }

        /// <summary>Payables reckoned from arrivals ("1") rather than from invoices; arrivals when the option was never set.</summary>
        public bool IsAmountByPurchaseArrival()
        {
            return (AccountOptionService.Read("PU", "IsAmountByPurchaseArrival") ?? "1") == "1";
        }

        /// <summary>The signed-in user's id.</summary>
        public object GetUserID()
        {
            return Ufida.T.BAP.Base.Util.LoginInfoHelper.GetUserID();
        }
    }
}
