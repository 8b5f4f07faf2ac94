// Stand-in for the platform's list column of a column-set solution (Ufida.T.EAP.MetaInfo.ColumnSetDTO).
using System;
using System.Collections;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;

namespace Ufida.T.EAP.MetaInfo
{
    [Serializable]
    public class ColumnSetDTO : Ufida.T.EAP.Domains.DTO
    {
    }
}
