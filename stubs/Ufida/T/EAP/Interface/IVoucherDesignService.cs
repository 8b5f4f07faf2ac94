// Stand-in for the platform's voucher design service interface (Ufida.T.EAP.Interface.IVoucherDesignService).
using Ufida.T.EAP.SystemObject;

namespace Ufida.T.EAP.Interface
{
    public interface IVoucherDesignService
    {
        FreeItemInfo GetFreeItemInfoByName(string name);
        void UpdateVoucherInfo(TabInfo tabInfo, System.Collections.Generic.List<LabelControlInfo> labelControls);
        void UpdateVoucherInfo(TableInfo tableInfo, System.Collections.Generic.List<TableColumnInfo> columns);
        void AllUpdateTitleAndVisable(string dtoProp, string dtoName, string voucherName, string title);
    }
}
