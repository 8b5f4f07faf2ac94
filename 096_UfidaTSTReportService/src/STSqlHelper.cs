/*
 * Assembles SQL fragments for the stock reports: hierarchy filters keyed by query-string level
 * names, join clauses that are not repeated, and date and marketing-organisation conditions taken
 * from the query string or from the saved search plan of the management full-view report. Callers
 * concatenate the returned strings into their own statements, so each fragment starts with a
 * space, " and " or a join keyword. Each join helper takes the join text built so far and returns
 * its clause only when a lowercase marker is missing from it. Every marker occurs in the helper's
 * own output, so passing the accumulated text back in never adds the same clause twice.
 */
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Web;
using Ufida.T.EAP.Aop;
using Ufida.T.BAP.Util;
using Ufida.T.BAP.Base;
using Ufida.T.BAP.BusinessApplication.SM.AlterMetaData;
using Ufida.T.BAP.BusinessApplication.Report;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.QueryExt.Interface;
using Ufida.T.SM.AccountInfo.DTO;
using Ufida.T.SM.PeriodSetting.Interface;
using Ufida.T.SM.PeriodSetting.DTO;
using Ufida.T.EAP.DataStruct.Context;
using Ufida.T.EAP.CommonInterface.SystemManagement;
using Ufida.T.EAP.ErrorInfo;
using Ufida.T.SM.AccountOption.Interface;

namespace Ufida.T.ST.Report.Service
{
    /// <summary>
    /// Apart from FromRptName, every member is static and works only on its arguments, the request
    /// query string and services obtained from ServiceFactory.
    /// </summary>
    public class STSqlHelper
    {
        /// <summary>
        /// Backing field of FromRptName; none of the static methods read it.
        /// </summary>
        private string fromRptName;
        /// <summary>
        /// Concatenates one hierarchy condition per recognised level name, in the order of
        /// levelNameCollection. Names not handled below add nothing, so an empty or unknown list
        /// yields an empty string. Each condition comes from ReportSqlBuilder.GetLevelSql, given
        /// the decoded value, the parent-relation table of that hierarchy and the report column
        /// being filtered.
        /// </summary>
        public static string GetLevelSql(string reportName, NameValueCollection QueryString, IList<string> levelNameCollection)
        {
            StringBuilder sql_levelName = new System.Text.StringBuilder();
            foreach (string levelName in levelNameCollection)
            {
                // Each level value arrives URL-encoded in the query string under the level name
                // itself, so it is decoded before being passed on.
                string strLevelValue = HttpUtility.UrlDecode(QueryString[levelName]);
                // The tests are separate ifs rather than else-if, but the names are distinct, so
                // each iteration enters at most one block.
                if (levelName == "IDPartnerClass")
                {
                    sql_levelName.Append(ReportSqlBuilder.GetLevelSql(strLevelValue, "AA_parentPartnerClass", "Partner.idPartnerClass"));
                }
                //按照业务伙伴分析时--客户档案分类
                if (levelName == "IDCustomerClass")
                {
                    sql_levelName.Append(ReportSqlBuilder.GetLevelSql(strLevelValue, "AA_parentPartnerClass", "Customer.idPartnerClass"));
                }
                //按照业务伙伴分析时--供应商
                if (levelName == "IDVenderClass")
                {
                    sql_levelName.Append(ReportSqlBuilder.GetLevelSql(strLevelValue, "AA_parentPartnerClass", "Vender.idPartnerClass"));
                }
                //按照存货分类分析时
                if (levelName == "IDInventoryClass")
                {
                    sql_levelName.Append(ReportSqlBuilder.GetLevelSql(strLevelValue, "AA_parentInventoryClass", "Inventory.idInventoryClass"));
                }
                //按照部门分析时
                if (levelName == "IDDepartment")
                {
                    // The filtered column follows the voucher table the report reads. The three
                    // named summary reports use their own header alias, and every other report
                    // falls back to RDRecord. For example, ST_ShapeVoucherSumRpt filters
                    // ShapeVoucher.idDepartment against AA_parentDepartment.
                    string strDepartmentName = string.Empty;
                    if (reportName == "ST_AssemDetachSumRpt")
                    {
                        strDepartmentName = "AssemDetachVoucher.idDepartment";
                    }
                    else if (reportName == "ST_ShapeVoucherSumRpt")
                    {
                        strDepartmentName = "ShapeVoucher.idDepartment";
                    }
                    else if (reportName == "ST_TransVoucherSumRpt")
                    {
                        strDepartmentName = "TransVoucher.idDepartment";
                    }
                    else
                    {
                        strDepartmentName = "RDRecord.idDepartment";
                    }
                    sql_levelName.Append(ReportSqlBuilder.GetLevelSql(strLevelValue, "AA_parentDepartment", strDepartmentName));
                }
                //按照收发类别分析时
                if (levelName == "IDReceiveStyle")
                {
                    string strReceiveStyleName = string.Empty;
                    if (reportName == "ST_AssemDetachSumRpt")
                    {
                        strReceiveStyleName = "AssemDetachVoucher.IDReceiveStyle";
                    }
                    else if (reportName == "ST_ShapeVoucherSumRpt")
                    {
                        strReceiveStyleName = "ShapeVoucher.IDReceiveStyle";
                    }
                    else if (reportName == "ST_TransVoucherSumRpt")
                    {
                        strReceiveStyleName = "TransVoucher.IDReceiveStyle";
                    }
                    else
                    {
                        // Receive style, dispatch style and RD style all use the AA_parentRDStyle
                        // hierarchy. For any report other than the three named ones, all three
                        // fall back to the same RDRecord.idRDStyle column.
                        strReceiveStyleName = "RDRecord.idRDStyle";
                    }
                    sql_levelName.Append(ReportSqlBuilder.GetLevelSql(strLevelValue, "AA_parentRDStyle", strReceiveStyleName));
                }
                //按照发放类别分析时
                if (levelName == "IDDispatchStyle")
                {
                    string strDispatchStyleName = string.Empty;
                    if (reportName == "ST_AssemDetachSumRpt")
                    {
                        strDispatchStyleName = "AssemDetachVoucher.IDDispatchStyle";
                    }
                    else if (reportName == "ST_ShapeVoucherSumRpt")
                    {
                        strDispatchStyleName = "ShapeVoucher.IDDispatchStyle";
                    }
                    else if (reportName == "ST_TransVoucherSumRpt")
                    {
                        strDispatchStyleName = "TransVoucher.IDDispatchStyle";
                    }
                    else
                    {
                        strDispatchStyleName = "RDRecord.idRDStyle";
                    }
                    sql_levelName.Append(ReportSqlBuilder.GetLevelSql(strLevelValue, "AA_parentRDStyle", strDispatchStyleName));
                }
                //按照出入库类别分析时
                if (levelName == "IDRDStyle")
                {
                    string strRDStyleName = string.Empty;
                    if (reportName == "ST_AssemDetachSumRpt")
                    {
                        strRDStyleName = "AssemDetachVoucher.idRDStyle";
                    }
                    else if (reportName == "ST_ShapeVoucherSumRpt")
                    {
                        strRDStyleName = "ShapeVoucher.idRDStyle";
                    }
                    else if (reportName == "ST_TransVoucherSumRpt")
                    {
                        strRDStyleName = "TransVoucher.idRDStyle";
                    }
                    else
                    {
                        strRDStyleName = "RDRecord.idRDStyle";
                    }
                    sql_levelName.Append(ReportSqlBuilder.GetLevelSql(strLevelValue, "AA_parentRDStyle", strRDStyleName));
                } 
                //按照货位分析时
                if (levelName == "IDInventoryLoaction") 
                {
                    // Location is filtered on RDRecord whatever the report name, so the query
                    // receiving this fragment must contain the RDRecord alias.
                    sql_levelName.Append(ReportSqlBuilder.GetLevelSql(strLevelValue, "AA_parentInventoryLoaction", "RDRecord.idInventoryLoaction")); 
                }
            }
            return sql_levelName.ToString();
        }

