// Stand-in for the sales module's option service (Ufida.T.SA.Interface.ISaleOptionService).
using System;

namespace Ufida.T.SA.Interface
{
    public interface ISaleOptionService
    {
        Ufida.T.SM.AccountInfo.DTO.AccInformationDTO GetProperty(string moduleName, string name);
        DateTime GetSystemInuseDate();
        bool IsAmountBySaleDelivery();
        bool NeedAudit(Ufida.T.SM.VoucherSetting.DTO.VoucherTypeDTO voucherType);
    }
}
