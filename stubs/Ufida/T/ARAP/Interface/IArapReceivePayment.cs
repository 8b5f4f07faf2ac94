// Stand-in for the receivables/payables module's receipt-and-payment service (Ufida.T.ARAP.Interface.IArapReceivePayment).
using System.Collections;

namespace Ufida.T.ARAP.Interface
{
    public interface IArapReceivePayment
    {
        /// <summary>The receipt/payment DTOs (the fields asked) that meet the OQL condition.</summary>
        IList FindList(string selectFields, string whereOql);
    }
}
