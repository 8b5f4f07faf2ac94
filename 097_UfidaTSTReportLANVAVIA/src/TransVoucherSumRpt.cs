/*
 * A voucher summary report controller that returns no filter context and removes the list
 * restrictions on the in-warehouse and out-warehouse filters.
 */
using Ufida.T.BAP.Base.Report;
using Ufida.T.LANVAVIA.UA;
using Ufida.T.EAP.WebControls;

namespace Ufida.T.ST.Report.LANVAVIA
{
    public class TransVoucherSumRpt : SCMReportWithSimpleSearch
    {
        public override void InitReportControl()
        {
            base.InitReportControl();

            // Runs after base.InitReportControl, so the emptied DropDownWhere and RefWhere replace
            // whatever the base call left. Both filters then list warehouses without extra
            // conditions.
            MultiRefTextBox cmbidInWarehouse = this.SearchManager.FindFilterControlByName<MultiRefTextBox>("InWarehouse.ID");
            if (null != cmbidInWarehouse)
            {
                cmbidInWarehouse.DropDownWhere = string.Empty;
                cmbidInWarehouse.RefWhere = string.Empty;
            }

            MultiRefTextBox cmbidOutWarehouse = this.SearchManager.FindFilterControlByName<MultiRefTextBox>("OutWarehouse.ID");
            if (null != cmbidOutWarehouse)
            {
                cmbidOutWarehouse.DropDownWhere = string.Empty;
                cmbidOutWarehouse.RefWhere = string.Empty;
            }
        }

        public override FilterContext GetFilterContext()
        {
            return null;
        }
    }
}
