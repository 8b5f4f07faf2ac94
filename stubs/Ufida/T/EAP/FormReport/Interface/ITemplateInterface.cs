// Stand-in for the form-report template service interface (Ufida.T.EAP.FormReport.Interface.ITemplateInterface).
using System;
using System.Collections.Generic;
using Ufida.T.EAP.FormReport.DTO;

namespace Ufida.T.EAP.FormReport.Interface
{
    public interface ITemplateInterface
    {
        List<ReportTemplateBasicDTO> GetTemplateBasicByTable(ReportSubSysDTO subSys);
        ReportTemplateBasicDTO GetTemplateBasicByID(Guid templateId);
        List<ReportTemplateBasicDTO> GetTemplateBasicByTypeID(ReportSubSysDTO subSys, Guid typeId);
        bool ImportTemplate(ReportTemplateBasicDTO basic, List<ReportTemplateModelDTO> models, ReportTemplateFormatDTO format, TemplateFlagDTO flag);
        bool CreateTemplateFormulas(List<ReportTemplateFormulasDTO> formulas);
        bool RestoreTemplate(string templateIds);
        List<ReportTemplateModelDTO> GetTemplateModelByID(Guid templateId);
        ReportTemplateFormatDTO GetTemplateFormatByID(Guid templateId);
        List<ReportTemplateBasicDTO> GetTemplateBasicBySubSys(ReportSubSysDTO subSys);
        List<ReportTemplateBasicDTO> GetAllTemplateBasic();
        bool DelTemplate(Guid templateId);
        List<ReportTemplateFormulasDTO> GetTemplateFormulasByID(Guid templateId);
        List<ReportFormulaCheckDTO> GetReportCheckFormula(Guid templateId);
        bool UpdateTemplate(ReportTemplateBasicDTO basic, ReportTemplateFormatDTO format, List<ReportTemplateFormulasDTO> formulas, List<ReportTemplateModelDTO> models);
    }
}