        /// <summary>
        /// Replaces the search plan's own predicate on fieldName with the always-true 1=1. It then
        /// appends the condition that ReportSqlBuilder.GetSearchWhereSQL builds from the plan's
        /// organisation and child-scope items, so the organisation filter appears only once.
        /// </summary>
        public static string GetChildMarketingOrganSql(string fieldName, string where, SearchPlanInfo searchPlanInfo)
        {
            // The lazy group stops at the first closing parenthesis, which fits a flat id list.
            // For example, with fieldName IdMarketingOrgan, "x=1 and IdMarketingOrgan in (a,b)"
            // becomes "x=1 and  1=1 ".
            string pattern = fieldName + @" in \((.*?)\)";
            // When the where text already holds the child-organisation subquery, the pattern is
            // widened to cover the whole "in (select IDSon ... in (...))" expression, including
            // its outer parenthesis. This containment test ignores case, as the regex does.
            if (!string.IsNullOrEmpty(where) && where.ToLower().Contains(("select IDSon from AA_ParentMarketingOrgan").ToLower()))
            {
                //销售组织查询方案
                pattern = fieldName + @" in \(select IDSon from AA_ParentMarketingOrgan where IDParent in \((.*?)\)\)";
            }
            // Regex.Replace rewrites every match, so repeated predicates on the field are all
            // neutralised. fieldName goes into the pattern as written, so a character such as a
            // dot in it acts as regex syntax.
            Regex r = new Regex(pattern, RegexOptions.IgnoreCase);
            where = r.Replace(where, " 1=1 ");

            // Tells GetSearchWhereSQL the name of the organisation column and of the contain-child
            // and only-child options.
            Dictionary<MarketingOrganSearchFields, string> searchFields = new Dictionary<MarketingOrganSearchFields, string>();
            searchFields.Add(MarketingOrganSearchFields.IdMarketingOrgan, fieldName);
            searchFields.Add(MarketingOrganSearchFields.ContainChild, "ContainChild");
            searchFields.Add(MarketingOrganSearchFields.OnlySearchChild, "OnlySearchChild");

            where += Ufida.T.BAP.BusinessApplication.Report.Util.ReportSqlBuilder.GetSearchWhereSQL(searchFields, searchPlanInfo, fieldName);
            return where;
        }
        /// <summary>
        /// 是否启用多计量
        /// </summary>
        /// <returns></returns>
        public static bool IsHaveUsedMultiUnit()
        {
            // Reads the account-level UA option HaveUsedMultiUnit. Only the exact string "1"
            // counts as enabled, and a missing entry returns false.
            AccountInfo ainfo = ServiceFactory.getService(typeof(AccountInfo)) as AccountInfo;
            var temp = ainfo.GetAccountInfo("UA", "HaveUsedMultiUnit");
            if (temp != null && ((AccInformationDTO)temp).Value == "1")
                return true;
            return false;
        }

