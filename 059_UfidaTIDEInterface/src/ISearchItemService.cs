/*
 * Contract for SearchItemAA that inherits the generic entity interfaces. It adds creation from a
 * DTOObjDTO, a bool existence check by search and field name, lookups that return strings by
 * search or voucher names, an export list and a parent-code table query.
 */
namespace Ufida.T.IDE.Interface
{
    using Ufida.T.BAP.Base;
    using Ufida.T.EAP.Data;
    using Ufida.T.EAP.MetaInfo;
    using System.Collections;

    public interface ISearchItemService : IEntityService<SearchItemAA>, IPrintCount<SearchItemAA>, IEntityFindService<SearchItemAA>
    {
        SearchItemAA CreateByDtoInfo(DTOObjDTO dto);
        bool GetIsExistSearchItem(string searchname, string fieldname);
        IList FindExportList();
        string GetSearchidBySearchName(string SearchName);
        string GetVoucherDetailDto(string VoucherDtoName, string vouchername);
        UFTable FindTableByParent(string selectedFields, string parentCode);
    }
}
