/*
 * Customizes member import and export. At run time it hides a fixed set of password, date,
 * integral, storage and consumption fields in the template and makes the partner class field
 * visible and optional. On import it tags each member with dynamic flags chosen by its state id,
 * fills a missing name and creates it through the member service. On export it lists members
 * matching a condition and decrypts their stored balance. Both services are fetched once per
 * instance and shared by import and export.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Ufida.T.BAP.Web.ImportExport;
using Ufida.T.EAP.SystemObject;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.SystemObject.TongGrid;
using Ufida.T.EAP.Aop;
using Ufida.T.EAP.Interface;
using Ufida.T.AA.DR.DTO;
using Ufida.T.BAP.Web;
using Ufida.T.EAP.Enum;
using Ufida.T.BAP.entity.DTO.Base;
using Ufida.T.AA.DR.Interface;

namespace Ufida.T.AA.DR.LANVAVIA.ImportExport
{
    public class MemberImportCustomize : BaseIOData, IAlterTemplateInRunTime
    {
        IMember iMemberService = ServiceFactory.getService(typeof(IMember)) as IMember;
        IEnumService enumService = ServiceFactory.getService(typeof(IEnumService)) as IEnumService;
        /// <summary>
        /// Loads the voucher template by name and changes its label controls in place before
        /// returning the same object.
        /// </summary>
        public VoucherInfo AlterTemplate(string voucherName)
        {
            IVoucherService service = ServiceFactory.getService(typeof(IVoucherService)) as IVoucherService;
            VoucherInfo info = service.getVoucherInfo(voucherName);
            foreach (LabelControlInfo labelInfo in info.LabelControls)
            {
                if (labelInfo.ControlID == "Password" || labelInfo.ControlID == "CardPrintDate"
                    || labelInfo.ControlID == "EffectiveDate" || labelInfo.ControlID == "TotalIntegral"
                    || labelInfo.ControlID == "BalanceIntegral" || labelInfo.ControlID == "TotalAmount"
                    || labelInfo.ControlID == "TotalConsumTimes" || labelInfo.ControlID == "BalanceInteForStorage"
                    || labelInfo.ControlID == "TotalStorage" || labelInfo.ControlID == "BalanceTotalStorage"
                    || labelInfo.ControlID == "StorageTimes" || labelInfo.ControlID == "BalanceStorage")
                {
                    labelInfo.Visible = false;
                }
                // PartnerClass is not in the hidden list, so this check never undoes the one
                // above.
                if(labelInfo.ControlID == "PartnerClass")
                {
                    labelInfo.Visible = true;
                    labelInfo.AllowNone = true;
                }
            }
            return info;
        }

        /// <summary>
        /// Supplies no table metadata for any name.
        /// </summary>
        public EAP.SystemObject.TongGrid.TableInfo AlterTemplateMetaData(string name)
        {
            return null;
        }

        public override void ConcreteImportData(string voucherName, EAP.Domains.DTO dto)
        {
            MemberDTO memberDto = dto as MemberDTO;
            if (memberDto.MemberState != null)
            {
                // Ids are compared ignoring case. One id sets isEnabled, and either of two other
                // ids sets isImport. A state matches at most one group, so at most one flag is
                // set.
                if (memberDto.MemberState.Id.Equals("C6CBFF38-386C-475C-ACAB-B60764F550DB", StringComparison.CurrentCultureIgnoreCase))
                {
                    dto.SetDynamicFieldValue("isEnabled", true);
                }
                if (memberDto.MemberState.Id.Equals("3A0F52C4-CBD1-49BB-9B3E-8D71B0FD374B", StringComparison.CurrentCultureIgnoreCase) ||
                    memberDto.MemberState.Id.Equals("1E9E9EC5-793B-476F-A685-B9BE37B922FD", StringComparison.CurrentCultureIgnoreCase))
                {
                    dto.SetDynamicFieldValue("isImport", true);
                }
            }
            // A null name becomes an empty string before the member is created.
            if (memberDto.Name == null)
            {
                memberDto.Name = "";
            }
            // Every imported member is flagged as having its card written, whatever its state.
            memberDto.IsWritedCard = true;
            iMemberService.Create(memberDto);
        }
        public override System.Collections.IList ConcreteExportData(string voucherName, string condition)
        {
            IList list = iMemberService.FindList("", condition);
            foreach (MemberDTO item in list)
            {
                // Only non-empty balances are decrypted. Null and empty values are left as they
                // are, and the items are updated inside the returned list.
                if (item.BalanceStorage != null && item.BalanceStorage != "")
                {
                    item.BalanceStorage = iMemberService.DecryptString(item.BalanceStorage);
                }
            }
            return list;
        }
    }
}
