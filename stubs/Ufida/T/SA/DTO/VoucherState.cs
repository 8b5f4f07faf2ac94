// Stand-in for the sales module's voucher states (Ufida.T.SA.DTO.VoucherState): eap_EnumItem rows whose ids are made from their names.
using Ufida.T.EAP.Domains;

namespace Ufida.T.SA.DTO
{
    public static class VoucherState
    {
        private static EnumItem Of(string name)
        {
            return new EnumItem { Id = VoucherType.IdOf("VoucherState." + name), Name = name };
        }

        public static readonly EnumItem Unaudit = Of("Unaudit");
        public static readonly EnumItem Effective = Of("Effective");
        public static readonly EnumItem Closed = Of("Closed");
    }
}
