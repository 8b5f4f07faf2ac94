// Stand-in for the platform's report metadata service (Ufida.T.EAP.Report.Interface.IReportService).
using System;
using System.Collections;
using System.Collections.Generic;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.EAP.SystemObject;
using Ufida.T.EAP.Report.DTO;
using Ufida.T.EAP.QueryExt.DTO;
using Ufida.T.EAP.Privilege.DTO;
using Ufida.T.SM.MessageCenter.DTO;

namespace Ufida.T.EAP.Report.Interface
{
    public interface IReportService
    {
        void DeleteReportTableCol(string colId);
        System.Collections.IList GetReportFields(string reportTemplateId);
        ReportRelationEntityDTO GetReportMainEntity(string reportName);
        string GetReportRelationEntityDTOName(string reportName, string entityName);
        ReportSolution GetReportSolution(string solutionId);
        ReportTableCol GetTableColById(string colId);
        public void EditReportSolution(Ufida.T.EAP.ReportModel.ReportSolution solution);
        public void AddCustomerTableCols(string reportName, bool isSystem, object userId, System.Collections.Generic.IList<Ufida.T.EAP.Report.DTO.ReportTableCol> cols, bool isDefault);
        public void DeleteCustomerTableColsByWhere(string reportName, bool isSystem, object userId, string where);
        void DeleteReportMeta(string reportName);
        void DeleteReportRelationEntity(string reportName);
        ReportSolution GetDefaultReportSolution(string templateId);
        Ufida.T.EAP.Data.UFTable GetReportTemplate(string selectFields, string whereSql);
        System.Collections.Generic.IList<Ufida.T.EAP.Report.DTO.ReportTableCol> GetOnlyReportTableColsByName(string reportName, object userId, bool isSystem);
    }
}
