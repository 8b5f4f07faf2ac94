// Stand-in for the platform's context of the designer's function wizard (Ufida.T.EAP.MetaInfo.ParamContext).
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
    public class ParamContext : Ufida.T.EAP.Domains.DTO
    {
        public string CopyOriginalLeftClassArchDtoName { get; set; }
        public string DefinePageUrl { get; set; }
        public string ReportName { get; set; }
        public EnumItem ReportType { get; set; }
        public EnumItem ArchType { get; set; }
        public string CopyOriginal { get; set; }
        public string CopyOriginalLeftClassEntityCode { get; set; }
        public MenuInfoDTO CopyOriginalLeftClassMenuDto { get; set; }
        public string CopyOriginalListRelaField { get; set; }
        public MenuInfoDTO CopyOriginalMenuDto { get; set; }
        public string CopyOriginalTreeParentField { get; set; }
        public DTOObjDTO Dtoobjdto { get; set; }
        public Hashtable DynamicPropertys { get; set; } = new Hashtable();
        public string EntityCode { get; set; }
        public string FirstDetailDtoName { get; set; }
        public string LeftClassArchDtoName { get; set; }
        public string LeftClassArchWithBtn { get; set; }
        public string LeftClassEntityCode { get; set; }
        public MenuInfoDTO LeftClassMenuDto { get; set; }
        public string ListRelaField { get; set; }
        public ExportMDSolutionDTO MDSolutionDTO { get; set; }
        public EnumItem MenuType { get; set; }
        public MenuInfoDTO Menudto { get; set; }
        public string ModuleCode { get; set; }
        public MenuInfoDTO SourceMenuDto { get; set; }
        public VoucherInfo SourceVoucherInfo { get; set; }
        public string TreeParentField { get; set; }
        public EnumItem VoucherType { get; set; }
    }
}
