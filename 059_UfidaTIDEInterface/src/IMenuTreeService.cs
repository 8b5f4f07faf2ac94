/*
 * Contract for MenuTreeDTO that inherits the generic entity interfaces. It adds an untyped list
 * lookup from a whereSql string and a parent-code table query.
 */
namespace Ufida.T.IDE.Interface
{
    using Ufida.T.BAP.Base;
    using Ufida.T.EAP.Data;
    using Ufida.T.EAP.MetaInfo;
    using System.Collections;

    public interface IMenuTreeService : IEntityService<MenuTreeDTO>, IPrintCount<MenuTreeDTO>, IEntityFindService<MenuTreeDTO>
    {
        IList FindList(string whereSql);
        UFTable FindTableByParent(string selectedFields, string parentCode);
    }
}
