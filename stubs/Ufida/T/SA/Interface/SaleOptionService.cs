// Stand-in for the sales module's option service (implements Ufida.T.SA.Interface.ISaleOptionService): the options are
// rows of sm_accinformation under module "SA".
using System;
using Ufida.T.SM.AccountOption.Interface;

namespace Ufida.T.SA.Interface
{
    public class SaleOptionService : ISaleOptionService
    {
        /// <summary>An account option of a module (sm_accinformation).</summary>
        public Ufida.T.SM.AccountInfo.DTO.AccInformationDTO GetProperty(string moduleName, string name)
        {
            return new AccountOptionService().GetAccountInfo(moduleName, name);
        }
        /// <summary>The date the sales module went into use; the earliest date when it was never set.</summary>
        public DateTime GetSystemInuseDate()
        {
            DateTime date;
            return DateTime.TryParse(AccountOptionService.Read("SA", "SystemInuseDate"), out date) ? date : DateTime.MinValue;
        }

        /// <summary>Receivables reckoned from deliveries ("1") rather than from invoices; deliveries when the option was never set.</summary>
        public bool IsAmountBySaleDelivery()
        {
            return (AccountOptionService.Read("SA", "IsAmountBySaleDelivery") ?? "1") == "1";
        }

        /// <summary>Vouchers of the type go through audit (SM_VoucherType.isneedaudit of its row; audited when it has none).</summary>
        public bool NeedAudit(Ufida.T.SM.VoucherSetting.DTO.VoucherTypeDTO voucherType)
        {
            return Ufida.T.SM.VoucherSetting.Interface.VoucherTypeService.NeedAudit("id", voucherType.ID);
        }
    }
}
