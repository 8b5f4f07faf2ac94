// Stand-in for the form-report report service interface (Ufida.T.EAP.FormReport.Interface.IReportInterface): the reports made from templates.
using System;
using System.Collections.Generic;
using Ufida.T.EAP.FormReport.DTO;

namespace Ufida.T.EAP.FormReport.Interface
{
    public interface IReportInterface
    {
        bool HasSameReport(string templateId, List<ReportKeyWordsDataDTO> keyList);
        string CreateKeyQuery(Dictionary<string, ReportKeyWordsDataDTO> keyList);
        List<ReportBasicDTO> GetReportBasicByWhere(string reportFilter, string keyWhere, ReportSubSysDTO subSys);
        ReportBasicDTO GetReportBasicByID(Guid reportId);
        bool CreateReport(ReportBasicDTO basic, ReportFormatDTO format, List<ReportDataDTO> dataList, List<ReportKeyWordsDataDTO> keyList, ReportFlagDTO flag);
        bool UpdateReport(ReportBasicDTO basic, ReportFormatDTO format, List<ReportDataDTO> dataList, List<ReportKeyWordsDataDTO> keyList);
    }
}
