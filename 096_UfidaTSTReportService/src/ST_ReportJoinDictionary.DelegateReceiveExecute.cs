/*
 * Builds the join map for the delegated receive execution report. Each key is a table alias, and
 * each value, made by ReportSqlBuilder.GetLeftTableMapping, pairs a table or subquery with a join
 * keyword, its parent alias and its join condition. RDRecord_b is the root, and every other entry
 * chains from it directly or through RDRecord, Vendor, Inventory or Project.
 */
using System.Collections.Generic;
using System.Linq;

using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.SM.Interface;
using Ufida.T.BAP.Util;
using Ufida.T.EAP.DataStruct;

namespace Ufida.T.ST.Report.Service
{
    #region ST报表联查字典
    public partial class ST_ReportJoinDictionary
    {
        /// <summary>
        /// 委外收货执行的所属查询列的别名与关联关系对照字典
        /// </summary>
        public static Dictionary<string, Dictionary<string, string>> GetDelegateReceiveExecuteLeftJoinDictionary()
        {
            // Keys double as SQL aliases, since each join condition names the table by its key
            // (Clerk.id, Vendor.id). Add throws on a repeated key, so each alias can appear only
            // once.
            Dictionary<string, Dictionary<string, string>> dic = new Dictionary<string, Dictionary<string, string>>();
            // Only the root passes the from keyword, an empty parent, an empty condition and the
            // flag string true; every other entry passes false.
            dic.Add("RDRecord_b", ReportSqlBuilder.GetLeftTableMapping("ST_RDRecord_b", " from", "", "", "true"));
            dic.Add("RDRecord", ReportSqlBuilder.GetLeftTableMapping("ST_RDRecord  ", " inner join ", "RDRecord_b", "RDRecord_b.idRDRecordDTO=RDRecord.id", "false"));
            // AA_Person is joined twice under different aliases: Clerk here, from the header, and
            // SaleMan, from Vendor.
            dic.Add("Clerk", ReportSqlBuilder.GetLeftTableMapping("AA_Person  ", " left join ", "RDRecord", "RDRecord.idClerk=Clerk.id", "false"));  
            dic.Add("Department", ReportSqlBuilder.GetLeftTableMapping("AA_Department", " left join ", "RDRecord", "RDRecord.iddepartment=Department.id", "false"));
            dic.Add("Vendor", ReportSqlBuilder.GetLeftTableMapping("AA_Partner  ", " left join ", "RDRecord", "RDRecord.idpartner=Vendor.id", "false"));
            // These four entries hang from Vendor rather than RDRecord, forming a second level of
            // joins.
            dic.Add("VendorClass", ReportSqlBuilder.GetLeftTableMapping("AA_PartnerClass ", " left join ", "Vendor", "Vendor.idpartnerClass=VendorClass.id", "false"));
            dic.Add("PartnerDistrict", ReportSqlBuilder.GetLeftTableMapping("AA_District ", " left join ", "Vendor", "Vendor.IDDistrict=PartnerDistrict.id", "false"));
            dic.Add("SaleMan", ReportSqlBuilder.GetLeftTableMapping("AA_Person ", " left join ", "Vendor", "Vendor.IDSaleman=SaleMan.id", "false"));
            dic.Add("SaleDepartment", ReportSqlBuilder.GetLeftTableMapping("AA_Department ", " left join ", "Vendor", "Vendor.IDSaledepartment=SaleDepartment.id", "false"));

            dic.Add("Currency", ReportSqlBuilder.GetLeftTableMapping("AA_Currency  ", " left join ", "RDRecord", "RDRecord.idcurrency=Currency.id", "false"));
            // Inner joins such as Inventory, Unit, BaseUnit and Warehouse drop any detail row
            // whose reference has no match, while left joins keep the row with nulls.
            dic.Add("Inventory", ReportSqlBuilder.GetLeftTableMapping("AA_Inventory  ", " inner join ", "RDRecord_b", "RDRecord_b.idinventory=Inventory.id", "false"));
            dic.Add("InventoryClass", ReportSqlBuilder.GetLeftTableMapping("AA_InventoryClass  ", " left join ", "Inventory", "InventoryClass.id=Inventory.idInventoryClass", "false"));
            dic.Add("Project", ReportSqlBuilder.GetLeftTableMapping("AA_Project  ", " left join ", "RDRecord_b", "RDRecord_b.idProject=Project.id", "false"));
            dic.Add("Project_ProjectClass", ReportSqlBuilder.GetLeftTableMapping("AA_ProjectClass ", " left join ", "Project", "Project.idclass=Project_ProjectClass.id", "false"));
            dic.Add("Brand", ReportSqlBuilder.GetLeftTableMapping("(select * from eap_EnumItem where idEnum='EF52800F-15D8-4154-9434-3E749B00FD37' )  ", " left join ", "Inventory", "Inventory.ProductInfo=Brand.id", "false"));
            dic.Add("Unit", ReportSqlBuilder.GetLeftTableMapping("AA_Unit  ", " inner join ", "RDRecord_b", "RDRecord_b.idUnit=Unit.id", "false"));
            dic.Add("BaseUnit", ReportSqlBuilder.GetLeftTableMapping("AA_Unit  ", " inner join ", "RDRecord_b", "RDRecord_b.idBaseUnit=BaseUnit.id", "false"));
            // Unlike Unit and BaseUnit, SubUnit uses a left join, so detail rows without a sub
            // unit still appear.
            dic.Add("SubUnit", ReportSqlBuilder.GetLeftTableMapping("AA_Unit  ", " left join ", "RDRecord_b", "RDRecord_b.idSubUnit=SubUnit.id", "false"));//双单位方案
            dic.Add("Warehouse", ReportSqlBuilder.GetLeftTableMapping("AA_Warehouse  ", " inner join ", "RDRecord_b", "RDRecord_b.idwarehouse=Warehouse.id", "false"));
            dic.Add("ReceiveStyle", ReportSqlBuilder.GetLeftTableMapping("(Select * from AA_RDStyle)  ", " left join ", "RDRecord", "RDRecord.idRDStyle=ReceiveStyle.id", "false"));
            dic.Add("BusinessType", ReportSqlBuilder.GetLeftTableMapping("AA_BusiType  ", " left join ", "RDRecord", "RDRecord.idBusiType=BusinessType.id", "false"));
            dic.Add("VoucherType", ReportSqlBuilder.GetLeftTableMapping("SM_VoucherType  ", " inner join ", "RDRecord", "RDRecord.idVoucherType=VoucherType.id", "false"));

            // Settle lines are grouped by source detail id and filtered to one source voucher
            // type, so each receipt detail matches at most one row. Quantities and amounts are
            // summed, and max picks a single voucher id and code. Example: settle lines of 3 and 5
            // against one detail give DelegateSettleQuantity 8.
            dic.Add("DelegateSettleView", ReportSqlBuilder.GetLeftTableMapping("(select max(CMSV.id) as ConsignManufactureSettleVoucherId,max(CMSV.Code) as DelegateSettleCode,CMSV_b.sourceVoucherDetailId,CMSV_b.idsourcevouchertype,sum(CMSV_b.Quantity) as DelegateSettleQuantity,sum(CMSV_b.SubQuantity)as DelegateSettleSubQuantity,sum(CMSV_b.BaseQuantity)as DelegateSettleBaseQuantity,Sum(CMSV_b.origTaxAmount) as DelegateSettleOrigTaxAmount,Sum(CMSV_b.TaxAmount) as DelegateSettleTaxAmount from MP_ConsignManufactureSettleVoucher CMSV  inner join MP_ConsignManufactureSettleVoucher_b CMSV_b on CMSV_b.idConsignManufactureSettleVoucherDTO=CMSV.id  where CMSV_b.idsourcevouchertype='D4BCB761-85B3-4F2B-9F8A-1B2A28C78AC6' group by CMSV_b.sourceVoucherDetailId,CMSV_b.idsourcevouchertype)  ", " left join ", "RDRecord_b", "DelegateSettleView.sourceVoucherDetailId=RDRecord_b.id", "false"));
            // Amounts are summed per VoucherDetailID, so several ARAP_Detail lines for one receipt
            // detail collapse into one row. PaymentVoucherCode is the same literal on every row.
            dic.Add("PaymentView", ReportSqlBuilder.GetLeftTableMapping("(select VoucherDetailID,sum(OrigSettleAmount) as OrigSettleAmount,sum(SettleAmount) as SettleAmount ,'Pm-2009-12-001' PaymentVoucherCode from ARAP_Detail group by VoucherDetailID )  ", " left join ", "RDRecord_b", "PaymentView.VoucherDetailID=RDRecord_b.id", "false"));

            // VoucherState and AccountState join the same enum item table, each filtered by a
            // different idEnum, and match a header column against the item id.
            dic.Add("VoucherState", ReportSqlBuilder.GetLeftTableMapping("(select * from eap_EnumItem where idEnum='5FAFB816-D4EC-4A04-883B-C45F7B8AB846' )  ", " left join ", "RDRecord", "RDRecord.VoucherState=VoucherState.id", "false"));
            dic.Add("AccountState", ReportSqlBuilder.GetLeftTableMapping("(select * from eap_EnumItem where idEnum='C536E71C-9021-48C1-B217-E2B8523E1E8E'  )  ", " left join ", "RDRecord", "RDRecord.AccountState=AccountState.id", "false"));

            return dic;
        }
    }
    #endregion

}
