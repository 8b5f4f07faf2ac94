/*
 * Contract for CarriedItemInfo that inherits the generic entity, print-count and find interfaces.
 * It adds creation and deletion of items keyed by solution id and column name, and a bool setting
 * per search and item that can be read and written.
 */
namespace Ufida.T.IDE.Interface
{
    using Ufida.T.BAP.Base;
    using Ufida.T.EAP.Report.DTO;

    public interface ICarriedItemInfo : IEntityService<CarriedItemInfo>, IPrintCount<CarriedItemInfo>, IEntityFindService<CarriedItemInfo>
    {
        /// <summary>
        /// Each item attribute is passed as a separate argument; no overload takes a ready
        /// CarriedItemInfo.
        /// </summary>
        void Create(string SolutionID, string columnName, string displayName, bool display, bool mustDisplay, bool isSystem);
        void Delete(object id);
        /// <summary>
        /// Overload that deletes by solution id and column name instead of by the object id above.
        /// </summary>
        void Delete(string SolutionID, string columnName);
        bool GetIsSearchCarriedItem(string searchname, string ItemColumnName, string ItemTitle);
        void SetIsSearchCarriedItem(string searchname, string ItemColumnName, string ItemTitle, bool isDelete);
        bool CheckExists(string reportName, string columnName);
    }
}