        /// <summary>
        /// 未关联组装拆卸单主表时，返回主表关联语句
        /// </summary>
        /// <param name="leftJoinString">关联表关键字</param>
        /// <returns></returns>
        public static string AddLeftJoinForAssemDetachAuth(string leftJoinString)
        {
            // Here the marker is only the alias prefix, so any mention of an AssemDetachVoucher
            // column anywhere in the text suppresses the join, not only an existing join. The
            // clause refers to AssemDetachVoucher_b, which must already be in the query.
            if (!leftJoinString.ToLower().Contains("assemdetachvoucher."))
            {
                return " inner join ST_AssemDetachVoucher as AssemDetachVoucher on AssemDetachVoucher.id=AssemDetachVoucher_b.idAssemDetachVoucherDTO ";
            }
            return "";
        }
        /// <summary>
        /// 未关联形态转换单主表时，返回主表关联语句
        /// </summary>
        /// <param name="leftJoinString"></param>
        /// <returns></returns>
        public static string AddLeftJoinForShapeVoucherAuth(string leftJoinString)
        {
            // The header is matched through either of two detail columns. A detail row whose two
            // columns point to different headers therefore matches both headers and appears twice.
            // As above, any text containing "shapevoucher." counts as already joined.
            if (!leftJoinString.ToLower().Contains("shapevoucher."))
            {
                return " inner join ST_ShapeVoucher as ShapeVoucher on ShapeVoucher.id=ShapeVoucher_b.idShapeVoucherDTO or ShapeVoucher.id=ShapeVoucher_b.idShapeVoucher ";
            }
            return "";
        }
        /// <summary>
        /// 未关联调拨单主表时，返回主表关联语句
        /// </summary>
        /// <param name="leftJoinString"></param>
        /// <returns></returns>
        public static string AddLeftJoinForTransVoucherAuth(string leftJoinString)
        {
            // Same alias-prefix test; TransVoucher_b must already be in the query.
            if (!leftJoinString.ToLower().Contains("transvoucher."))
            {
                return " inner join ST_TransVoucher as TransVoucher on TransVoucher.id=TransVoucher_b.idTransVoucherDTO ";
            }
            return "";
        }

        public static string AddLeftJoinForRDRecordAuth(string leftJoinString)
        {
            // From here on, each marker is the exact lowercase ON condition of the returned
            // clause. An existing join written with other spacing or column order is not
            // recognised, and a second clause with the same alias would be added.
            if (!leftJoinString.ToLower().Contains("on rdrecord_b.idrdrecorddto=rdrecord.id"))
            {
                return " inner join ST_RDRecord as RDRecord on RDRecord_b.idRDRecordDTO=RDRecord.id ";
            }
            return "";
        }

        public static string AddLeftJoinForBaseUnitRecordAuth(string leftJoinString)
        {
            // This is an inner join, so detail rows without a base unit drop out. The sub-unit
            // join below is a left join and keeps rows that have no sub unit.
            if (!leftJoinString.ToLower().Contains("on rdrecord_b.idbaseunit=baseunit.id"))
            {
                return " inner join AA_unit as BaseUnit on RDRecord_b.idBaseUnit=BaseUnit.id ";
            }
            return "";
        }

        public static string AddLeftJoinForSubUnitRecordAuth(string leftJoinString)
        {
            if (!leftJoinString.ToLower().Contains("on rdrecord_b.idsubunit=subunit.id"))
            {
                return " left join AA_Unit as SubUnit on RDRecord_b.idSubUnit=SubUnit.id ";
            }
            return "";
        }
        public static string AddLeftJoinForBaseUnitShapeAuth(string leftJoinString)
        {
            // Shape-voucher versions of the two unit joins, with the same inner and left split.
            // They share the BaseUnit and SubUnit aliases with the record versions, so a query can
            // hold only one of each pair.
            if (!leftJoinString.ToLower().Contains("on shapevoucher_b.idbaseunit=baseunit.id"))
            {
                return " " + " inner" + @" join  AA_Unit   as BaseUnit on ShapeVoucher_b.idBaseUnit=BaseUnit.id ";
            }
            return "";
        }

