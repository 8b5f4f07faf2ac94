// Stand-in for the platform's view module (Ufida.T.EAP.MetaInfo.ViewModuleDTO).
using System;
using System.Collections;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;

namespace Ufida.T.EAP.MetaInfo
{
    [Serializable]
    public class ViewModuleDTO : Ufida.T.EAP.Domains.DTO
    {
    }
}
