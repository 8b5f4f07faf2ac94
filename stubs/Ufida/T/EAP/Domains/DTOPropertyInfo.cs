// Stand-in for the platform's runtime DTO dictionary property (Ufida.T.EAP.Domains.DTOPropertyInfo).
using System;
using System.Collections;
using System.Collections.Generic;

namespace Ufida.T.EAP.Domains
{
    [Serializable]
    public class DTOPropertyInfo : Ufida.T.EAP.Domains.DTO
    {
    }
}
