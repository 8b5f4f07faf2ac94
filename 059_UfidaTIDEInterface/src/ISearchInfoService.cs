/*
 * Contract for SearchInfoAA that inherits the generic entity interfaces. It adds creation from a
 * DTOObjDTO, copying by search name, report search creation, and inserting, deleting and retitling
 * search items, along with export, detail-dto and parent-code queries.
 */
namespace Ufida.T.IDE.Interface
{
    using Ufida.T.BAP.Base;
    using Ufida.T.EAP.Data;
    using Ufida.T.EAP.MetaInfo;
    using System.Collections;

    public interface ISearchInfoService : IEntityService<SearchInfoAA>, IPrintCount<SearchInfoAA>, IEntityFindService<SearchInfoAA>
    {
        SearchInfoAA CreateByDtoInfo(DTOObjDTO dto);
        void CopySearch(string OldSearchName, string NewSearchName);
        void CreateReportSearch(string searchid, string plandid, DTOObjDTO Detaildto);
        /// <summary>
        /// Insert, delete and title update all take the search name, the DTOObjDTO, a property
        /// name, an IsDetail flag and the voucher name; only the update adds a title.
        /// </summary>
        void DeleteSearchItem(string searchname, DTOObjDTO dto, string dtopropertyname, bool IsDetail, string vouchername);
        IList FindExportList();
        string GetVoucherDetailDto(string detailDtoName, string mainDtoId);
        void InsertVoucherSearchItem(string searchname, DTOObjDTO dto, string dtopropertyname, bool IsDetail, string vouchername);
        UFTable FindTableByParent(string selectedFields, string parentCode);
        /// <summary>
        /// Unlike CopySearch, this copy takes the old and new main DTOs and voucher names, and
        /// returns a string.
        /// </summary>
        string CopySearchInfroAA(string OldSearchName, DTOObjDTO NewMainDTO, DTOObjDTO OldMainDTO, string newVchName, string oldVchName);
        void UpdateSearchItemTitle(string searchname, DTOObjDTO dto, string dtopropertyname, bool IsDetail, string title, string vouchername);
    }
}
