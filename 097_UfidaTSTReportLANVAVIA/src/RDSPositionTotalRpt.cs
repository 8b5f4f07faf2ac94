/*
 * Configures the warehouse and location filters of an inventory summary report page: it attaches
 * handler names and makes the location filter read-only unless the warehouse filter exists and
 * holds a value.
 */
using System.Web.UI;
using Ufida.T.BAP.SDK;
using Ufida.T.LANVAVIA.Privilege;
using Ufida.T.BAP.Fields.Common;
using Ufida.T.EAP.WebControls;
using Ufida.T.EAP.Report.DTO;
using Ufida.T.SM.Prediction.DTO;
using Ufida.T.BAP.Web.SearchSolution;
using Ufida.T.ST.Report.LANVAVIA.Util;
using Ufida.T.EAP.Report.Control;
using Ufida.T.EAP.Report.Model;
using IErrorInfo = Ufida.T.EAP.Global.Interface.UFIDA.U9.EAP.Base.ErrorInfo.IErrorInfo;
using Ufida.T.BAP.Web.Report;
using Ufida.T.BAP.Web;
using Ufida.T.BAP.Web.Util;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.BAP.Base;
using Ufida.T.EAP.DataStruct;
using Ufida.T.LANVAVIA.UA;
using Ufida.T.LANVAVIA;
using Ufida.T.EAP.Base.LANVAVIA;
using Ufida.T.LANVAVIA.Util;

using Ufida.T.UA.CurrentStockQuery.Interface;
using Ufida.T.UA.CurrentStockQuery.DTO;
using Ufida.T.SM.DTO;
using Ufida.T.AA.DTO;
using Ufida.T.SM.Interface;
using Ufida.T.ST.Interface;
using Ufida.T.EAP.DTO.Interface;
using Ufida.T.EAP.Report.Util;

namespace Ufida.T.ST.Report.LANVAVIA
{
    /// <summary>
    /// 核算账簿库存收发存汇总表
    /// </summary>
    internal class RDSPositionTotalRpt : ReportWithSimpleSearch
    {
        /// <summary>
        /// 注册事件房子华简单查询表现层[CtrlSimpleSearchItemByCode 是个继承EditControl的类型]
        /// </summary>
        protected override void RegisterEventAndHandleSimpleSearch()
        {
            //在UIP层做了事件处理
            MultiRefTextBox warehouseFilter = base.SearchManager.FindFilterControlByName<MultiRefTextBox>("Warehouse.ID");
            // Both filters are looked up by name and either may be null, so each is checked before
            // it is used.
            MultiRefTextBox locationFilter = base.SearchManager.FindFilterControlByName<MultiRefTextBox>("InventoryLocation.ID");

            if (warehouseFilter != null)
            {
                warehouseFilter.OnRefClicked = "warehouseRefClicked";
                warehouseFilter.OnRefChanged = "warehouseRefChanged";
            }
            if (locationFilter != null)
            {
                locationFilter.OnRefClick = "inventoryLocationRefClick";
                // The location filter becomes editable only when a warehouse value is present at
                // the time of this call, so with no warehouse filter it stays read-only.
                if ((warehouseFilter != null) && (warehouseFilter.Value != null))
                {
                    locationFilter.ReadOnly = false;
                }
                else
                {
                    locationFilter.ReadOnly = true;
                }
            }
        }
    }
}
