// Stand-in for the platform's column-set solution (list column layout) (Ufida.T.EAP.MetaInfo.ColumnSetSolutionDTO).
using System;
using System.Collections;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;

namespace Ufida.T.EAP.MetaInfo
{
    [Serializable]
    public class ColumnSetSolutionDTO : Ufida.T.EAP.Domains.DTO
    {
    }
}
