/*
 * Contract for DTOObjDTO that inherits the generic entity interfaces. It adds a parent-code table
 * query, a void CreateDtoData and a lookup that returns a single byte for a dto id.
 */
namespace Ufida.T.IDE.Interface
{
    using Ufida.T.BAP.Base;
    using Ufida.T.EAP.Data;
    using Ufida.T.EAP.MetaInfo;

    public interface IDTOObjService : IEntityService<DTOObjDTO>, IPrintCount<DTOObjDTO>, IEntityFindService<DTOObjDTO>
    {
        UFTable FindTableByParent(string selectedFields, string parentCode);
        void CreateDtoData(DTOObjDTO dto);
        byte GetDtoAndDetailRel(string iddto);
    }
}
