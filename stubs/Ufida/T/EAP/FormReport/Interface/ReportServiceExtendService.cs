// Stand-in implementation of the form-report service extension registry (IReportServiceExtend): the rows of eap_reportserviceextend
// (extendtype, filename).
using System;
using System.Collections.Generic;
using System.Data;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.FormReport.DTO;

namespace Ufida.T.EAP.FormReport.Interface
{
    public class ReportServiceExtendService : IReportServiceExtend
    {
        public List<ReportServiceExtendDTO> GetByReportServiceExtendType(int extendType)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("extendtype", extendType);
            var list = new List<ReportServiceExtendDTO>();
            foreach (DataRow row in session.findDataTable("select extendtype, filename from eap_reportserviceextend where extendtype = @extendtype").Rows)
                list.Add(new ReportServiceExtendDTO { ExtendType = Convert.ToInt32(row["extendtype"]), FileName = row["filename"] as string });
            return list;
        }
    }
}
