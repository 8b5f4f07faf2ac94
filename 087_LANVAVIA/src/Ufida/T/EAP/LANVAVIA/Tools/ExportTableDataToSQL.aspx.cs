/*
 * Builds SQL scripts that reproduce a voucher definition. Each AjaxPro method describes the tables
 * to export as a tree of TableExportSQLInfo nodes and filters the root EAP_Voucher row by Name. It
 * then passes the tree to IDTODictService.ExportTableDataSQL and returns that script text. The two
 * methods use the same tables and differ only in how the child filters quote their placeholder.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using AjaxPro;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Interface;
using Ufida.T.EAP.DTO.Interface;
using Ufida.T.EAP.DTO;
using Ufida.T.EAP.DataStruct;

namespace Ufida.T.EAP.LANVAVIA.Tools
{
    /// <summary>
    /// Client script reaches these methods through the AjaxPro proxy registered under the
    /// ExportTableDataToSQL namespace.
    /// </summary>
    [AjaxNamespace("ExportTableDataToSQL")]
    public class ExportTableDataToSQL
    {
        [AjaxPro.AjaxMethod]
        public string ExportVoucherSQL(string voucherName)
        {
            // EAP_Voucher holds tabs, header and footer controls, static controls and detail
            // tables, all linked by VoucherID. Each detail table holds its columns and column
            // groups, linked by TableID. Every child names ID in RelatedParentFields and puts a
            // {0} placeholder in its Where text.
            TableExportSQLInfo tableVoucher = new TableExportSQLInfo
            {
                TableName = "EAP_Voucher",
                Memo = "-------单据--------",
                SubTabls = new List<TableExportSQLInfo>
                {
                    new TableExportSQLInfo
                    {
                        // Placeholders here are unquoted, as in VoucherID = {0}, whereas
                        // ExportReportSQL writes them as VoucherID='{0}'.
                        TableName = "EAP_VoucherTab",
                        Memo = "-------页签--------",
                        Where = " VoucherID = {0} ",
                        RelatedParentFields = "ID"
                    },

                    new TableExportSQLInfo
                    {
                        TableName = "EAP_VoucherControls",
                        Memo = "-------表头表尾数据控件--------",
                        Where = " VoucherID = {0} ",
                        RelatedParentFields = "ID"
                    },

                    new TableExportSQLInfo
                    {
                        TableName = "EAP_VoucherWebControls",
                        Memo = "-------静态控件--------",
                        Where = " VoucherID = {0} ",
                        RelatedParentFields = "ID"
                    },

                    new TableExportSQLInfo
                    {
                        TableName = "EAP_VoucherTable",
                        Memo = "-------明细--------",
                        Where = " VoucherID = {0} ",
                        RelatedParentFields = "ID",
                        SubTabls = new List<TableExportSQLInfo>{
                            new TableExportSQLInfo
                            {
                                // Column and column-group rows are selected by the detail table
                                // they belong to, one level below the voucher.
                                TableName = "EAP_VoucherTableColumn",
                                Memo = "-------列--------",
                                Where = " TableID = {0} ",
                                RelatedParentFields = "ID"
                            },

                            new TableExportSQLInfo
                            {
                                TableName = "EAP_VoucherTableColumnGroup",
                                Memo = "-------列分组--------",
                                Where = " TableID = {0} ",
                                RelatedParentFields = "ID"
                            }
                        }
                    }
                }

            };


            // This is a second reference to the same root node, so setting Where below changes
            // tableVoucher as well.
            TableExportSQLInfo tableVchInfo = tableVoucher;
            // Doubling single quotes keeps the name inside the SQL literal: a'b becomes
            // Name='a''b', and null becomes Name=''.
            tableVchInfo.Where = " Name='" + (voucherName ?? "").Replace("'", "''") + "' ";

            // The tree is built fresh on every call, so concurrent calls share no node objects.
            IDTODictService dtoDictService = ServiceFactory.getService<IDTODictService>();
           
            string contextVchInfoScript = dtoDictService.ExportTableDataSQL(tableVchInfo);

            return contextVchInfoScript;
        }

        /// <summary>
        /// 导出报表
        /// </summary>
        /// <returns></returns>
        [AjaxPro.AjaxMethod]
        public string ExportReportSQL(string searchPlanID)
        {
            // Uses the same table tree as ExportVoucherSQL, but each child filter wraps the {0}
            // placeholder in single quotes.
            TableExportSQLInfo tableVoucher = new TableExportSQLInfo
            {
                TableName = "EAP_Voucher",
                Memo = "-------单据--------",
                SubTabls = new List<TableExportSQLInfo>
                {
                    new TableExportSQLInfo
                    {
                        TableName = "EAP_VoucherTab",
                        Memo = "-------页签--------",
                        Where = "VoucherID='{0}'",
                        RelatedParentFields = "ID"
                    },

                    new TableExportSQLInfo
                    {
                        TableName = "EAP_VoucherControls",
                        Memo = "-------表头表尾数据控件--------",
                        Where = "VoucherID='{0}'",
                        RelatedParentFields = "ID"
                    },

                    new TableExportSQLInfo
                    {
                        TableName = "EAP_VoucherWebControls",
                        Memo = "-------静态控件--------",
                        Where = "VoucherID='{0}'",
                        RelatedParentFields = "ID"
                    },

                    new TableExportSQLInfo
                    {
                        TableName = "EAP_VoucherTable",
                        Memo = "-------明细--------",
                        Where = "VoucherID='{0}'",
                        RelatedParentFields = "ID",
                        SubTabls = new List<TableExportSQLInfo>{
                            new TableExportSQLInfo
                            {
                                TableName = "EAP_VoucherTableColumn",
                                Memo = "-------列--------",
                                Where = "TableID='{0}'",
                                RelatedParentFields = "ID"
                            },

                            new TableExportSQLInfo
                            {
                                TableName = "EAP_VoucherTableColumnGroup",
                                Memo = "-------列分组--------",
                                Where = "TableID='{0}'",
                                RelatedParentFields = "ID"
                            }
                        }
                    }
                }

            };


            TableExportSQLInfo tableVchInfo = tableVoucher;
            // The searchPlanID argument is matched against the Name column and escaped the same
            // way as the voucher name.
            tableVchInfo.Where = " Name='" + (searchPlanID ?? "").Replace("'", "''") + "' ";

            IDTODictService dtoDictService = ServiceFactory.getService<IDTODictService>();

            // The returned text is exactly what ExportTableDataSQL builds for this tree; this
            // method adds nothing to it.
            string contextVchInfoScript = dtoDictService.ExportTableDataSQL(tableVchInfo);

            return contextVchInfoScript;
        }
    }
}
