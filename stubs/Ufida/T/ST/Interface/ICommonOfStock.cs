// Stand-in for the stock module's common service (Ufida.T.ST.Interface.ICommonOfStock); only the members the parts call.
using System;

namespace Ufida.T.ST.Interface
{
    public interface ICommonOfStock
    {
        public System.Data.DataTable FindTable(string sql);
        public int GetStockFunction();
        public DateTime GetSystemBeginDateTime(int stockFunction);
        public Ufida.T.SM.AccountInfo.DTO.AccInformationDTO GetProperty(string moduleName, string name);
        string HLStockControlMode();
        string SaleDeliveryQuantityControlMode();
        string SaleOrderQuantityControlMode();
        string StockRequestQuantityControlMode();
        string RDRecordQuantityControlMode();
        Ufida.T.ST.DTO.MarketingOrgDTO GetCurrentMarketingOrgan();
        DateTime GetLoginDate();
        bool IsMarketingOrganManaged();
    }
}
