/*
 * Contract for DTOPackageDTO that inherits the generic entity interfaces. It declares two table
 * queries with the same selectedFields and parentCode parameters, FindDTOTableByParent and
 * FindTableByParent, and a list lookup driven by a whereOql string.
 */
namespace Ufida.T.IDE.Interface
{
    using Ufida.T.BAP.Base;
    using Ufida.T.EAP.Data;
    using Ufida.T.EAP.MetaInfo;
    using System.Collections;

    public interface IDTOPackageService : IEntityService<DTOPackageDTO>, IPrintCount<DTOPackageDTO>, IEntityFindService<DTOPackageDTO>
    {
        UFTable FindDTOTableByParent(string selectedFields, string parentCode);
        IList FindList(string whereOql);
        UFTable FindTableByParent(string selectedFields, string parentCode);
    }
}
