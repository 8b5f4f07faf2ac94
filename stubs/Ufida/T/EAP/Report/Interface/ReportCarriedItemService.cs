// Stand-in implementation of the platform's report carried-item service (IReportCarriedItem): a report's header and footer items
// are the rows of eap_reportcarrieditem of the report's solution (eap_reportsolution named after the report), shown ones first by
// their position and order.
using System;
using System.Collections.Generic;
using System.Data;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Report.DTO;

namespace Ufida.T.EAP.Report.Interface
{
    public class ReportCarriedItemService : IReportCarriedItem
    {
        private const string OfReport = " from eap_reportcarrieditem c join eap_reportsolution s on s.id = c.ideap_reportsolution where lower(s.name) = lower(@name)";

        /// <summary>Marks the report's item of that key (or column) as the system's own or not.</summary>
        public void SetDefinedCarriedItemIsSystem(string reportName, string itemKey, bool isSystem)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("name", reportName ?? string.Empty);
            session.addParamenter("key", itemKey ?? string.Empty);
            session.addParamenter("issystem", isSystem ? 1 : 0);
            session.executeNonQuery("update eap_reportcarrieditem set issystem = @issystem where (itemkey = @key or columnname = @key) and id in (select c.id" + OfReport + ")");
        }

        /// <summary>The report's items that are shown.</summary>
        public IList<CarriedItemInfo> GetShowedDefinedCarriedItems(string reportName, object userId)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("name", reportName ?? string.Empty);
            var items = new List<CarriedItemInfo>();
            foreach (DataRow row in session.findDataTable("select c.*" + OfReport + " and coalesce(c.display, 1) <> 0 order by c.position, c.showindex").Rows)
            {
                items.Add(new CarriedItemInfo
                {
                    ID = row["id"].ToString(), Ideap_reportsolution = row["ideap_reportsolution"].ToString(), ReportName = reportName, ColumnName = Text(row["columnname"]),
                    ItemKey = Text(row["itemkey"]) ?? Text(row["columnname"]), ItemType = Number(row["itemtype"]), DisplayName = Text(row["displayname"]),
                    DisplayValue = Text(row["displayvalue"]), ShowedName = Text(row["showedname"]) ?? Text(row["displayname"]),
                    ShowedValue = Text(row["showedvalue"]) ?? Text(row["displayvalue"]), Display = true, IsSystem = Number(row["issystem"]) != 0,
                    MustDisplay = Number(row["mustdisplay"]) != 0, Position = Number(row["position"]), ShowIndex = Number(row["showindex"])
                });
            }
            return items;
        }

        private static string Text(object value)
        {
            return value == null || value == DBNull.Value ? null : value.ToString();
        }

        private static int Number(object value)
        {
            return value == null || value == DBNull.Value ? 0 : Convert.ToInt32(value);
        }
    }
}
