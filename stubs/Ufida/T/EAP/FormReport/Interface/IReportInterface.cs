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
        List<ReportBasicDTO> GetReportBasicByTemplateID(Guid templateId);
        List<ReportBasicDTO> GetReportBasicByTypeID(Guid typeId);
        List<ReportBasicDTO> GetReportBasicByTypeID(Guid typeId, int page, int pageSize, out int pageCount, ReportSubSysDTO subSys);
        List<ReportBasicDTO> GetReportBasicBySubSys(ReportSubSysDTO subSys);
        List<ReportBasicDTO> GetReportBasicByIds(string[] reportIds);
        Dictionary<int, System.Data.DataTable> SumReportData(string[] reportIds);
        bool DelReportByID(Guid reportId);
        ReportFormatDTO GetReportFormatByID(Guid reportId);
        List<ReportDataDTO> GetReportDataByID(Guid reportId);
        /// <summary>A cell of another report, found by its code and company code (and by year, month and cell for a template's code).</summary>
        string GetReportDataByCode(string reportCode, string comCode);
        string GetReportDataByTemplateCode(string reportCode, string year, string month, string cell, string comCode);
        /// <summary>The messages of the report's check formulas that fail.</summary>
        List<string> CheckReportData(Guid reportId);
    }
}
