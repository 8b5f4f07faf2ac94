// Stand-in for the platform's entity related to a report (Ufida.T.EAP.Report.DTO.ReportRelationEntityDTO).
using System;
using System.Collections;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.EAP.SystemObject;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.Privilege.DTO;
using Ufida.T.SM.MessageCenter.DTO;

namespace Ufida.T.EAP.Report.DTO
{
    [Serializable]
    public class ReportRelationEntityDTO : Ufida.T.EAP.Domains.DTO
    {
    }
}
