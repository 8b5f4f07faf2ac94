// Stand-in for the platform's property of an entity definition (Ufida.T.EAP.MetaInfo.DTOPropertyDTO).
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
    public class DTOPropertyDTO : Ufida.T.EAP.Domains.DTO
    {
        public System.DateTime? CreatedTime { get; set; }
        public int Custom_use { get; set; }
        public bool Precision { get; set; }
        public int Custom_public { get; set; }
        public string DefaultValue { get; set; }
        public int DefineLevel { get; set; }
        public EnumItem DefineLevelEmu { get; set; }
        public string DtoClassName { get; set; }
        public int FieldLength { get; set; }
        public string FieldName { get; set; }
        public string FromProperty { get; set; }
        public object IdDTO { get; set; }
        public object IdEnum { get; set; }
        public object IdToDTO { get; set; }
        public bool NotNull { get; set; }
        public string RelationType { get; set; }
        public int SortNo { get; set; }
        public bool SupportMutiLanguage { get; set; }
        public string Title { get; set; }
        public DTOObjDTO ToDTO { get; set; }
        public string ToProperty { get; set; }
        public string Type { get; set; }
        public EnumItem Typeemu { get; set; }
        public bool Uniquely { get; set; }
        public Eap_EnumDTO EnumDTO { get; set; }
    }
}
