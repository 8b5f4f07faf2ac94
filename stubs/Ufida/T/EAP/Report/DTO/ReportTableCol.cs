// Stand-in for the platform's report column (Ufida.T.EAP.Report.DTO.ReportTableCol).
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
    public class ReportTableCol : Ufida.T.EAP.Domains.DTO
    {
        public string BundleField { get; set; }
        public bool Isbundle { get; set; }
        public string SelectFieldName { get; set; }
        public string FieldName { get; set; }
        public object Ideap_reportsolution { get; set; }
        public string Title { get; set; }
        public string OriginalTitle { get; set; }
        public bool CanDisplay { get; set; }
        public bool Display { get; set; }
        public bool MustDisplay { get; set; }
        public bool FixedHeader { get; set; }
        public bool IsHeader { get; set; }
        public string Format { get; set; }
        public string OutputValue { get; set; }
        public string GroupOutputValue { get; set; }
        public string FootOutputValue { get; set; }
        public string Style { get; set; }
        public int DataType { get; set; }
        public int CanSum { get; set; }
        public bool TotalSum { get; set; }
        public bool UserSort { get; set; }
        public int SqlSort { get; set; }
        public int Width { get; set; }
        public int ShowIndex { get; set; }
        public object Idparent { get; set; }
        public bool HideZeroValue { get; set; }
        public bool IsShowChart { get; set; }
    }
}
