// Stand-in for the platform's runtime DTO dictionary entry (Ufida.T.EAP.Domains.DTOInfo).
using System;
using System.Collections;
using System.Collections.Generic;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.EAP.SystemObject;
using Ufida.T.EAP.Report.DTO;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.Privilege.DTO;
using Ufida.T.SM.MessageCenter.DTO;

namespace Ufida.T.EAP.Domains
{
    [Serializable]
    public class DTOInfo : Ufida.T.EAP.Domains.DTO
    {
        public string ClassName { get; set; }
        public string Id { get; set; }
        public object IdPackage { get; set; }
        public List<DTOPropertyInfo> Properties { get; set; } = new List<DTOPropertyInfo>();
        public string TableName { get; set; }
        public string Title { get; set; }
        public DTOPropertyInfo FindPropertyByName(string name)
        {
            return Properties.Find(p => string.Equals(p.FieldName, name, System.StringComparison.OrdinalIgnoreCase));
        }
    }
}
