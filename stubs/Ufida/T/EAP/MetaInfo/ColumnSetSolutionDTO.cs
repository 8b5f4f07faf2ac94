// Stand-in for the platform's column-set solution (list column layout) (Ufida.T.EAP.MetaInfo.ColumnSetSolutionDTO).
using System;
using System.Collections;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.SystemObject;
using Ufida.T.EAP.Report.DTO;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.Privilege.DTO;
using Ufida.T.SM.MessageCenter.DTO;

namespace Ufida.T.EAP.MetaInfo
{
    [Serializable]
    public class ColumnSetSolutionDTO : Ufida.T.EAP.Domains.DTO
    {
        public string ClassFullName { get; set; }
        public List<ColumnSetDTO> ColumnSetDTOs { get; set; } = new List<ColumnSetDTO>();
        public string DtoName { get; set; }
        public int TFlag { get; set; }
        public string Title { get; set; }
    }
}
