// Stand-in for the platform's report template (Ufida.T.EAP.Report.DTO.ReportTemplate).
using System;
using System.Collections;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;

namespace Ufida.T.EAP.Report.DTO
{
    [Serializable]
    public class ReportTemplate : Ufida.T.EAP.Domains.DTO
    {
    }
}
