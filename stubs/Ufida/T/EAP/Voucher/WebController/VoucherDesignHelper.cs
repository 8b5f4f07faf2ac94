// Stand-in for the platform's card layout helper (Ufida.T.EAP.Voucher.WebController.VoucherDesignHelper): lays the visible head fields
// out in their order (CtlIndex), ColCount fields a row.
using System.Linq;
using Ufida.T.EAP.SystemObject;

namespace Ufida.T.EAP.Voucher.WebController
{
    public static class VoucherDesignHelper
    {
        public static void AutoLayer(VoucherInfo voucherInfo)
        {
            int columns = voucherInfo.ColCount > 0 ? voucherInfo.ColCount : 3, index = 0;
            foreach (LabelControlInfo label in voucherInfo.LabelControls.Where(l => l.Visible).OrderBy(l => l.CtlIndex))
            {
                label.Top = index / columns;
                label.Left = index % columns;
                label.TabIndex = ++index;
            }
        }
    }
}
