// Stand-in for the platform's user's carried item of a report (Ufida.T.EAP.Report.DTO.ReportUserCarriedItemDTO).
using System;
using System.Collections;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;

namespace Ufida.T.EAP.Report.DTO
{
    [Serializable]
    public class ReportUserCarriedItemDTO : Ufida.T.EAP.Domains.DTO
    {
    }
}
