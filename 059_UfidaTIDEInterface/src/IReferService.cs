/*
 * Contract for RefSetDTO that inherits the generic entity interfaces. It adds a bool Copy from a
 * ParamContext, creation from a DTOObjDTO and a parent-code table query.
 */
namespace Ufida.T.IDE.Interface
{
    using Ufida.T.BAP.Base;
    using Ufida.T.EAP.Data;
    using Ufida.T.EAP.MetaInfo;

    public interface IReferService : IEntityService<RefSetDTO>, IPrintCount<RefSetDTO>, IEntityFindService<RefSetDTO>
    {
        bool Copy(ParamContext pc);
        RefSetDTO CreateByDtoInfo(DTOObjDTO dto);
        UFTable FindTableByParent(string selectedFields, string parentCode);
    }
}
