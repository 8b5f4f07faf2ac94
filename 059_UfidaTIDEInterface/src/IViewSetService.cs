/*
 * Contract for ViewSetDTO that inherits the generic entity interfaces. It adds a bool Copy from a
 * ParamContext, a void creation from a DTOObjDTO and a parent-code table query.
 */
namespace Ufida.T.IDE.Interface
{
    using Ufida.T.BAP.Base;
    using Ufida.T.EAP.Data;
    using Ufida.T.EAP.MetaInfo;

    public interface IViewSetService : IEntityService<ViewSetDTO>, IPrintCount<ViewSetDTO>, IEntityFindService<ViewSetDTO>
    {
        bool Copy(ParamContext pc);
        void CreateByDtoInfo(DTOObjDTO dtoinfo);
        UFTable FindTableByParent(string selectedFields, string parentCode);
    }
}
