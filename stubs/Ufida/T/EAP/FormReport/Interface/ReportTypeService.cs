// Stand-in implementation of the report type service (IReportType): the report-type tree is the rows of eap_reporttype (id, idparent,
// name, issystem, subsysid); a type with sub-types under it is not deleted.
using System;
using System.Collections.Generic;
using System.Data;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.FormReport.DTO;

namespace Ufida.T.EAP.FormReport.Interface
{
    public class ReportTypeService : IReportType
    {
        public List<ReportTypeDTO> GetAllReportType()
        {
            return Find("1=1", null);
        }

        public List<ReportTypeDTO> GetReportTypeBySubSysId(ReportSubSysDTO subSys)
        {
            return Find("subsysid = @value", (int)subSys);
        }

        public List<ReportTypeDTO> GetReportTypeByParentID(Guid parentId)
        {
            return Find("idparent = @value", parentId.ToString());
        }

        public ReportTypeDTO GetReportTypeByID(Guid id)
        {
            List<ReportTypeDTO> types = Find("id = @value", id.ToString());
            return types.Count == 0 ? null : types[0];
        }

        public bool DelReportType(Guid id)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("@id", id.ToString());
            return session.executeNonQuery("delete from eap_reporttype where id = @id and not exists (select 1 from eap_reporttype where idparent = @id)") > 0;
        }

        private static List<ReportTypeDTO> Find(string where, object value)
        {
            DBSession session = DBSessionFactory.getDBSession();
            if (value != null)
                session.addParamenter("@value", value);
            var types = new List<ReportTypeDTO>();
            foreach (DataRow row in session.findDataTable("select id, idparent, name, issystem, subsysid from eap_reporttype where " + where + " order by id").Rows)
                types.Add(new ReportTypeDTO { ID = row["id"], ParentID = row["idparent"] as string, TypeName = row["name"] as string, IsSystem = Convert.ToInt32(row["issystem"]), SubSysId = ((ReportSubSysDTO)Convert.ToInt32(row["subsysid"])).ToString() });
            List<ReportTypeDTO> all = where == "1=1" ? types : Find("1=1", null);
            foreach (ReportTypeDTO type in types)
            {
                type.HasChild = all.Exists(t => t.ParentID == type.TypeID) ? 1 : 0;
                for (ReportTypeDTO parent = type; parent != null && !string.IsNullOrEmpty(parent.ParentID) && type.TypeLevel < all.Count; type.TypeLevel++)
                    parent = all.Find(t => t.TypeID == parent.ParentID);
                type.NumbID = all.IndexOf(all.Find(t => t.TypeID == type.TypeID));
            }
            return types;
        }
    }
}
