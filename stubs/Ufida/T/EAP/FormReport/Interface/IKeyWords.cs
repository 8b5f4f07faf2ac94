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
    }
}
