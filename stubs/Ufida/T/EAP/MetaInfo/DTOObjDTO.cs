// Stand-in for the platform's entity (DTO) definition (Ufida.T.EAP.MetaInfo.DTOObjDTO).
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
    public class DTOObjDTO : Ufida.T.EAP.Domains.DTO
    {
        public string ClassName { get; set; }
        public string CodeField { get; set; }
        public IList<DTOPropertyDTO> DTOPropertyDTOs { get; set; } = new List<DTOPropertyDTO>();
        public object IDPackage { get; set; }
        public string NameField { get; set; }
        public DTOPackageDTO Package { get; set; }
        public int TFlag { get; set; }
        public string TableName { get; set; }
        public string Title { get; set; }
    }
}
