// Stand-in for the platform's context of report generation from a DTO (Ufida.T.EAP.Report.DTO.GenerateReportDataByDTONameContext).
using System;
using System.Collections;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;

namespace Ufida.T.EAP.Report.DTO
{
    [Serializable]
    public class GenerateReportDataByDTONameContext
    {
    }
}
