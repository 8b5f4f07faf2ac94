/*
 * Contract for VoucherInfo that inherits the generic entity interfaces. It adds a Copy from a
 * ParamContext and creation from a DTOObjDTO, and both return a VoucherInfo. An export list and a
 * parent-code table query complete it.
 */
namespace Ufida.T.IDE.Interface
{
    using Ufida.T.BAP.Base;
    using Ufida.T.EAP.Data;
    using Ufida.T.EAP.MetaInfo;
    using Ufida.T.EAP.SystemObject;
    using System.Collections;

    public interface IVoucherService : IEntityService<VoucherInfo>, IPrintCount<VoucherInfo>, IEntityFindService<VoucherInfo>
    {
        VoucherInfo Copy(ParamContext pc);
        VoucherInfo CreateByDtoInfo(DTOObjDTO dto);
        IList FindExportList();
        UFTable FindTableByParent(string selectedFields, string parentCode);
    }
}