        public static string AddLeftJoinForSubUnitShapeAuth(string leftJoinString)
        {
            if (!leftJoinString.ToLower().Contains("on shapevoucher_b.idsubunit=subunit.id"))
            {
                return " left" + @" join  AA_Unit   as SubUnit on ShapeVoucher_b.idSubUnit=SubUnit.id ";
            }
            return "";
        }

        public static string AddLeftJoinForRDVoucherType(string leftJoinString)
        {
            // This inner join drops RD records whose voucher type has no SM_VoucherType row. The
            // source-type join below is a left join under its own alias and keeps such rows.
            if (!leftJoinString.ToLower().Contains("on rdrecord.idvouchertype=vouchertype.id"))
            {
                return " INNER JOIN SM_VoucherType AS VoucherType ON RDRecord.idVoucherType=VoucherType.id ";
            }
            return "";
        }
        public static string AddLeftJoinForRDSourceVoucherType(string leftJoinString)
        {
            if (!leftJoinString.ToLower().Contains("on rdrecord_b.idsourcevouchertype=sourcevouchertype.id"))
            {
                return " Left " + @" JOIN SM_VoucherType AS SourceVoucherType ON RDRecord_b.idSourceVoucherType=SourceVoucherType.id ";
            }
            return "";
        }
        public static string AddLeftJoinForRDTraceReceiveStyle(string leftJoinString)
        {
            // Trace helpers join around RDSTrace. R-prefixed aliases belong to the record reached
            // through inVoucherDetailID, and D-prefixed ones to the record reached through
            // OutVoucherDetailID. No helper here joins RRecord or DRecord themselves, so the
            // caller must add them first.
            if (!leftJoinString.ToLower().Contains("on rrecord.idrdstyle=receivestyle.id "))
            {
                return "   " + " Left " + @" JOIN (Select * from AA_RDStyle) AS ReceiveStyle ON RRecord.IDRDStyle=ReceiveStyle.id   ";

            }
            return "";
        }
        public static string AddLeftJoinForRDTraceBusinessType(string leftJoinString)
        {
            if (!leftJoinString.ToLower().Contains("on rrecord.idbusitype=businesstype.id "))
            {
                return "  " + " Left " + @" JOIN AA_BusiType AS BusinessType ON RRecord.idBusiType=BusinessType.id   ";
            }
            return "";
        }

        public static string AddLeftJoinForRDTraceWarehouse(string leftJoinString)
        {
            if (!leftJoinString.ToLower().Contains("on rdstrace.idwarehouse=warehouse.id "))
            {
                return " " + " Left " + @" JOIN AA_Warehouse AS Warehouse ON RDSTrace.IDWarehouse=Warehouse.id  ";
            }
            return "";
        }

        public static string AddLeftJoinForRDTraceRClerk(string leftJoinString)
        {
            if (!leftJoinString.ToLower().Contains("on rrecord.idclerk=rclerk.id "))
            {
                return "" + " Left " + @" JOIN AA_Person AS RClerk ON RRecord.IDClerk=RClerk.id   ";
            }
            return "";
        }
        public static string AddLeftJoinForRDTraceVendor(string leftJoinString)
        {
            if (!leftJoinString.ToLower().Contains("on rrecord.idpartner=vendor.id "))
            {
                // Vendor is AA_Partner restricted to rows whose PartnerType differs from one fixed
                // id. Because this is a left join, trace rows without such a partner keep null
                // vendor columns.
                return " Left " + @" Join (select * from AA_Partner where PartnerType<>'0C90A0C3-960D-493A-869D-72D97189E4FC') AS Vendor ON RRecord.idpartner=Vendor.id  ";
            }
            return "";
        }

