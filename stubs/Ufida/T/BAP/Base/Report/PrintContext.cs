// Stand-in for the platform's report print request (Ufida.T.BAP.Base.Report.PrintContext).
using System;
using System.Collections.Generic;
using Ufida.T.EAP.Report.DTO;

namespace Ufida.T.BAP.Base.Report
{
    [Serializable]
    public class PrintContext
    {
        public List<Ufida.T.EAP.Report.DTO.ReportDataItem> CarriedItems_User_Def { get; set; }
        public bool IsFilterPrint { get; set; }
        public IList<CarriedItemInfo> CarriedItems { get; set; }
    }
}
