/*
 * Contract for SearchPlanInfoAA that inherits the generic entity interfaces. It adds creation from
 * a DTOObjDTO and an export list. Three queries return a UFTable: one by title and id, one by
 * search name and one by parent code.
 */
namespace Ufida.T.IDE.Interface
{
    using Ufida.T.BAP.Base;
    using Ufida.T.EAP.Data;
    using Ufida.T.EAP.MetaInfo;
    using System.Collections;

    public interface ISearchPlanInfoService : IEntityService<SearchPlanInfoAA>, IPrintCount<SearchPlanInfoAA>, IEntityFindService<SearchPlanInfoAA>
    {
        SearchPlanInfoAA CreateByDtoInfo(DTOObjDTO dto);
        UFTable FindBodyIdByName(string strTitle, string strId);
        UFTable FindIdByName(string SearchName);
        IList FindExportList();
        UFTable FindTableByParent(string selectedFields, string parentCode);
    }
}
