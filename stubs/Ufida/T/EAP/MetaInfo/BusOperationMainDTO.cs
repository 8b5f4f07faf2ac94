// Stand-in for the platform's toolbar of a menu and view type (Ufida.T.EAP.MetaInfo.BusOperationMainDTO).
using System;
using System.Collections;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;

namespace Ufida.T.EAP.MetaInfo
{
    [Serializable]
    public class BusOperationMainDTO : Ufida.T.EAP.Domains.DTO
    {
    }
}
