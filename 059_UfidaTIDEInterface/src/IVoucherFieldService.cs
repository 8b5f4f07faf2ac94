/*
 * Contract for LabelControlInfo that inherits the generic entity interfaces. It adds lookups by
 * voucher name: controls, table infos, a tab id, a dto id and a voucher id. It also reads a single
 * DataRow from a reference object by code name.
 */
namespace Ufida.T.IDE.Interface
{
    using Ufida.T.BAP.Base;
    using Ufida.T.EAP.SystemObject;
    using System.Collections.Generic;
    using System.Data;

    public interface IVoucherFieldService : IEntityService<LabelControlInfo>, IPrintCount<LabelControlInfo>, IEntityFindService<LabelControlInfo>
    {
        IList<LabelControlInfo> GetVoucherControls(string voucherName);
        IList<TableInfo> GetVoucherTableInfosByVoucherName(string voucherName);
        /// <summary>
        /// Returns one DataRow rather than a table, so the caller gets a single matching row for
        /// the code name.
        /// </summary>
        DataRow GetRefData(string refobject, string codeName);
        string GetTabId(string voucherName, string tabName);
        string GetVoucherDtoIdByVoucherName(string voucherName);
        string GetVoucherIdByVoucherName(string voucherName);
    }
}
