// Stand-in implementation of the AR/AP write-off service (IArapStrikeBalance): the receivables/payables ledger it writes off is not in
// the stand-in, so a write-off is refused.
using System;

namespace Ufida.T.ARAP.Interface
{
    public class ArapStrikeBalanceService : IArapStrikeBalance
    {
        public object AutomaticWriteOff(string advanceWhere, string detailWhere, string pageCode)
        {
            throw new NotSupportedException("应收应付核销不在此替身中");
        }
    }
}
