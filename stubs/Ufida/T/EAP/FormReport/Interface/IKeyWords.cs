// Stand-in for the form-report keyword service interface (Ufida.T.EAP.FormReport.Interface.IKeyWords).
using System.Collections.Generic;
using Ufida.T.EAP.FormReport.DTO;

namespace Ufida.T.EAP.FormReport.Interface
{
    public interface IKeyWords
    {
        bool CreateTemplateKeyWords(List<ReportKeyWordsDataDTO> keyWords);

        List<ReportKeyWordsDTO> GetAllKeyWords();

        List<ReportKeyWordsDataDTO> GetTemplateKeyWords(System.Guid templateId);

        /// <summary>The keyword values of every report (ID: the report's id).</summary>
        List<ReportKeyWordsDataDTO> GetAllReportKeyValue();
        List<ReportKeyWordsDataDTO> GetReportKeyValue(System.Guid reportId);
        void DelReportKeyWords(System.Guid reportId);
        bool CreateReportKeyValue(List<ReportKeyWordsDataDTO> keyWords);
    }
}
