/*
 * Adjusts report column definitions so that columns for public and private user-defined items show
 * only when the item is in use. Each shown column takes its title, format, expression and style
 * from the item. Both sync methods first hide every column whose name begins with the prefix plus
 * "pub" or "pri", collecting matching child columns along the way. They then ask
 * IUserDefineService for the used items and re-enable and configure the matching columns.
 * DealWithNotCanDisplay turns Display off for whatever is still hidden, and each method calls
 * itself on the collected children so nested columns go through the same pass.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.SessionState;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.ReportModel;
using Ufida.T.EAP.Report.DTO;
using Ufida.T.EAP.SystemObject;
using Ufida.T.EAP.VoucherDesign.Interface;
using Ufida.T.EAP.Report.Model;

namespace Ufida.T.EAP.LANVAVIA
{
    public class UserDefineItmeController
    {
        /// <summary>
        /// Resolved once from ServiceFactory when the class is first used, and shared by every
        /// call.
        /// </summary>
        private static IUserDefineService userDefineService = ServiceFactory.getService<IUserDefineService>();

        /// <summary>
        /// 根据参照配置 同步公共自由项档案
        /// </summary>
        /// <param name="prefix">字段前缀，含body或detail时为表体，否则为表头</param>
        public static void SynchronousReportByPubUserDefine(IList<string> voucherInfoNames, IList<ReportTableColumnInfo> tcis, string prefix)
        {
            // prefix must not be null, since it is lowered below.
            if (tcis == null || tcis.Count == 0) return;
            IList<ReportTableColumnInfo> notSignFields = new List<ReportTableColumnInfo>();
            // A prefix containing "body" or "detail" in any case, such as "BodyDetail_", marks
            // body columns (2); anything else, including an empty prefix, means head (1).
            int type = 1;//1.头，2.体
            if (prefix.ToLower().Contains("body") || prefix.ToLower().Contains("detail"))
            {
                type = 2;
            }
            foreach (ReportTableColumnInfo tci in tcis)
            {
                // The name check is a case-insensitive starts-with, so with prefix "b_" a column
                // "B_PubX" is hidden; only top-level columns that are currently displayable are
                // changed here.
                if (tci.CanDisplay && tci.FieldName.IndexOf(prefix + "pub", System.StringComparison.CurrentCultureIgnoreCase) == 0)
                {
                    tci.CanDisplay = false;
                }
                if (tci.Childs != null && tci.Childs.Count > 0)
                {
                    foreach (ReportTableColumnInfo child in tci.Childs)
                    {
                        // Child columns are hidden whatever their current state, and kept for the
                        // recursive pass at the end.
                        if (child.FieldName.IndexOf(prefix + "pub", System.StringComparison.CurrentCultureIgnoreCase) == 0)
                        {
                            child.CanDisplay = false;
                            notSignFields.Add(child);
                        }
                    }
                }
            }
            string voucherNames = "";
            // Names are joined with commas and the leading one is removed, so "A" and "B" give
            // "A,B"; an empty list gives an empty string.
            foreach (string name in voucherInfoNames)
            {
                voucherNames += "," + name;
            }
            if (voucherNames.StartsWith(","))
            {
                voucherNames = voucherNames.Substring(1);
            }
            IList<UserDefineItemInfo> usedItems = userDefineService.GetUsedPubUserDefineItems(voucherNames);
            // With no used items, only the collected child columns get Display cleared before
            // returning.
            if (usedItems == null)
            {
                DealWithNotCanDisplay(notSignFields);
                return;
            }
            foreach (UserDefineItemInfo info in usedItems)
            {
                ReportTableColumnInfo tci = null;
                foreach (ReportTableColumnInfo tc in tcis)
                {
                    // A column matches on prefix plus the item's field name, and info.Type must
                    // also equal the head or body type, so an item of the other kind matches no
                    // column.
                    if (tc.FieldName.Equals(prefix + info.FieldName,StringComparison.CurrentCultureIgnoreCase) && info.Type ==type)
                    {
                        tci = tc;
                        break;
                    }
                }
                if (tci != null)
                {
                    string format = null;
                    if (info.IsDecimal)
                    {
                        // Decimal items show Precision decimals, so Precision 2 gives "N2"; Int
                        // and Bool are forced to "N0".
                        format = "N" + info.Precision;
                        if (info.FieldType == "Int" || info.FieldType == "Bool")
                        {
                            format = "N0";
                        }
                    }
                    else
                    {
                        if (info.FieldType == "Date" || info.FieldType == "DateTime" || info.FieldType == "Datetime")
                        {
                            format = "D";
                        }
                        // A default of system or login date makes the column a date whatever its
                        // FieldType.
                        if (info.DefaultValue == "[%SystemDate%]" || info.DefaultValue == "[%LoginDate%]")
                        {
                            format = "D";
                        }
                    }
                    string outputValue = null;
                    if (info.FieldType == "Bool")
                    {
                        // Bool columns show the report's yes parameter for 1, the no parameter for
                        // other values, and blank for null.
                        outputValue = "=IIf(isNothing(Fields!" + tci.FieldName +
                                    ".Value),\"\", IIf(CInt(Fields!" + tci.FieldName + ".Value)=1,Parameters!yes.Value,Parameters!no.Value))";
                    }
                    else if (info.FieldType == "Date" || info.DefaultValue == "[%SystemDate%]" || info.DefaultValue == "[%LoginDate%]")
                    {
                        // Date values are cut to their first 10 characters, the date part, and
                        // DateTime values to 19.
                        outputValue = "=IIf(IsNothing(Fields!" + tci.FieldName + ".Value),\"\",Left(Fields!" + tci.FieldName + ".Value,10))";
                    }
                    else if (info.FieldType == "DateTime")
                    {
                        outputValue = "=IIf(IsNothing(Fields!" + tci.FieldName + ".Value),\"\",Left(Fields!" + tci.FieldName + ".Value,19))";
                    }

                    string style = "TextAlign:Left";
                    if (info.IsDecimal)
                    {
                        // Decimal columns use a colour expression that turns negative values red;
                        // the Bool check below then overrides the style to centred.
                        style = "Color:=IIf(not isNothing(Me.Value) And Me.Value<0,\"Red\",\"Black\")";
                    }
                    if (info.FieldType == "Bool")
                    {
                        style = "TextAlign:Center";
                    }

                    tci.Title = info.Title;
                    tci.CanDisplay = true;
                    tci.Format = format;
                    tci.OutputValue = outputValue;
                    tci.Style = style;
                    // Only non-Bool decimals are numeric (1); all other columns count rows instead
                    // of summing and show no total.
                    tci.DataType = (info.IsDecimal && info.FieldType != "Bool") ? 1 : 0;
                    if (tci.DataType == 0)
                    {
                        tci.CanSum = AggregateType.CountRows;
                        tci.TotalSum = false;
                    }

                }
            }
            // Runs over the top-level list, so columns hidden above and not re-enabled by a used
            // item lose Display as well.
            DealWithNotCanDisplay(tcis);
            if (notSignFields.Count > 0)
            {
                // Recurses on the collected children and stops at a level with no prefixed
                // grandchildren; each level queries the service again.
                SynchronousReportByPubUserDefine(voucherInfoNames, notSignFields, prefix);
            }
        }

        /// <summary>
        /// Same pass as the public version, for one voucher and "pri" columns, except that every
        /// date-like value is cut to 10 characters.
        /// </summary>
        public static void SynchronousReportByPriUserDefine(string voucherInfoName, IList<ReportTableColumnInfo> tcis, string prefix)
        {
            if (tcis == null || tcis.Count == 0) return;
            int type = 1;//1.头，2.体
            if (prefix.ToLower().Contains("body") || prefix.ToLower().Contains("detail"))
            {
                type = 2;
            }
            IList<ReportTableColumnInfo> notSignFields = new List<ReportTableColumnInfo>();
            foreach (ReportTableColumnInfo tci in tcis)
            {
                if (tci.CanDisplay && tci.FieldName.IndexOf(prefix + "pri", System.StringComparison.CurrentCultureIgnoreCase) == 0)
                {
                    tci.CanDisplay = false;
                }
                if (tci.Childs != null && tci.Childs.Count > 0)
                {
                    foreach (ReportTableColumnInfo child in tci.Childs)
                    {
                        if (child.FieldName.IndexOf(prefix + "pri", System.StringComparison.CurrentCultureIgnoreCase) == 0)
                        {
                            child.CanDisplay = false;
                            notSignFields.Add(child);
                        }
                    }
                }
            }

            IList<UserDefineItemInfo> usedItems = null;
            // Head items come from the voucher query, and body items from the detail query called
            // with an empty second argument.
            if (type == 1)
            {                
                usedItems = userDefineService.GetUsedPriUserDefineItems(voucherInfoName);
            }
            else
            {
                usedItems = userDefineService.GetUsedPriUserDefineItems_VoucherDetail(voucherInfoName,string.Empty);
            }
            
            if (usedItems == null)
            {
                DealWithNotCanDisplay(notSignFields);
                return;
            }
            foreach (UserDefineItemInfo info in usedItems)
            {
                // Items whose field name contains "pub" (case-sensitive) are skipped, so public
                // items are never applied to private columns.
                if (!info.FieldName.Contains("pub"))
                {
                    ReportTableColumnInfo tci = null;
                    foreach (ReportTableColumnInfo tc in tcis)
                    {
                        if (tc.FieldName.Equals(prefix + info.FieldName, StringComparison.CurrentCultureIgnoreCase) && info.Type == type)
                        {
                            tci = tc;
                            break;
                        }
                    }
                    if (tci != null)
                    {
                        string format = null;
                        if (info.IsDecimal)
                        {
                            format = "N" + info.Precision;
                            if (info.FieldType == "Int" || info.FieldType == "Bool")
                            {
                                format = "N0";
                            }
                        }
                        else
                        {
                            if (info.FieldType == "Date" || info.FieldType == "DateTime" || info.FieldType == "Datetime")
                            {
                                format = "D";
                            }
                            if (info.DefaultValue == "[%SystemDate%]" || info.DefaultValue == "[%LoginDate%]")
                            {
                                format = "D";
                            }
                        }
                        string outputValue = null;
                        if (info.FieldType == "Bool")
                        {
                            outputValue = "=IIf(isNothing(Fields!" + tci.FieldName +
                                        ".Value),\"\", IIf(CInt(Fields!" + tci.FieldName + ".Value)=1,Parameters!yes.Value,Parameters!no.Value))";
                        }
                        else if (info.FieldType == "Date" || info.FieldType == "DateTime" || info.FieldType == "Datetime" || info.DefaultValue == "[%SystemDate%]" || info.DefaultValue == "[%LoginDate%]")
                        {
                            outputValue = "=IIf(IsNothing(Fields!" + tci.FieldName + ".Value),\"\",Left(Fields!" + tci.FieldName + ".Value,10))";
                        }

                        string style = "TextAlign:Left";
                        if (info.IsDecimal)
                        {
                            style = "Color:=IIf(not isNothing(Me.Value) And Me.Value<0,\"Red\",\"Black\")";
                        }
                        if (info.FieldType == "Bool")
                        {
                            style = "TextAlign:Center";
                        }
                        tci.Title = info.Title;
                        tci.CanDisplay = true;
                        tci.Format = format;
                        tci.OutputValue = outputValue;
                        tci.Style = style;
                        tci.DataType = (info.IsDecimal && info.FieldType != "Bool") ? 1 : 0;
                        if(tci.DataType == 0)
                        {
                            tci.CanSum =AggregateType.CountRows;
                            tci.TotalSum = false;
                        }
                    }
                }
            }
            DealWithNotCanDisplay(tcis);
            if (notSignFields.Count > 0)
            {
                SynchronousReportByPriUserDefine(voucherInfoName, notSignFields, prefix);
            }
        }          

        /// <summary>
        /// Sets Display false only where CanDisplay is false and Display is true; other columns are
        /// left as they are, and a null or empty list does nothing.
        /// </summary>
        private static void DealWithNotCanDisplay(IList<ReportTableColumnInfo> tcis)
        {
            if (tcis == null || tcis.Count == 0) return;
            foreach (ReportTableColumnInfo tci in tcis)
            {
                if (!tci.CanDisplay && tci.Display)
                {
                    tci.Display = false;
                }
            }            
        }
    }
}
