// Stand-in for the platform's entity related to a report (Ufida.T.EAP.Report.DTO.ReportRelationEntityDTO).
using System;
using System.Collections;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;

namespace Ufida.T.EAP.Report.DTO
{
    [Serializable]
    public class ReportRelationEntityDTO : Ufida.T.EAP.Domains.DTO
    {
    }
}
