// Stand-in for the platform's user enumeration with its items (Ufida.T.EAP.Domains.EnumObj).
using System;
using System.Collections;
using System.Collections.Generic;

namespace Ufida.T.EAP.Domains
{
    [Serializable]
    public class EnumObj : Ufida.T.EAP.Domains.DTO
    {
    }
}
