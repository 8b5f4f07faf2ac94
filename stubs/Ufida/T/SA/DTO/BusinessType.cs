// Stand-in for the SA module's business type constants (Ufida.T.SA.DTO.BusinessType): ids of AA_BusiType rows, made from their names.
using Ufida.T.SM.VoucherSetting.DTO;

namespace Ufida.T.SA.DTO
{
    public static class BusinessType
    {
        private static VoucherTypeDTO Of(string name)
        {
            return new VoucherTypeDTO(VoucherType.IdOf("BusinessType." + name), name);
        }

        public static readonly VoucherTypeDTO ArapReciveToPayment = Of("ArapReciveToPayment");
        public static readonly VoucherTypeDTO ArapPaymentToRecive = Of("ArapPaymentToRecive");
        public static readonly VoucherTypeDTO ArapPreReciveToRecive = Of("ArapPreReciveToRecive");
        public static readonly VoucherTypeDTO ArapReciveToRecive = Of("ArapReciveToRecive");
        public static readonly VoucherTypeDTO ArapPrePaymentToPayment = Of("ArapPrePaymentToPayment");
        public static readonly VoucherTypeDTO ArapPaymentToPayment = Of("ArapPaymentToPayment");
    }
}
