/*
 * Contract for TableColumnInfo that inherits the generic entity interfaces. It adds a column to a
 * given sum table and returns a TableColumnInfo, deletes a sum-table column with a bool result,
 * and finds a data-source dto id by voucher and table name.
 */
namespace Ufida.T.IDE.Interface
{
    using Ufida.T.BAP.Base;
    using Ufida.T.EAP.SystemObject;

    public interface IVoucherTableColumnService : IEntityService<TableColumnInfo>, IPrintCount<TableColumnInfo>, IEntityFindService<TableColumnInfo>
    {
        TableColumnInfo AddToSumTable(TableColumnInfo tableColumnInfo, TableInfo tableInfo_sum);
        bool DeleteSumTableColumn(TableColumnInfo tableColumnInfo);
        string GetTableDataSourceDtoId(string voucherName, string tableName);
    }
}
