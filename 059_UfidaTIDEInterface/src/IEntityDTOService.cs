/*
 * EntityDTO contract that inherits the generic entity interfaces and adds only a table query by
 * parent code.
 */
namespace Ufida.T.IDE.Interface
{
    using Ufida.T.BAP.Base;
    using Ufida.T.EAP.Data;
    using Ufida.T.EAP.MetaInfo;

    public interface IEntityDTOService : IEntityService<EntityDTO>, IPrintCount<EntityDTO>, IEntityFindService<EntityDTO>
    {
        UFTable FindTableByParent(string selectedFields, string parentCode);
    }
}
