// Stand-in for the platform's record of a function made by the designer's wizard (Ufida.T.EAP.MetaInfo.CreateNewDTO).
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
    public class CreateNewDTO : Ufida.T.EAP.Domains.DTO
    {
        public string ArchCopyFrom { get; set; }
        public Ufida.T.EAP.Domains.EnumItem ArchType { get; set; }
        public string DefinePage { get; set; }
        public string EntityCode { get; set; }
        public object IdEAP_Menu { get; set; }
        public bool IsArchiveCode { get; set; }
        public bool IsArchiveDesign { get; set; }
        public bool IsAudit { get; set; }
        public bool IsDataAuth { get; set; }
        public bool IsDefine { get; set; }
        public bool IsFieldAuth { get; set; }
        public bool IsFunctionAuth { get; set; }
        public bool IsMessage { get; set; }
        public bool IsPrint { get; set; }
        public bool IsPrintTemplate { get; set; }
        public bool IsSearch { get; set; }
        public bool IsToolBar { get; set; }
        public bool IsVoucherCode { get; set; }
        public bool IsVoucherDesign { get; set; }
        public string LeftCopyFrom { get; set; }
        public string LeftEntityCode { get; set; }
        public string MenuCode { get; set; }
        public MenuInfoDTO MenuInfo { get; set; }
        public string MenuTitle { get; set; }
        public Ufida.T.EAP.Domains.EnumItem MenuType { get; set; }
        public string ReportCopyFrom { get; set; }
        public string ReportName { get; set; }
        public Ufida.T.EAP.Domains.EnumItem ReportType { get; set; }
        public string VoucherCopyFrom { get; set; }
        public Ufida.T.EAP.Domains.EnumItem VoucherType { get; set; }
    }
}
