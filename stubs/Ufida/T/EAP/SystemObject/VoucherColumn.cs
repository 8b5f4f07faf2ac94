// Stand-in for the platform's voucher grid column (Ufida.T.EAP.SystemObject.VoucherColumn): a column of a voucher table.
using System;

namespace Ufida.T.EAP.SystemObject
{
    [Serializable]
    public class VoucherColumn : TableColumnInfo
    {
    }
}
