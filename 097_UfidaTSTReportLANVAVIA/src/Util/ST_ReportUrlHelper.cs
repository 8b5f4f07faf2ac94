/*
 * Turns a report drill-through URL into the link for a voucher view page. The voucher type code
 * and ID are read from the URL's query string. A switch picks the page path, the code to hand back
 * and a localized title. The result is a three-element array of full link, code and title. Unknown
 * codes throw, so every report that links to vouchers through this helper must only emit codes
 * listed here.
 */
using System;
using System.Web;
using Ufida.T.LANVAVIA.UA;

namespace Ufida.T.ST.Report.LANVAVIA.Util
{
    public class ST_ReportUrlHelper
    {
        /// <summary>
        /// Returns [relative root path + page path + ID part, voucher type code, title].
        /// InvCostAnalysisRptController returns this array unchanged as its associate info.
        /// </summary>
        public static string[] TransferReportUrlToVoucherUrl(BAP.Web.Util.UrlInfo url)
        {
            string voucherTypeCode = url.QueryString["VoucherTypeCode"];
            // The ID is appended as it stands. With no ID in the URL, this part is just "&ID=".
            string id = "&ID=" + url.QueryString["ID"];
            string linkUrl = "";
            string title = "";
            // Every page path is Voucher.aspx with mId equal to the resolved code and
            // pId=voucherView. All cases except gl0101 use SourceType=FromReport. sysId names the
            // module: ST, PU, SA, ARAP or gl.
            switch (voucherTypeCode)
            {
                case "SYS0931"://核算调整->期初存货
                    linkUrl = "BAPView/Voucher.aspx?mId=SYS0931&sysId=ST&pId=voucherView&SourceType=FromReport";
                    // Titles come from the "ST" global resource file, keyed per case. Keys are not
                    // in code order: ST1025 uses key 027, and STRed shares key 020 with ST2008.
                    title = System.Web.HttpContext.GetGlobalResourceObject("ST", "ClientTip_ReportUrlHelper_001").ToString();
                    break;
                case "SYS0932"://核算调整->期初暂估入库调整单
                    linkUrl = "BAPView/Voucher.aspx?mId=SYS0932&sysId=ST&pId=voucherView&SourceType=FromReport";
                    title = System.Web.HttpContext.GetGlobalResourceObject("ST", "ClientTip_ReportUrlHelper_002").ToString();
                    break;
                case "SYS0923"://采购->期初发票
                    linkUrl = "BAPView/Voucher.aspx?mId=SYS0923&sysId=PU&pId=voucherView&SourceType=FromReport";
                    title = System.Web.HttpContext.GetGlobalResourceObject("ST", "ClientTip_ReportUrlHelper_003").ToString();
                    break;
                case "SYS0921"://销售->期初发票
                    linkUrl = "BAPView/Voucher.aspx?mId=SYS0921&sysId=SA&pId=voucherView&SourceType=FromReport";
                    title = System.Web.HttpContext.GetGlobalResourceObject("ST", "ClientTip_ReportUrlHelper_004").ToString();
                    break;
                case "SYS0911"://库存->期初库存
                    linkUrl = "BAPView/Voucher.aspx?mId=SYS0911&sysId=ST&pId=voucherView&SourceType=FromReport";
                    title = System.Web.HttpContext.GetGlobalResourceObject("ST", "ClientTip_ReportUrlHelper_005").ToString();
                    break;
                case "ST1001"://库存->其他出库单
                    linkUrl = "BAPView/Voucher.aspx?mId=ST1001&sysId=ST&pId=voucherView&SourceType=FromReport";
                    title = System.Web.HttpContext.GetGlobalResourceObject("ST", "ClientTip_ReportUrlHelper_006").ToString();
                    break;
                case "ST1002":
                    linkUrl = "BAPView/Voucher.aspx?mId=ST1002&sysId=ST&pId=voucherView&SourceType=FromReport";
                    title = System.Web.HttpContext.GetGlobalResourceObject("ST", "ClientTip_ReportUrlHelper_007").ToString();
                    break;
                case "ST1004":
                    linkUrl = "BAPView/Voucher.aspx?mId=ST1004&sysId=ST&pId=voucherView&SourceType=FromReport";
                    title = System.Web.HttpContext.GetGlobalResourceObject("ST", "ClientTip_ReportUrlHelper_008").ToString();
                    break;
                case "ST1021":
                    linkUrl = "BAPView/Voucher.aspx?mId=ST1021&sysId=ST&pId=voucherView&SourceType=FromReport";
                    title = System.Web.HttpContext.GetGlobalResourceObject("ST", "ClientTip_ReportUrlHelper_009").ToString();
                    break;
                case "ST1022":
                    linkUrl = "BAPView/Voucher.aspx?mId=ST1022&sysId=ST&pId=voucherView&SourceType=FromReport";
                    title = System.Web.HttpContext.GetGlobalResourceObject("ST", "ClientTip_ReportUrlHelper_010").ToString();
                    break;
                case "ST1024":
                    linkUrl = "BAPView/Voucher.aspx?mId=ST1024&sysId=ST&pId=voucherView&SourceType=FromReport";
                    title = System.Web.HttpContext.GetGlobalResourceObject("ST", "ClientTip_ReportUrlHelper_011").ToString();
                    break;
                case "ST1031":
                    linkUrl = "BAPView/Voucher.aspx?mId=ST1031&sysId=ST&pId=voucherView&SourceType=FromReport";
                    title = System.Web.HttpContext.GetGlobalResourceObject("ST", "ClientTip_ReportUrlHelper_012").ToString();
                    break;
                case "ST1025":              
                    linkUrl = "BAPView/Voucher.aspx?mId=ST1025&sysId=ST&pId=voucherView&SourceType=FromReport";
                    title = System.Web.HttpContext.GetGlobalResourceObject("ST", "ClientTip_ReportUrlHelper_027").ToString();
                    break;
                case "ST1032":
                    linkUrl = "BAPView/Voucher.aspx?mId=ST1032&sysId=ST&pId=voucherView&SourceType=FromReport";
                    title = System.Web.HttpContext.GetGlobalResourceObject("ST", "ClientTip_ReportUrlHelper_013").ToString();
                    break;
                case "ST1033":
                    linkUrl = "BAPView/Voucher.aspx?mId=ST1033&sysId=ST&pId=voucherView&SourceType=FromReport";
                    title = System.Web.HttpContext.GetGlobalResourceObject("ST", "ClientTip_ReportUrlHelper_014").ToString();
                    break;
                case "ST1035":
                    linkUrl = "BAPView/Voucher.aspx?mId=ST1035&sysId=ST&pId=voucherView&SourceType=FromReport";
                    title = System.Web.HttpContext.GetGlobalResourceObject("ST", "ClientTip_ReportUrlHelper_015").ToString();
                    break;
                case "SA04"://销售退货单sale return
                    linkUrl = "BAPView/Voucher.aspx?mId=SA04&sysId=SA&pId=voucherView&SourceType=FromReport";
                    title = System.Web.HttpContext.GetGlobalResourceObject("ST", "ClientTip_ReportUrlHelper_016").ToString(); ;
                    break;
                case "SA03"://销售发票  处理结果：传进来的id其实是销售发票id，单据地址中用的id是发货单id，传出来的title是销售发票编号
                    linkUrl = "BAPView/Voucher.aspx?mId=SA03&sysId=SA&pId=voucherView&SourceType=FromReport";
                    // Unlike the other cases, the title is looked up from the raw ID through
                    // SCMHelper instead of a resource key.
                    title = SCMHelper.getSaleOrderTitle(url.QueryString["ID"]);
                    break;
                case "ARAP02": // 此类型单据在报表的url中不会出现
                    linkUrl = "BAPView/Voucher.aspx?mId=ARAP02&sysId=ARAP&pId=voucherView&SourceType=FromReport";
                    title = System.Web.HttpContext.GetGlobalResourceObject("ST", "ClientTip_ReportUrlHelper_026").ToString();
                    break;
                case "PU03"://采购发票
                    linkUrl = "BAPView/Voucher.aspx?mId=PU03&sysId=PU&pId=voucherView&SourceType=FromReport";
                    title = System.Web.HttpContext.GetGlobalResourceObject("ST", "ClientTip_ReportUrlHelper_017").ToString();
                    break;
                case "PU04": // 采购_其他出库单类型
                    linkUrl = "BAPView/Voucher.aspx?mId=PU04&sysId=PU&pId=voucherView&SourceType=FromReport";
                    title = System.Web.HttpContext.GetGlobalResourceObject("ST", "ClientTip_ReportUrlHelper_025").ToString();
                    break;
                case "ST2004":
                    linkUrl = "BAPView/Voucher.aspx?mId=ST2004&sysId=ST&pId=voucherView&SourceType=FromReport";
                    title = System.Web.HttpContext.GetGlobalResourceObject("ST", "ClientTip_ReportUrlHelper_018").ToString();
                    break;
                case "ST2005":
                    linkUrl = "BAPView/Voucher.aspx?mId=ST2005&sysId=ST&pId=voucherView&SourceType=FromReport";
                    title = System.Web.HttpContext.GetGlobalResourceObject("ST", "ClientTip_ReportUrlHelper_019").ToString();
                    break;
                case "STRed"://红字
                    linkUrl = "BAPView/Voucher.aspx?mId=ST2008&sysId=ST&pId=voucherView&SourceType=FromReport";
                    // The alias is replaced so the returned code is the real voucher type ST2008.
                    // The link and title match the ST2008 case.
                    voucherTypeCode = "ST2008";//给view界面上用
                    title = System.Web.HttpContext.GetGlobalResourceObject("ST", "ClientTip_ReportUrlHelper_020").ToString();
                    break;
                case "STBlue"://蓝字
                    linkUrl = "BAPView/Voucher.aspx?mId=ST2009&sysId=ST&pId=voucherView&SourceType=FromReport";
                    // The blue alias is replaced the same way and becomes ST2009, with the same
                    // link and title as the ST2009 case.
                    voucherTypeCode = "ST2009";
                    title = System.Web.HttpContext.GetGlobalResourceObject("ST", "ClientTip_ReportUrlHelper_021").ToString();
                    break;
                case "ST2008":
                    linkUrl = "BAPView/Voucher.aspx?mId=ST2008&sysId=ST&pId=voucherView&SourceType=FromReport";
                    title = System.Web.HttpContext.GetGlobalResourceObject("ST", "ClientTip_ReportUrlHelper_020").ToString();
                    break;
                case "ST2009":
                    linkUrl = "BAPView/Voucher.aspx?mId=ST2009&sysId=ST&pId=voucherView&SourceType=FromReport";
                    title = System.Web.HttpContext.GetGlobalResourceObject("ST", "ClientTip_ReportUrlHelper_021").ToString();
                    break;
                case "gl0101":              
                    // This is the only case with SourceType=Associate, and it renames the ID
                    // parameter, so "&ID=42" becomes "&docId=42".
                    linkUrl = "BAPView/Voucher.aspx?mId=gl0101&sysId=gl&pId=voucherView&SourceType=Associate";
                    id = id.Replace("&ID", "&docId");
                    voucherTypeCode = "gl0101";
                    title = System.Web.HttpContext.GetGlobalResourceObject("ST", "ClientTip_ReportUrlHelper_023").ToString();
                    break;
                // Any other code, including a missing VoucherTypeCode (null), ends here with an
                // exception, and no link is built.
                default:
                    throw new Exception("Wrong!");
            }
            string[] params_ = new string[3];
            // GetRelationPath supplies the prefix, so linkUrl and id stay relative. For example,
            // code ST1001 with ID 7 gives the prefix plus
            // "BAPView/Voucher.aspx?mId=ST1001&sysId=ST&pId=voucherView&SourceType=FromReport&ID=7".
            params_[0] = BAP.Web.Util.UrlInfo.GetRelationPath() + linkUrl + id;
            // This is the resolved code, not the alias, so a request with STRed or STBlue gets
            // back ST2008 or ST2009.
            params_[1] = voucherTypeCode;
            params_[2] = title;
            return params_;
        }
    }
}
