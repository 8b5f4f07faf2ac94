// Stand-in for the platform's toolbar operation (Ufida.T.EAP.MetaInfo.BusOperationDTO).
using System;
using System.Collections;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;

namespace Ufida.T.EAP.MetaInfo
{
    [Serializable]
    public class BusOperationDTO : Ufida.T.EAP.Domains.DTO
    {
    }
}
