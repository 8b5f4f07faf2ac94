// Stand-in for the platform archives' field of a barcode scheme (Ufida.T.AA.DTO.InvBarCodeInfo): one part of the code and how the
// print dialog shows it.
using System;

namespace Ufida.T.AA.DTO
{
    [Serializable]
    public class InvBarCodeInfo
    {
        public string SolutionID { get; set; }
        public string Name { get; set; }
        public string Title { get; set; }
        public string VFieldName { get; set; }
        public string FieldType { get; set; }
        public string ControlType { get; set; }
        public Ufida.T.EAP.Domains.EnumItem FormatType { get; set; }
        public Ufida.T.EAP.Domains.EnumItem CodingType { get; set; }
        public Ufida.T.EAP.Domains.EnumItem BarCodeType { get; set; }
        public string SolutionName { get; set; }
        public string SolutionCode { get; set; }
        public string EnumName { get; set; }
        public string RefDTOName { get; set; }
        public string RefDataSource { get; set; }
        public string RefShowField { get; set; }
        public bool Visible { get; set; }
    }
}