        public static string AddLeftJoinForRDTraceVendorClassk(string leftJoinString)
        {
            // Needs the Vendor alias, so AddLeftJoinForRDTraceVendor must come first. The clause
            // has no leading space, so the text before it must end in whitespace.
            if (!leftJoinString.ToLower().Contains(" on vendor.idpartnerclass=vendorclass.id "))
            {
                return "" + "Left " + @" JOIN AA_PartnerClass VendorClass ON Vendor.idpartnerClass=VendorClass.id   ";
            }
            return "";
        }
        public static string AddLeftJoinForRDTraceDepartment(string leftJoinString)
        {
            if (!leftJoinString.ToLower().Contains("on rrecord.iddepartment=department.id "))
            {
                return "" + " Left " + @" JOIN AA_Department AS Department ON RRecord.iddepartment=Department.id  ";
            }
            return "";
        }
        public static string AddLeftJoinForRDTraceVoucherType(string leftJoinString)
        {
            if (!leftJoinString.ToLower().Contains("on (rrecord.idsourcevouchertype=vouchertype.id or rrecord.idvouchertype=vouchertype.id or rdstrace.idvouchertypeflowunite=vouchertype.id )  "))
            {
                // The OR condition matches a voucher type through any of three columns. A trace
                // row whose columns name different types yields one row per distinct match.
                return " " + " Left " + @" JOIN SM_VoucherType AS VoucherType ON (RRecord.idsourceVoucherType=VoucherType.id or RRecord.idVoucherType=VoucherType.id or RDSTrace.idVouchertypeFlowUnite=VoucherType.id )  ";
            }
            return "";
        }
        public static string AddLeftJoinForRDTraceSourceVoucherType(string leftJoinString)
        {
            if (!leftJoinString.ToLower().Contains("on rrecord.idsourcevouchertype=sourcevouchertype.id "))
            {
                return "" + " Left " + @" JOIN SM_VoucherType AS SourceVoucherType ON RRecord.idSourceVoucherType=SourceVoucherType.id   ";
            }
            return "";
        }
        public static string AddLeftJoinForRDTraceinvoucherdetailid(string leftJoinString)
        {
            // Supplies RRecord_b, which AddLeftJoinForRDTraceBaseUnit depends on.
            if (!leftJoinString.ToLower().Contains(" on rdstrace.invoucherdetailid=rrecord_b.id  "))
            {
                return "" + " left" + @" JOIN ST_RDRecord_b AS RRecord_b ON RDSTrace.inVoucherDetailID=RRecord_b.id     ";
            }
            return "";
        }
        public static string AddLeftJoinForRDTraceOutVoucherDetailID(string leftJoinString)
        {
            if (!leftJoinString.ToLower().Contains("on rdstrace.outvoucherdetailid=drecord_b.id  "))
            {
                return " " + " Left" + @" JOIN ST_RDRecord_b AS DRecord_b ON RDSTrace.OutVoucherDetailID=DRecord_b.id   ";
            }
            return "";
        }
        public static string AddLeftJoinForRDTraceDispatchStyle(string leftJoinString)
        {
            if (!leftJoinString.ToLower().Contains(" on drecord.idrdstyle=dispatchstyle.id  "))
            {
                return " " + " Left" + @" JOIN (Select * from AA_RDStyle) AS DispatchStyle  ON DRecord.IDRDStyle=DispatchStyle.id  ";
            }
            return "";
        }
        public static string AddLeftJoinForRDTraceDBusinessType(string leftJoinString)
        {
            if (!leftJoinString.ToLower().Contains("on drecord.idbusitype=dbusinesstype.id "))
            {
                return "" + " Left" + @" JOIN AA_BusiType AS DBusinessType ON DRecord.idBusiType=DBusinessType.id   ";
            }
            return "";
        }
        public static string AddLeftJoinForRDTraceDClerk(string leftJoinString)
        {
            if (!leftJoinString.ToLower().Contains("on drecord.idclerk=dclerk.id "))
            {
                return "" + " Left" + @" JOIN AA_Person AS DClerk ON DRecord.IDClerk=DClerk.id   ";
            }
            return "";
        }
        public static string AddLeftJoinForRDTraceCustomer(string leftJoinString)
        {
            if (!leftJoinString.ToLower().Contains("on drecord.idpartner=customer.id  "))
            {
                // Customer is AA_Partner restricted by a second fixed PartnerType id. The clause
                // starts without a space, so the preceding text must end in whitespace.
                return "" + @"Left JOIN (select * from AA_Partner Where PartnerType<>'8E849744-D6F6-4A46-9428-7B438DF6BE54') AS Customer ON DRecord.idpartner=Customer.id   ";

            }
            return "";
        }
        public static string AddLeftJoinForRDTraceCustomerClass(string leftJoinString)
        {
            if (!leftJoinString.ToLower().Contains("on customer.idpartnerclass=customerclass.id"))
            {
                // Depends on the Customer alias from AddLeftJoinForRDTraceCustomer.
                return "" + " Left" + @" JOIN AA_PartnerClass CustomerClass ON Customer.idpartnerClass=CustomerClass.id  ";
            }
            return "";
        }
        public static string AddLeftJoinForRDTraceDDepartment(string leftJoinString)
        {
            if (!leftJoinString.ToLower().Contains("on drecord.iddepartment=ddepartment.id  "))
            {
                return "" + " Left" + @" JOIN AA_Department AS DDepartment ON DRecord.iddepartment=DDepartment.id   ";
            }
            return "";
        }
        public static string AddLeftJoinForRDTraceidVoucherType(string leftJoinString)
        {
            if (!leftJoinString.ToLower().Contains("on (drecord.idvouchertype=dvouchertype.id or drecord.idsourcevouchertype=dvouchertype.id ) "))
            {
                // Same OR pattern as the receiving-side voucher type: one row for each type
                // matched by either column.
                return "" + " Left" + @" JOIN SM_VoucherType AS DVoucherType ON (DRecord.idVoucherType=DVoucherType.id or DRecord.idSourceVoucherType=DVoucherType.id )  ";
            }
            return "";
        }
        public static string AddLeftJoinForRDTraceDSourceVoucherType(string leftJoinString)
        {
            if (!leftJoinString.ToLower().Contains("on drecord.idsourcevouchertype=dsourcevouchertype.id "))
            {
                return " " + " Left" + @" JOIN SM_VoucherType AS DSourceVoucherType ON DRecord.idSourceVoucherType=DSourceVoucherType.id   ";
            }
            return "";
        }
        public static string AddLeftJoinForRDTraceInventory(string leftJoinString)
        {
            if (!leftJoinString.ToLower().Contains("on rdstrace.idinventory=inventory.id"))
            {
                // This is the only inner join among the trace helpers, so trace rows whose
                // inventory is missing are excluded.
                return "" + " INNER" + @" JOIN AA_Inventory Inventory ON RDSTrace.idinventory=Inventory.id  ";
            }
            return "";
        }
        public static string AddLeftJoinForRDTraceBaseUnit(string leftJoinString)
        {
            if (!leftJoinString.ToLower().Contains("on rrecord_b.idbaseunit=baseunit.id  "))
            {
                // Requires RRecord_b from AddLeftJoinForRDTraceinvoucherdetailid and, like
                // VendorClass, has no leading space.
                return "" + "Left " + @" JOIN AA_Unit AS BaseUnit ON RRecord_b.idbaseunit=BaseUnit.id  ";
            }
            return "";
        }
        /// <summary>
        /// 添加 BaseUnitRecord wh cap 计量单位
        /// </summary>
        /// <param name="leftJoinString"></param>
        /// <returns></returns>
        public static string AddLeftJoinForBaseUnitRecordwhcap(string leftJoinString)
        {
            if (!leftJoinString.ToLower().Contains("on rdrecord.idbaseunit=baseunit.id"))
            {
                // These variants join units from RDRecord header columns rather than RDRecord_b.
                // They reuse the BaseUnit and SubUnit aliases under different markers, so only one
                // version of each can go into a query.
                return " inner join AA_unit as BaseUnit on RDRecord.idBaseUnit=BaseUnit.id ";
            }
            return "";
        }

