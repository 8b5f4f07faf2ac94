/*
 * Declares operations to add, update and delete the head fields and detail-table columns of a
 * voucher. Every method takes a voucher id first and returns only a bool.
 */
using Ufida.T.EAP.SystemObject;

namespace Ufida.T.IDE.Interface
{
    public interface IArchService
    {
        bool AddVoucherHeadField(string voucherId,LabelControlInfo fieldInfo);

        bool UpdateVoucherHeadField(string voucherId, LabelControlInfo fieldInfo);

        /// <summary>
        /// Head-field deletion needs just the field id, while add and update take a full
        /// LabelControlInfo.
        /// </summary>
        bool DeleteVoucherHeadField(string voucherId,string fieldId);

        bool AddVoucherDetailField(string voucherId,string tableId, TableColumnInfo columnInfo);

        bool UpdateVoucherDetailField(string voucherId, string tableId, TableColumnInfo columnInfo);

        /// <summary>
        /// Detail-column methods also take a table id to pick the detail table, and deletion needs
        /// only the column id.
        /// </summary>
        bool DeleteVoucherDetailField(string voucherId, string tableId, string columnId);
    }
}
