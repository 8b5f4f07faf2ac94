// Stand-in for the platform's report solution (Ufida.T.EAP.Report.DTO.ReportSolution).
using System;
using System.Collections;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;

namespace Ufida.T.EAP.Report.DTO
{
    [Serializable]
    public class ReportSolution : Ufida.T.EAP.Domains.DTO
    {
    }
}
