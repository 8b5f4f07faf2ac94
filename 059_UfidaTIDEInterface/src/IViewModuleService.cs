/*
 * Contract for ViewModuleDTO that inherits the generic entity interfaces. It adds a void creation
 * from a DTOObjDTO and a parent-code table query.
 */
namespace Ufida.T.IDE.Interface
{
    using Ufida.T.BAP.Base;
    using Ufida.T.EAP.Data;
    using Ufida.T.EAP.MetaInfo;

    public interface IViewModuleService : IEntityService<ViewModuleDTO>, IPrintCount<ViewModuleDTO>, IEntityFindService<ViewModuleDTO>
    {
        void CreateByDtoInfo(DTOObjDTO dtoinfo);
        UFTable FindTableByParent(string selectedFields, string parentCode);
    }
}
