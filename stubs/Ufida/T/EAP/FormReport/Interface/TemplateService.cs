// Stand-in for the form-report template service (implements Ufida.T.EAP.FormReport.Interface.ITemplateInterface): a template's basic
// row (eap_reporttemplatebasic), its sheets (eap_reporttemplatemodel), its Cell file (eap_reporttemplateformat), the cell formulas of
// each sheet (eap_reporttemplateformulas) and its check formulas (eap_reportformulacheck). A deleted template is kept, marked, until
// it is restored.
using System;
using System.Collections.Generic;
using Ufida.T.EAP.FormReport.DTO;
using static Ufida.T.EAP.FormReport.Interface.FormReportStore;

namespace Ufida.T.EAP.FormReport.Interface
{
    public class TemplateService : ITemplateInterface
    {
        private const string Kept = "select * from eap_reporttemplatebasic where isdeleted = 0";
        private const string Order = " order by code, templatename";
        private const string OfTemplate = " where lower(templateid) = @p0";

        public List<ReportTemplateBasicDTO> GetTemplateBasicByTable(ReportSubSysDTO subSys)
        {
            return GetTemplateBasicBySubSys(subSys);
        }

        public ReportTemplateBasicDTO GetTemplateBasicByID(Guid templateId)
        {
            return First<ReportTemplateBasicDTO>("select * from eap_reporttemplatebasic" + OfTemplate, templateId.ToString());
        }

        /// <summary>The templates of the type (the type belongs to a subsystem already).</summary>
        public List<ReportTemplateBasicDTO> GetTemplateBasicByTypeID(ReportSubSysDTO subSys, Guid typeId)
        {
            return Rows<ReportTemplateBasicDTO>(Kept + " and lower(typeid) = @p0" + Order, typeId.ToString());
        }

        public List<ReportTemplateBasicDTO> GetTemplateBasicBySubSys(ReportSubSysDTO subSys)
        {
            return Rows<ReportTemplateBasicDTO>(Kept + " and lower(subsysid) = lower(@p0)" + Order, subSys.ToString());
        }

        public List<ReportTemplateBasicDTO> GetAllTemplateBasic()
        {
            return Rows<ReportTemplateBasicDTO>(Kept + Order);
        }

        public bool ImportTemplate(ReportTemplateBasicDTO basic, List<ReportTemplateModelDTO> models, ReportTemplateFormatDTO format, TemplateFlagDTO flag)
        {
            basic.TemplateFlag = flag;
            Insert("eap_reporttemplatebasic", basic);
            models.ForEach(m => Insert("eap_reporttemplatemodel", m));
            Insert("eap_reporttemplateformat", format);
            return true;
        }

        /// <summary>Keeps the formulas of each sheet (those the sheet had before are replaced).</summary>
        public bool CreateTemplateFormulas(List<ReportTemplateFormulasDTO> formulas)
        {
            foreach (ReportTemplateFormulasDTO formula in formulas)
            {
                Exec("delete from eap_reporttemplateformulas where lower(templateid) = lower(@p0) and sheet = @p1", formula.TemplateID, formula.Sheet);
                Insert("eap_reporttemplateformulas", formula);
            }
            return true;
        }

        public bool UpdateTemplate(ReportTemplateBasicDTO basic, ReportTemplateFormatDTO format, List<ReportTemplateFormulasDTO> formulas, List<ReportTemplateModelDTO> models)
        {
            string id = basic.TemplateID.ToLower();
            foreach (string table in new[] { "eap_reporttemplatebasic", "eap_reporttemplatemodel", "eap_reporttemplateformat" })
                Exec("delete from " + table + OfTemplate, id);
            return ImportTemplate(basic, models, format, basic.TemplateFlag) && CreateTemplateFormulas(formulas);
        }

        public bool DelTemplate(Guid templateId)
        {
            return Exec("update eap_reporttemplatebasic set isdeleted = 1" + OfTemplate + " and isdeleted = 0", templateId.ToString()) > 0;
        }

        /// <summary>Brings back the deleted templates of the list (ids between ';').</summary>
        public bool RestoreTemplate(string templateIds)
        {
            return Exec("update eap_reporttemplatebasic set isdeleted = 0 where lower(templateid) = any(@p0) and isdeleted = 1", (object)Ids(templateIds)) > 0;
        }

        public List<ReportTemplateModelDTO> GetTemplateModelByID(Guid templateId)
        {
            return Rows<ReportTemplateModelDTO>("select * from eap_reporttemplatemodel" + OfTemplate + " order by sheet", templateId.ToString());
        }

        public ReportTemplateFormatDTO GetTemplateFormatByID(Guid templateId)
        {
            return First<ReportTemplateFormatDTO>("select * from eap_reporttemplateformat" + OfTemplate, templateId.ToString());
        }

        public List<ReportTemplateFormulasDTO> GetTemplateFormulasByID(Guid templateId)
        {
            return Rows<ReportTemplateFormulasDTO>("select * from eap_reporttemplateformulas" + OfTemplate + " order by sheet", templateId.ToString());
        }

        public List<ReportFormulaCheckDTO> GetReportCheckFormula(Guid templateId)
        {
            return Rows<ReportFormulaCheckDTO>("select * from eap_reportformulacheck" + OfTemplate, templateId.ToString());
        }
    }
}