        public static string AddLeftJoinForSubUnitRecordwhcap(string leftJoinString)
        {
            if (!leftJoinString.ToLower().Contains("on rdrecord.idsubunit=subunit.id"))
            {
                return " left join AA_Unit as SubUnit on RDRecord.idSubUnit=SubUnit.id ";
            }
            return "";
        }

        internal static string GetSyBeginPeriod()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        internal static string GetSysEndPeriod()
        {
            throw new Exception("The method or operation is not implemented.");
        }

        /// <summary>
        /// 获取管理全景查询报表的参数
        /// </summary>
        /// <param name="sqlContext"></param>
        /// <returns></returns>
        public static bool GetManageFullViewArgu(ReportSqlContext sqlContext)
        {
            // Returns true only when FromSourceName is exactly "ManageFullView" and SolutionID is
            // non-empty. A missing key, an empty value or any other source gives false.
            if (!string.IsNullOrEmpty(sqlContext.QueryString["FromSourceName"]) &&
                sqlContext.QueryString["FromSourceName"] == "ManageFullView" &&
                !string.IsNullOrEmpty(sqlContext.QueryString["SolutionID"]))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// 获取进销存监控中心的参数
        /// </summary>
        /// <param name="sqlContext"></param>
        /// <returns></returns>
        public static bool GetInventoryCentreArgu(ReportSqlContext sqlContext)
        {
            if (!string.IsNullOrEmpty(sqlContext.QueryString["FromSourceName"]) &&
                sqlContext.QueryString["FromSourceName"] == "InventoryCentre" &&
                !string.IsNullOrEmpty(sqlContext.QueryString["SolutionID"]))
            {

                // Beyond the source and solution checks, partnerID must be present and must not be
                // the literal text "undefined" or "null". FinishSearch must be absent altogether:
                // an empty FinishSearch passes the first test but fails the null test.
                if (!string.IsNullOrEmpty(sqlContext.QueryString["partnerID"]) && sqlContext.QueryString["partnerID"] != "undefined" && sqlContext.QueryString["partnerID"] != "null" && string.IsNullOrEmpty(sqlContext.QueryString["FinishSearch"]) && sqlContext.QueryString["FinishSearch"] == null)
                {
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// 将查询方案带的参数分析出查询条件
        /// </summary>
        /// <param name="sqlContext"></param>
        /// <param name="voucher">前端的报表查询报表标识， 如果是明细表、汇总表，要加上“_b”</param>
        /// <returns></returns>
        public static string AnalyManageFullViewArgu(ReportSqlContext sqlContext, string voucher, bool dateAnaly)
        {
            // Works in two modes. With dateAnaly it returns voucherdate conditions on the given
            // alias, each starting with " and ", or an empty string when neither date is usable.
            // For ObsoleteMaterialRpt it returns a bare date text rather than SQL. Every other
            // call returns an empty string.
            string strSql = string.Empty;
            string beginDate = string.Empty;
            string endDate = string.Empty;
            bool isExistBeginDate =  !string.IsNullOrEmpty(sqlContext.QueryString["begDate"]);
            bool isExistEndDate =  !string.IsNullOrEmpty(sqlContext.QueryString["endDate"]);
            // An unset date may arrive as the literal "undefined", which is treated like a missing
            // one.
            isExistBeginDate = isExistBeginDate && sqlContext.QueryString["begDate"] != "undefined";
            isExistEndDate = isExistEndDate && sqlContext.QueryString["endDate"] != "undefined";
            if (dateAnaly)
            {
                if (isExistBeginDate)
                {
                    // The date is parsed and rewritten as yyyy-MM-dd before quoting, so only a
                    // parsed date reaches the SQL text.
                    beginDate = "'" + FormatQueryDate(sqlContext.QueryString["begDate"]) + "'";
                    strSql = strSql + " and " + voucher + ".voucherdate>=" + beginDate;
                }
                if (isExistEndDate)
                {
                    // The end bound gets 23:59:59 so that vouchers timed during the last day stay
                    // inside the range.
                    endDate = "'" + FormatQueryDate(sqlContext.QueryString["endDate"]) + " 23:59:59' ";
                    strSql = strSql + " and " + voucher + " .voucherdate<=" + endDate;
                }

            }
            else if (voucher == "ObsoleteMaterialRpt")
            {

                // The end date takes priority over the begin date. With neither date supplied, the
                // value falls back to ReportDateHelper.GetSysBeginDate.
                if (isExistEndDate)
                {
                    return FormatQueryDate(sqlContext.QueryString["endDate"]) + " 23:59:59 ";

                }
                else if (isExistBeginDate)
                {
                    return FormatQueryDate(sqlContext.QueryString["begDate"]);
                }
                else
                {
                    return ReportDateHelper.GetSysBeginDate(); 
                }
              
            }
            return strSql;
        }

        /// <summary>
        /// Doubles single quotes so a search-plan value cannot close the SQL literal it sits in;
        /// for example, a'b becomes a''b. Null passes through as null.
        /// </summary>
        private static string EscapeSqlValue(string value)
        {
            return value == null ? null : value.Replace("'", "''");
        }

        private static string FormatQueryDate(string value)
        {
            // DateTime.Parse reads the text with the current culture and throws FormatException
            // for text it cannot read. The output format drops the time of day.
            return DateTime.Parse(value).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
        }

        #region 属性
        public string FromRptName
        {
            get { return fromRptName; }
            set { fromRptName = value; }
        }
        #endregion

        #region 报表公共类
        /// <summary>
        /// Loads the current user's saved plan for SA_ManageFullViewRPT and rewrites its
        /// organisation predicate through GetChildMarketingOrganSql. It can add VoucherDate bounds,
        /// then renames the generic column names to the caller's, returning a condition that starts
        /// with " and ".
        /// </summary>
        public static string GetManageFullViewArgu(string voucherDateFieldName, string marketingOrganFieldName, string customerTypeFieldName, bool dateAnaly)
        {
            ISearchService isrv = ServiceFactory.getService(typeof(ISearchService)) as ISearchService;
            SearchPlanInfo searchPlanInfo = isrv.GetCurrentSearchPlan("SA_ManageFullViewRPT", SearchStyle.UserSearch);
            string strWhereSql = isrv.GetSearchPlanSQLWhere(searchPlanInfo);

            strWhereSql = GetChildMarketingOrganSql("IdMarketingOrgan", strWhereSql, searchPlanInfo);

            // Date bounds are added only when requested and when the plan has a VoucherDate item.
            // A blank bound is skipped.
            if (dateAnaly && searchPlanInfo.SearchPlanItems != null && searchPlanInfo.SearchPlanItems["VoucherDate"] != null)
            {
                if (!string.IsNullOrEmpty(searchPlanInfo.SearchPlanItems["VoucherDate"].BeginValue))
                {
                    strWhereSql = strWhereSql + " and VoucherDate >='" + EscapeSqlValue(searchPlanInfo.SearchPlanItems["VoucherDate"].BeginValue) + "' ";
                }
                if (!string.IsNullOrEmpty(searchPlanInfo.SearchPlanItems["VoucherDate"].EndValue))
                {
                    // Appending 23:59:59 keeps the whole end day inside the range, as in
                    // AnalyManageFullViewArgu.
                    strWhereSql = strWhereSql + " and VoucherDate <='" + EscapeSqlValue(searchPlanInfo.SearchPlanItems["VoucherDate"].EndValue) + " 23:59:59' ";
                }
            }

            // The renames are plain substring replacements applied in this order, so every
            // occurrence changes, even inside longer names. For example, with voucherDateFieldName
            // "RDRecord.VoucherDate", "VoucherDate >='x'" becomes "RDRecord.VoucherDate >='x'".
            strWhereSql = " and " + strWhereSql.Replace("VoucherDate", voucherDateFieldName).Replace("IdMarketingOrgan", marketingOrganFieldName).Replace("IdCustomerType", customerTypeFieldName);
            return strWhereSql;
        }
        /// <summary>
        /// 得到管理全景查询方案传回的日期范围
        /// </summary>
        /// <returns></returns>
        public static void GetManageFullViewPeriod(ReportSqlContext sqlContext, ref Ufida.T.EAP.DataStruct.Context.PeriodDTO begPeriod, ref Ufida.T.EAP.DataStruct.Context.PeriodDTO endPeriod)
        {
            // Each supplied date is mapped to an accounting period by IPeriodService, and
            // AccountInfo then fills the matching ref argument from that period's year and id. If
            // a date is missing or no period is found, the ref argument keeps the value the caller
            // passed in.
            bool isExistBeginDate = !string.IsNullOrEmpty(sqlContext.QueryString["begDate"]);
            bool isExistEndDate = !string.IsNullOrEmpty(sqlContext.QueryString["endDate"]);
            IPeriodService periodService = ServiceFactory.getService(typeof(IPeriodService)) as IPeriodService;
            AccountInfo acoinfo = ServiceFactory.getService(typeof(AccountInfo)) as AccountInfo;
            if (isExistBeginDate)
            {
                Ufida.T.SM.PeriodSetting.DTO.PeriodDTO dto = periodService.GetPeriodInfo(DateTime.Parse(sqlContext.QueryString["begDate"]));
                if (dto != null)
                {
                    acoinfo.GetPeriodInfo(dto.ICurrentYear, Convert.ToInt32(dto.IID), ref begPeriod);
                }
            }
            if (isExistEndDate)
            {
                Ufida.T.SM.PeriodSetting.DTO.PeriodDTO dto = periodService.GetPeriodInfo(DateTime.Parse(sqlContext.QueryString["endDate"]));
                if (dto != null)
                {
                    acoinfo.GetPeriodInfo(Convert.ToInt32(dto.ICurrentYear), Convert.ToInt32(dto.IID), ref endPeriod);
                }
            }
        }

        /// <summary>
        /// 得到一个日期的会计年会计月
        /// </summary>
        /// <param name="date"></param>
        /// <returns>会计月的第一天-最后一天</returns>
        public static Ufida.T.SM.PeriodSetting.DTO.PeriodDTO GetManageFullViewPeriod(string date)
        {
            // Returns the period DTO from the service as is; the date text must be readable by
            // DateTime.Parse.
            IPeriodService periodService = ServiceFactory.getService(typeof(IPeriodService)) as IPeriodService;
            return periodService.GetPeriodInfo(DateTime.Parse(date));
        }
        public static void GetManageFullViewPeriod(string date,ref Ufida.T.EAP.DataStruct.Context.PeriodDTO queryBeginPeriodDTO)
        {
            // Unlike the ref overload above, this fills the period straight from the parsed date
            // through AccountInfo, without first looking up an IPeriodService period.
            AccountInfo acoinfo = ServiceFactory.getService(typeof(AccountInfo)) as AccountInfo;
            DateTime parsedDate = DateTime.Parse(date);
            acoinfo.GetPeriodInfo(parsedDate, ref queryBeginPeriodDTO);
        }
        #endregion
    }

    /// <summary>
    /// Reads switches from IAccountOptionService and edits report SQL depending on whether retail
    /// is enabled.
    /// </summary>
    public class ReportCommonHelper
    {
        /// <summary>
        /// 获取启用选项【业务应用工作流0】：表示不合并 【业务应用工作流1】：表示合并
        /// </summary>
        /// <returns></returns>
        public static bool IsSAWorkFlow()
        {
            // Returns true only when the SA workflow option value is "0", which the summary
            // describes as not merged.
            IAccountOptionService options = ServiceFactory.getService(typeof(IAccountOptionService)) as IAccountOptionService;
            AccInformationDTO acc = options.GetAccountInfo("SA", "SAWorkflow");
            if (acc.Value == "0")
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 获取启用选项【业务应用作发货单账套选项0】：发货单单独建账 【业务应用作发货单账套选项1】：发货单与销售出库单共用一套单据
        /// </summary>
        /// <returns></returns>
        public static bool IsSaDeliveryAccount()
        {
            // Same test on the SAAccount option, where "0" means delivery notes are kept in their
            // own books.
            IAccountOptionService options = ServiceFactory.getService(typeof(IAccountOptionService)) as IAccountOptionService;
            AccInformationDTO acc = options.GetAccountInfo("SA", "SAAccount");
            if (acc.Value == "0")
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 获取启用选项【业务应用工作流0】：表示不合并 【业务应用工作流1】：表示合并
        /// </summary>
        /// <returns></returns>
        public static bool IsPUMerger()
        {
            // Same test on the PU workflow option; "0" returns true.
            IAccountOptionService options = ServiceFactory.getService(typeof(IAccountOptionService)) as IAccountOptionService;
            AccInformationDTO acc = options.GetAccountInfo("PU", "PUWorkflow");
            if (acc.Value == "0")
            {
                return true;
            }
            return false;
        }
        /// <summary>
        /// 未启用零售时从Sql中删除指定字符串
        /// </summary>
        /// <param name="sql"></param>
        /// <param name="voucherTypeString"></param>
        public static void RemoveRetailString(StringBuilder sql, string voucherTypeString)
        {
            // Edits the StringBuilder in place and returns nothing. When the SM Retail property is
            // anything other than "1", every occurrence of voucherTypeString is removed; otherwise
            // sql is left unchanged.
            bool isRetail = MetaDataProcessor.GetProperty("SM", "Retail").Equals("1");
            if (!isRetail)
                sql.Replace(voucherTypeString, string.Empty);
        }
    }
}
