// Stand-in for the platform's runtime DTO dictionary entry (Ufida.T.EAP.Domains.DTOInfo).
using System;
using System.Collections;
using System.Collections.Generic;

namespace Ufida.T.EAP.Domains
{
    [Serializable]
    public class DTOInfo : Ufida.T.EAP.Domains.DTO
    {
    }
}
