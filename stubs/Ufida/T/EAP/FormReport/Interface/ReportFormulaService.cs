// Stand-in for the platform's form-report function catalog services (implements IReportFormula, IReportFormulaType and
// IReportFormulaExtend of Ufida.T.EAP.FormReport.Interface): the functions, their categories (by subsystem) and the extensions
// are rows of eap_reportformula, eap_reportformulatype and eap_reportformulaextend.
using System;
using System.Collections.Generic;
using System.Linq;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Domains;
using Ufida.T.EAP.FormReport.DTO;

namespace Ufida.T.EAP.FormReport.Interface
{
    public class ReportFormulaService : IReportFormula, IReportFormulaType, IReportFormulaExtend
    {
        public List<ReportFormulaDTO> GetAllFormula()
        {
            return Find<ReportFormulaDTO>("1=1 order by showindex");
        }

        public ReportFormulaDTO GetFormulaByID(Guid formulaId)
        {
            return Find<ReportFormulaDTO>("lower(formulaid) = '" + formulaId.ToString().ToLower() + "'").FirstOrDefault();
        }

        public List<ReportFormulaTypeDTO> GetFormulaTypeBySubSysID(ReportSubSysDTO subSys)
        {
            return Find<ReportFormulaTypeDTO>("subsysid = " + (int)subSys + " order by typelevel, typeid");
        }

        public List<ReportFormulaTypeDTO> GetFormulaTypeOnlyBySubSysID(ReportSubSysDTO subSys)
        {
            return GetFormulaTypeBySubSysID(subSys);
        }

        public ReportFormulaTypeDTO GetFormulaTypeByID(Guid typeId)
        {
            return Find<ReportFormulaTypeDTO>("lower(typeid) = '" + typeId.ToString().ToLower() + "'").FirstOrDefault();
        }

        public List<ReportFormulaTypeDTO> GetAllFormulaType()
        {
            return Find<ReportFormulaTypeDTO>("1=1 order by typelevel, typeid");
        }

        public List<ReportFormulaExtendDTO> GetFormulaExtendBySubSys(ReportSubSysDTO subSys)
        {
            return Find<ReportFormulaExtendDTO>("subsysid = " + (int)subSys);
        }

        private static List<T> Find<T>(string where) where T : Ufida.T.EAP.Domains.DTO, new()
        {
            return new NewDTOPersister().Search(new T(), new OqlCommand { WhereOql = where }).Cast<T>().ToList();
        }

        public List<ReportFormulaDTO> GetFormulaByKey(string nameOrTitle)
        {
            string key = (nameOrTitle ?? "").ToLower().Replace("'", "''");
            return Find<ReportFormulaDTO>("lower(formulaname) like '%" + key + "%' or lower(formulatitle) like '%" + key + "%' order by showindex");
        }

        public List<ReportFormulaDTO> GetFormulaByTypeID(Guid typeId)
        {
            return Find<ReportFormulaDTO>("lower(typeid) = '" + typeId.ToString().ToLower() + "' order by showindex");
        }
    }
}
