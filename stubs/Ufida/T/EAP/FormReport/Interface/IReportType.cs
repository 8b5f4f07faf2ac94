// Stand-in for the form-report report type service (Ufida.T.EAP.FormReport.Interface.IReportType).
using System;
using System.Collections.Generic;
using Ufida.T.EAP.FormReport.DTO;

namespace Ufida.T.EAP.FormReport.Interface
{
    public interface IReportType
    {
        List<ReportTypeDTO> GetAllReportType();
        List<ReportTypeDTO> GetReportTypeBySubSysId(ReportSubSysDTO subSys);
        List<ReportTypeDTO> GetReportTypeByParentID(Guid parentId);
        ReportTypeDTO GetReportTypeByID(Guid id);
        bool DelReportType(Guid id);
    }
}
