// Stand-in for the form-report enum Ufida.T.EAP.FormReport.DTO.ReportKeyWordsDataTypeDTO (the members the parts name).
namespace Ufida.T.EAP.FormReport.DTO
{
    public enum ReportKeyWordsDataTypeDTO
    {
        KeyVariable,
        Const,
        General,
        Report
    }
}
