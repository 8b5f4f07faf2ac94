/*
 * Handles body table columns by passing each request to the entity. It finds the DTO ID behind a
 * voucher table's data source, and adds a column to or removes one from a voucher's sum table.
 */
using Ufida.T.IDE.Interface;
using Ufida.T.IDE.BE;
using Ufida.T.EAP.SystemObject;
using Ufida.T.BAP.BusinessApplication.Entity;

namespace Ufida.T.IDE.BP
{
	public class VoucherTableColumnBP : BusinessEntityBpBase<VoucherTableColumn, TableColumnInfo>, IVoucherTableColumnService
	{
        /// <summary>
        /// 获取表体数据源DtoID
        /// </summary>
        /// <param name="voucherName"></param>
        /// <param name="tableName"></param>
        /// <returns></returns>
        public string GetTableDataSourceDtoId(string voucherName, string tableName)
        {
            return Be.GetTableDataSourceDtoId(voucherName, tableName);
        }
        /// <summary>
        /// 添加列至合计表体
        /// </summary>
        /// <param name="tableColumnInfo"></param>
        /// <param name="tableInfo_sum"></param>
        /// <returns></returns>
        public TableColumnInfo AddToSumTable(TableColumnInfo tableColumnInfo, TableInfo tableInfo_sum)
        {
          // The sum table is passed in rather than looked up, so the caller must already hold it.
          // The result is the column as the entity returns it.
          return Be.AddToSumTable(tableColumnInfo, tableInfo_sum);
        }
        /// <summary>
        /// 从合计表体中删除列
        /// </summary>
        /// <param name="tableColumnInfo"></param>
        /// <returns></returns>
        public bool DeleteSumTableColumn(TableColumnInfo tableColumnInfo)
        {
          // Takes only the column, so the entity alone decides which sum table it is removed from.
          // The bool it returns is passed back unchanged.
          return Be.DeleteSumTableColumn(tableColumnInfo);
        }
	}
}
