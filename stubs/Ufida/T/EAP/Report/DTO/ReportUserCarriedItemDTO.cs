// Stand-in for the platform's user's carried item of a report (Ufida.T.EAP.Report.DTO.ReportUserCarriedItemDTO).
using System;
using System.Collections;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.EAP.SystemObject;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.Privilege.DTO;
using Ufida.T.SM.MessageCenter.DTO;

namespace Ufida.T.EAP.Report.DTO
{
    [Serializable]
    public class ReportUserCarriedItemDTO : Ufida.T.EAP.Domains.DTO
    {
        public object CarriedItemID { get; set; }
        public bool Display { get; set; }
        public string DisplayName { get; set; }
        public string DisplayValue { get; set; }
        public int NameAlign { get; set; }
        public int ShowIndex { get; set; }
        public object SolutionID { get; set; }
    }
}
