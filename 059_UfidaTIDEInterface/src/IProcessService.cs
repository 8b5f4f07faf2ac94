/*
 * Inherits no other interface. It declares the bool-returning creators, driven by ParamContext or
 * ReportParamContext, lookups by voucher id or menu code, a delete by DTO name and a void cache
 * reset.
 */
namespace Ufida.T.IDE.Interface
{
    using Ufida.T.EAP.MetaInfo;

    public interface IProcessService
    {
        bool CreateNewArch(ParamContext pc);
        bool CreateNewDtoAndTable(ParamContext pc);
        bool CreateNewVoucher(ParamContext pc);
        bool CreateReport(ReportParamContext ctx);
        void DeleteDtoAndDropTable(string dtoname);
        MenuInfoDTO FindMenuDTOByVoucherID(string voucherId);
        string FindVoucherNameByMenuCode(string menuCode);
        ViewSetDTO FindViewSetDTOByVoucherID(string voucherId);
        void ResetMetaDataCache();
    }
}
