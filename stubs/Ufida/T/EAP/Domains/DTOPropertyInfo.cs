// Stand-in for the platform's runtime DTO dictionary property (Ufida.T.EAP.Domains.DTOPropertyInfo).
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
    public class DTOPropertyInfo : Ufida.T.EAP.Domains.DTO
    {
        public DefineLevel DefineLevel { get; set; }
        public string FieldName { get; set; }
        public string Id { get; set; }
        public object IdDto { get; set; }
        public bool NotNull { get; set; }
        public bool SupportMutiLanguage { get; set; }
        public string Title { get; set; }
        public FieldType Type { get; set; }
    }
}
