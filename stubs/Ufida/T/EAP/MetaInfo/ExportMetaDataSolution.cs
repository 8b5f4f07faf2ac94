// Stand-in for the platform's metadata export solution (Ufida.T.EAP.MetaInfo.ExportMetaDataSolution).
using System;
using System.Collections;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;

namespace Ufida.T.EAP.MetaInfo
{
    [Serializable]
    public class ExportMetaDataSolution : Ufida.T.EAP.Domains.DTO
    {
    }
}
