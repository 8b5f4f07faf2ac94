/*
 * Attaches client-side script hooks to two controls of a report's simple-search panel, on top of
 * SCMReportWithSimpleSearch. The override finds the IsReverse checkbox and the Inventory.Code
 * range pickers by name. It writes the names of script functions into them, and the page must
 * define those functions.
 */
using Ufida.T.LANVAVIA.UA;
using Ufida.T.BAP.Base.Report;
using Ufida.T.BAP.Web.Report;
using System.Web.UI;
using System.Web.UI.WebControls;
using Ufida.T.EAP.WebControls;
using Ufida.T.EAP.Voucher.WebComponent;
using Ufida.T.EAP.Privilege.Interface;
using Ufida.T.EAP.Privilege.DTO;

using Ufida.T.EAP.Domains.SearchDataStructure;
using Ufida.T.EAP.Domains;

using Ufida.T.EAP.Report.Model;
using Ufida.T.EAP.QueryExt;
using Ufida.T.EAP.Report.Interface;
using Ufida.T.EAP.Report.DTO;
using EAP.Voucher.CtrlSolution;
using Ufida.T.EAP.ReportModel;


using Ufida.T.ST.BD;
using Ufida.T.SM.DTO;
using Ufida.T.AA.DTO;
using Ufida.T.SM.Interface;
using Ufida.T.DI.DTO;
using Ufida.T.EAP.SearchControl;
using Ufida.T.DI.Interface;
using Ufida.T.LANVAVIA.UA.RecordQuery;
using Ufida.T.AA.Interface;
using Ufida.T.Approval.DTO;
using Ufida.T.Validate.Interface;
using Ufida.T.EAP.Util.BAPUtils;
using Ufida.T.AA.BaseProfile;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.BAP.Web.Report;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.EAP.Pkm;
using Ufida.T.EAP.CommonInterface.SystemManagement;
using Ufida.T.LANVAVIA.Util;
using Ufida.T.LANVAVIA.TraceBack;
namespace Ufida.T.ST.Report.LANVAVIA
{
    internal class AssemDetachDetailRpt : SCMReportWithSimpleSearch
    {
        /// <summary>
        /// Each control is looked up on its own and skipped when the search layout lacks it, so
        /// either hook can be attached without the other.
        /// </summary>
        protected override void RegisterEventAndHandleSimpleSearch()
        {
            CheckBox cbis = this.SearchManager.FindFilterControlByName<CheckBox>("IsReverse");
            if (cbis != null)
            {
                cbis.Attributes["onclick"] = "IsReverseClicked()";  
            }
            // FindBetweenControl returns the pickers of the Inventory.Code range. Only the first
            // one in the array gets the change handler.
            RefComboBox[] rfs = this.SearchManager.FindBetweenControl<RefComboBox>("Inventory.Code");
            if (rfs != null)
            {
                (rfs[0] as RefComboBox).OnRefChanged = "InventoryRefClicked";
            }
                                    
        }
    }
}
