// Stand-in for the platform's carried item of a report solution (Ufida.T.EAP.Report.DTO.CarriedItemInfo).
using System;
using System.Collections;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;

namespace Ufida.T.EAP.Report.DTO
{
    [Serializable]
    public class CarriedItemInfo : Ufida.T.EAP.Domains.DTO
    {
    }
}
