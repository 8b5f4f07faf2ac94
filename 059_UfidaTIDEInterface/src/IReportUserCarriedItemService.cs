/*
 * Contract for ReportUserCarriedItemDTO that inherits the generic entity interfaces. It adds a
 * delete by object id and a lookup and a delete keyed by the carried item id.
 */
namespace Ufida.T.IDE.Interface
{
    using Ufida.T.BAP.Base;
    using Ufida.T.EAP.Report.DTO;

    public interface IReportUserCarriedItemService : IEntityService<ReportUserCarriedItemDTO>, IPrintCount<ReportUserCarriedItemDTO>, IEntityFindService<ReportUserCarriedItemDTO>
    {
        void Delete(object id);
        void DeleteByCarriedItemID(object CarriedItemid);
        /// <summary>
        /// This lookup takes the carried item id as a string, whereas DeleteByCarriedItemID takes
        /// an object.
        /// </summary>
        ReportUserCarriedItemDTO FindByCarriedItemID(string CarriedItemID);
    }
}
