// Stand-in for the platform's voucher type service (Ufida.T.SM.VoucherSetting.Interface.IVoucherTypeService); only the members the parts call.
namespace Ufida.T.SM.VoucherSetting.Interface
{
    public interface IVoucherTypeService
    {
        /// <summary>Vouchers of the menu's voucher type go through audit.</summary>
        bool IsNeedAudit(string menuCode);

        Ufida.T.SM.VoucherSetting.DTO.VoucherTypeDTO FindById(string id);
    }
}
