// Stand-in for the platform's record of a function made by the designer's wizard (Ufida.T.EAP.MetaInfo.CreateNewDTO).
using System;
using System.Collections;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;

namespace Ufida.T.EAP.MetaInfo
{
    [Serializable]
    public class CreateNewDTO : Ufida.T.EAP.Domains.DTO
    {
    }
}
