// Stand-in for the stock module's common service (implements Ufida.T.ST.Interface.ICommonOfStock): the account's
// marketing organisation is the first row of AA_MarketingOrgan by code (none: null); the login date is today.
using System;
using System.Data;
using Ufida.T.EAP.Dal;

namespace Ufida.T.ST.Interface
{
    public class CommonOfStock : ICommonOfStock
    {
        public DataTable FindTable(string sql)
        {
            return DBSessionFactory.getDBSession().findDataTable(sql);
        }
        /// <summary>The function the stock module keeps its start date under: 1 when the option SM StdIERP is on, else 0 (Stock).</summary>
        public int GetStockFunction()
        {
            return Ufida.T.SM.AccountOption.Interface.AccountOptionService.Read("SM", "StdIERP") == "1" ? 1 : 0;
        }
        /// <summary>The date the function (0 Stock, 1 StdIERP) was enabled (sm_accinformation, module SM); the first period's start when it has none.</summary>
        public DateTime GetSystemBeginDateTime(int stockFunction)
        {
            DateTime date;
            if (DateTime.TryParse(Ufida.T.SM.AccountOption.Interface.AccountOptionService.Read("SM", stockFunction == 1 ? "StdIERP" : "Stock"), out date))
                return date;
            var period = new Ufida.T.EAP.CommonInterface.SystemManagement.AccountInfoService().GetFirstPeriodInfo();
            return period == null ? DateTime.Today : period.BeginDate;
        }
        Ufida.T.SM.AccountInfo.DTO.AccInformationDTO ICommonOfStock.GetProperty(string moduleName, string name)
        {
            return GetProperty(moduleName, name);
        }
        /// <summary>An option of the module (sm_accinformation); its Value is null when it was never set.</summary>
        public static Ufida.T.SM.AccountInfo.DTO.AccInformationDTO GetProperty(string moduleName, string name)
        {
            return new Ufida.T.SM.AccountOption.Interface.AccountOptionService().GetAccountInfo(moduleName, name);
        }
        public Ufida.T.ST.DTO.MarketingOrgDTO GetCurrentMarketingOrgan()
        {
            DataTable table = DBSessionFactory.getDBSession().findDataTable("select id, code, name from aa_marketingorgan order by code limit 1");
            if (table.Rows.Count == 0)
                return null;
            DataRow row = table.Rows[0];
            return new Ufida.T.ST.DTO.MarketingOrgDTO { ID = row["id"], Code = row["code"] as string, Name = row["name"] as string };
        }

        /// <summary>The account keeps stock by marketing organisation: it has more than one.</summary>
        public bool IsMarketingOrganManaged()
        {
            return Convert.ToInt32(DBSessionFactory.getDBSession().findValue("select count(*) from aa_marketingorgan")) > 1;
        }

        public DateTime GetLoginDate()
        {
            return DateTime.Today;
        }

        /// <summary>The stock option HLStockControlMode (CONTROL, TIP or none), as set in the account's ST options.</summary>
        public string HLStockControlMode()
        {
            return GetProperty("ST", "HLStockControlMode").Value;
        }

        /// <summary>The stock option SaleDeliveryQuantityControlMode (CONTROL, TIP or none), as set in the account's ST options.</summary>
        public string SaleDeliveryQuantityControlMode()
        {
            return GetProperty("ST", "SaleDeliveryQuantityControlMode").Value;
        }

        /// <summary>The stock option SaleOrderQuantityControlMode (CONTROL, TIP or none), as set in the account's ST options.</summary>
        public string SaleOrderQuantityControlMode()
        {
            return GetProperty("ST", "SaleOrderQuantityControlMode").Value;
        }

        /// <summary>The stock option StockRequestQuantityControlMode (CONTROL, TIP or none), as set in the account's ST options.</summary>
        public string StockRequestQuantityControlMode()
        {
            return GetProperty("ST", "StockRequestQuantityControlMode").Value;
        }

        /// <summary>The stock option RDRecordQuantityControlMode (CONTROL, TIP or none), as set in the account's ST options.</summary>
        public string RDRecordQuantityControlMode()
        {
            return GetProperty("ST", "RDRecordQuantityControlMode").Value;
        }
    }
}
