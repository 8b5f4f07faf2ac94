// Stand-in for the platform's voucher head field (label control) (Ufida.T.EAP.SystemObject.LabelControlInfo).
using System;
using System.Collections;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;

namespace Ufida.T.EAP.SystemObject
{
    [Serializable]
    public class LabelControlInfo : Ufida.T.EAP.Domains.DTO
    {
    }
}
