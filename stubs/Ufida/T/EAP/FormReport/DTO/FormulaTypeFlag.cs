// Stand-in for the form-report enum of formula kinds (Ufida.T.EAP.FormReport.DTO.FormulaTypeFlag), the members the parts name.
namespace Ufida.T.EAP.FormReport.DTO
{
    public enum FormulaTypeFlag
    {
        FlagCellData,
        FlagKeyWordsData,
        FlaegAssistFormula,
        FlagAggregationFormula,
        FlagSumFormula,
        Date,
        GetReportData,
        AssistFormula,
        Keyword,
        ReportData
    }
}
