// Stand-in for the platform's voucher type service (Ufida.T.SM.VoucherSetting.Interface.IVoucherTypeService); only the members the parts call.
namespace Ufida.T.SM.VoucherSetting.Interface
{
    public interface IVoucherTypeService
    {
        /// <summary>Vouchers of the menu's voucher type go through audit.</summary>
        bool IsNeedAudit(string menuCode);

        Ufida.T.SM.VoucherSetting.DTO.VoucherTypeDTO FindById(string id);

        /// <summary>The voucher types matching the where-fragment.</summary>
        System.Collections.IList FindList(string where);
        /// <summary>Applies every voucher type's audit setting to the account database (after an upgrade).</summary>
        void DoAllAuditOperate(string dsName);
        /// <summary>The voucher type with its code rule.</summary>
        Ufida.T.SM.VoucherSetting.DTO.VoucherTypeDTO GetCodeRule(string menuCode);
        bool IsAutoEncoding(string menuCode);
        bool IsEditable(string menuCode);
    }
}
