// Stand-in for the platform's tab of a voucher (Ufida.T.EAP.SystemObject.TabInfo).
using System;
using System.Collections;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;

namespace Ufida.T.EAP.SystemObject
{
    [Serializable]
    public class TabInfo : Ufida.T.EAP.Domains.DTO
    {
    }
}
