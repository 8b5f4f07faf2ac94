/*
 * ViewParameterDTO contract that inherits the generic entity interfaces and adds only a table
 * query by selected fields and parent code.
 */
namespace Ufida.T.IDE.Interface
{
    using Ufida.T.BAP.Base;
    using Ufida.T.EAP.Data;
    using Ufida.T.EAP.MetaInfo;

    public interface IViewParameterService : IEntityService<ViewParameterDTO>, IPrintCount<ViewParameterDTO>, IEntityFindService<ViewParameterDTO>
    {
        UFTable FindTableByParent(string selectedFields, string parentCode);
    }
}
