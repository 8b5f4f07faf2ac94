// Stand-in for the platform's fixed-asset common service (Ufida.T.AM.Interface.Common.IAMCommonService).
using System.Collections;

namespace Ufida.T.AM.Interface.Common
{
    public interface IAMCommonService
    {
        /// <summary>Messages naming the vouchers made after the given asset vouchers (which stop them being deleted).</summary>
        IList GetVoucherInfoAfterVoucher(string[] ids, string[] codes, string voucherType);
    }
}
