/*
 * A report page for capital occupancy. It hides or shows columns based on flags the query returns
 * in UserDefinedInfo. The base report framework calls the overrides. InitReportControl turns off
 * automatic matrix layout. AddAndSetReportParameterDefine publishes total-amount values from the
 * query result as report parameters. The column handler registered in
 * AddDelegateMethodToReportHelper hides warehouse, period and inventory-class grouping and display
 * columns once the matching flag reads "true". The page also forwards drill-through URLs to the
 * voucher URL helper. An Ajax method marks the saved report solution so that clicking a report
 * column triggers a detail query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Ufida.T.BAP.Base.Report;
using Ufida.T.BAP.Web;
using Ufida.T.BAP.Web.Report;
using Ufida.T.BAP.Web.Util;
using Ufida.T.EAP.Report.DTO;
using Ufida.T.EAP.Report.Model;
using Ufida.T.ST.DTO;
using Ufida.T.EAP.Report.Interface;
using Ufida.T.ST.Interface;
using Ufida.T.ST.Report.LANVAVIA.Util;
using Ufida.T.EAP.ReportModel;
using Ufida.T.ST.Report.LANVAVIA.CurrentStockQuery;
using Ufida.T.EAP.Aop;
using System.Transactions;
using Ufida.T.EAP.DataService.Common;
using Ufida.T.EAP.AopBase;
using Ufida.T.EAP.Report.Control;
using Ufida.T.SA.Interface;

namespace Ufida.T.ST.Report.LANVAVIA
{
    class CapitalOccupancyRpt : ReportWithSimpleSearch
    {
        public override FilterContext GetFilterContext()
        {
            // No filter context is built for this report; the base class receives null.
            return null;
        }

        protected override bool ReportSolutionChange
        {
            get
            {
                // The solution is always reported as changed, whatever the current search or
                // layout.
                return true;
            }
        }

        public override void InitReportControl()
        {
            base.InitReportControl();
            // Runs after the base setup so the base cannot turn automatic matrix layout back on.
            Context.ReportHelper.AutoMatrix = false;
        }

        private decimal TotalAmount;

        protected override void AddAndSetReportParameterDefine()
        {
            base.AddAndSetReportParameterDefine();
            // Without a query result or its user-defined info, only the base parameters are
            // defined.
            if (QueryResult != null && QueryResult.UserDefinedInfo != null)
            {
                foreach (KeyValuePair<string, string> kv in QueryResult.UserDefinedInfo)
                {
                    // The match is by substring, so keys such as "TotalAmount" and
                    // "GroupTotalAmount" are both registered under their own names, each as a
                    // decimal parameter carrying the stored string value.
                    if (kv.Key.Contains("TotalAmount"))
                    {
                        Context.ReportHelper.AddParameterDefinition(kv.Key, kv.Value, TDataType.Decimal);
                    }
                }
            }
        }

        #region IBeforeAssociate 成员
        /// <summary>
        /// 前置报表查询
        /// </summary>
        /// <param name="url"></param>
        /// <param name="code"></param>
        /// <param name="title"></param>
        /// <returns></returns>
        public string[] BeforeAssociate(UrlInfo url, string code, string title)
        {
            // The code and title arguments are not used; only the URL decides the voucher URLs
            // returned.
            return ST_ReportUrlHelper.TransferReportUrlToVoucherUrl(url);
        }
        #endregion

        #region 指定报表栏目行单击触发前台明细查询
        /// <summary>
        /// Exposed through AjaxPro so the browser can call it when a column is set up for
        /// click-through detail.
        /// </summary>
        [AjaxPro.AjaxMethodAttribute]
        public void SetSpecialReportColumn(UrlInfo urlInfo)
        {
            // The substring check keeps the marker from being appended twice, and the solution is
            // saved only when it actually changes.
            if (!Context.ReportSolution.Userdefined.Contains("ReportColumnClick"))
            {
                Context.ReportSolution.Userdefined += ";ReportColumnClick";
                Context.ReportService.EditReportSolution(Context.ReportSolution);
            }
        }
        #endregion

        #region 主子报表相关设置
        protected override void AddDelegateMethodToReportHelper()
        {
            // The handler runs before the framework builds condition expressions, so changes to
            // Gather and Display shape the final layout.
            Context.ReportHelper.Instance.onChangeColumnInfoOrGroupInfoBeforeConExp += new ChangeColumnInfoOrGroupInfoBeforeConExp(my_ChangeColumnInfoOrGroupInfoBeforeConExp);
        }
        void my_ChangeColumnInfoOrGroupInfoBeforeConExp(IList<GroupColumnInfo> listGCI, IList<ReportTableColumnInfo> listRTC)
        {
            //如果已经点过库房隐藏列
            bool isHWareHouse = false;
            if (QueryResult != null && QueryResult.UserDefinedInfo["isHWareHouse"] != null)
            {
                // Only the exact string "true" sets the flag; any other value leaves it false.
                isHWareHouse = QueryResult.UserDefinedInfo["isHWareHouse"] == "true" ? true : false;
            }
            if (isHWareHouse)
            {
                foreach (GroupColumnInfo item in listGCI)
                {
                    // Stops grouping on the warehouse field of the record.
                    if (item.FieldName == "RDRecord.IDWarehouse")
                        item.Gather = false;
                }
                foreach (ReportTableColumnInfo item in listRTC)
                {
                    // All four warehouse-related display columns are hidden together.
                    if (item.FieldName == "WarehouseInfo" || item.FieldName == "Warehouse" || item.FieldName == "WarehouseCode" || item.FieldName == "IDWarehouse")
                        item.Display = false;
                }
            }

            //如果已经点过期间隐藏列
            bool isHPeriod = false;
            if (QueryResult != null && QueryResult.UserDefinedInfo["isHPeriod"] != null)
            {
                isHPeriod = QueryResult.UserDefinedInfo["isHPeriod"] == "true" ? true : false;
            }
            if (isHPeriod)
            {
                foreach (GroupColumnInfo item in listGCI)
                {
                    // Period grouping is dropped the same way as warehouse grouping above.
                    if (item.FieldName == "RDRecord.Period")
                        item.Gather = false;
                }
                foreach (ReportTableColumnInfo item in listRTC)
                {
                    if (item.FieldName == "Period")
                        item.Display = false;
                }
            }

            //如果已经点过存货分类隐藏列
            bool isHInventoryClass = false;
            if (QueryResult != null && QueryResult.UserDefinedInfo["isHInventoryClass"] != null)
            {
                isHInventoryClass = QueryResult.UserDefinedInfo["isHInventoryClass"] == "true" ? true : false;
            }
            if (isHInventoryClass)
            {
                foreach (GroupColumnInfo item in listGCI)
                {
                    // The inventory-class flag works on its own, independent of the warehouse and
                    // period flags.
                    if (item.FieldName == "IDInventoryClass")
                        item.Gather = false;
                }
                foreach (ReportTableColumnInfo item in listRTC)
                {
                    // The parent-class and end-level columns are hidden too, so that no part of
                    // the class hierarchy stays visible.
                    if (item.FieldName == "InventoryClassInfo" || item.FieldName == "IDInventoryClass" || item.FieldName == "InventoryClass" || item.FieldName == "eap_isend_InventoryClass" || item.FieldName == "IDParentInventoryClass")
                        item.Display = false;
                }
            }
            
        }
        #endregion
    }
}
