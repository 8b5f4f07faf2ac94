/*
 * Contract for MenuInfoDTO that inherits the generic entity interfaces. It adds a parent-code
 * table query and two untyped list lookups, FindListWhichHasReport and FindListWithAll.
 */
namespace Ufida.T.IDE.Interface
{
    using Ufida.T.BAP.Base;
    using Ufida.T.EAP.Data;
    using Ufida.T.EAP.MetaInfo;
    using System.Collections;

    public interface IIDEMenuService : IEntityService<MenuInfoDTO>, IPrintCount<MenuInfoDTO>, IEntityFindService<MenuInfoDTO>
    {
        UFTable FindTableByParent(string selectedFields, string parentCode);
        IList FindListWhichHasReport();
        /// <summary>
        /// Both list lookups have a parameterless form and an overload taking an object value and
        /// an int level.
        /// </summary>
        IList FindListWhichHasReport(object value, int level);
        IList FindListWithAll();
        IList FindListWithAll(object value, int level);
    }
}
