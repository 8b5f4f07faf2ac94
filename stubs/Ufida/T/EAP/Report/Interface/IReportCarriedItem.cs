// Stand-in for the platform's report carried-item service (Ufida.T.EAP.Report.Interface.IReportCarriedItem): the header/footer items a user shows.
using System.Collections.Generic;
using Ufida.T.EAP.Report.DTO;

namespace Ufida.T.EAP.Report.Interface
{
    public interface IReportCarriedItem
    {
        void SetDefinedCarriedItemIsSystem(string reportName, string itemKey, bool isSystem);
        IList<CarriedItemInfo> GetShowedDefinedCarriedItems(string reportName, object userId);
    }
}
