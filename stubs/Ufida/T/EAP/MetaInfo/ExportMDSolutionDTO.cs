// Stand-in for the platform's metadata registration solution (Ufida.T.EAP.MetaInfo.ExportMDSolutionDTO).
using System;
using System.Collections;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;

namespace Ufida.T.EAP.MetaInfo
{
    [Serializable]
    public class ExportMDSolutionDTO : Ufida.T.EAP.Domains.DTO
    {
    }
}
