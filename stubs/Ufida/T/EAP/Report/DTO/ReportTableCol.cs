// Stand-in for the platform's report column (Ufida.T.EAP.Report.DTO.ReportTableCol).
using System;
using System.Collections;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;

namespace Ufida.T.EAP.Report.DTO
{
    [Serializable]
    public class ReportTableCol : Ufida.T.EAP.Domains.DTO
    {
    }
}
