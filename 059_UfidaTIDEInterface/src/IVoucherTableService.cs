/*
 * Contract for TableInfo that inherits the generic entity interfaces. It lists the
 * ChildGridAncherType entries, creates a sum table from a TableInfo, and looks up DTO properties,
 * a bool sum-detail flag and a table id.
 */
namespace Ufida.T.IDE.Interface
{
    using Ufida.T.BAP.Base;
    using Ufida.T.EAP.MetaInfo;
    using Ufida.T.EAP.SystemObject;
    using System.Collections;
    using System.Collections.Generic;

    public interface IVoucherTableService : IEntityService<TableInfo>, IPrintCount<TableInfo>, IEntityFindService<TableInfo>
    {
        /// <summary>
        /// Returns a typed list of the plain Object ID, Int32 Code and String Name holder declared
        /// above.
        /// </summary>
        IList<ChildGridAncherType> GetChildGridAncherTypes();
        TableInfo CreateSumTable(TableInfo tableInfo);
        DTOPropertyDTO GetDTOObjByDTOName(string dtoName);
        bool GetIsSumDetail(string tableName, string voucherId);
        string GetVoucherTableId(string voucherId, string tableName);
    }
}
