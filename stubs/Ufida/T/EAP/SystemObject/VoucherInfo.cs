// Stand-in for the platform's voucher template (Ufida.T.EAP.SystemObject.VoucherInfo).
using System;

namespace Ufida.T.EAP.SystemObject
{
    [Serializable]
    public class VoucherInfo : Ufida.T.EAP.Domains.DTO
    {
    }
}
