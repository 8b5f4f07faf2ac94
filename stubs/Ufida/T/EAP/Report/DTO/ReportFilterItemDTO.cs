// Stand-in for the platform's filter item of a report solution (Ufida.T.EAP.Report.DTO.ReportFilterItemDTO).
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
    public class ReportFilterItemDTO : Ufida.T.EAP.Domains.DTO
    {
        public bool Display { get; set; }
        public string DisplayName { get; set; }
        public string FieldName { get; set; }
        public bool IsSystem { get; set; }
        public int ItemType { get; set; }
        public bool MustDisplay { get; set; }
        public string SearchName { get; set; }
        public SearchInfo SearchInfo { get; set; }
        public object Ideap_reportsolution { get; set; }
    }
}
