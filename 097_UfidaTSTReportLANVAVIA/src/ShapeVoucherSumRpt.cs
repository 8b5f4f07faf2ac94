/*
 * Sets up the search panel of a voucher summary report. It returns no filter context, binds client
 * handlers to the IsReverse checkbox and the lower inventory code, and locks the upper inventory
 * code while IsReverse is checked.
 */
using System.Web.UI.WebControls;
using Ufida.T.LANVAVIA.UA;
using Ufida.T.BAP.Base.Report;
using Ufida.T.EAP.WebControls;

namespace Ufida.T.ST.Report.LANVAVIA
{
    public class ShapeVoucherSumRpt : SCMReportWithSimpleSearch
    {
        public override FilterContext GetFilterContext()
        {
            return null;
        }
        protected override void RegisterEventAndHandleSimpleSearch()
        {
            CheckBox ckbIsReverse = SearchManager.FindFilterControlByName<CheckBox>("IsReverse");
            if (ckbIsReverse != null)
            {
                ckbIsReverse.Attributes["onclick"] = "IsReverseClicked()";
            }

            RefComboBox[] cbInventoryCode = SearchManager.FindBetweenControl<RefComboBox>("Inventory.Code");
            if (cbInventoryCode != null)
            {
                (cbInventoryCode.GetValue(0) as RefComboBox).OnRefChanged = "InventoryRefClicked";

                // Only the starting state is set here: the upper bound at index 1 is read-only
                // when IsReverse is already checked at load.
                if (ckbIsReverse != null && ckbIsReverse.Checked)
                {
                    (cbInventoryCode.GetValue(1) as RefComboBox).ReadOnly = true;
                }
            }
        }
    }
}
