// Stand-in implementation of the print template service: directories are rows of eap_printdir (one a voucher: name, title, menu code,
// module), templates rows of eap_printtemplate (vouchername, title, isdefault, isbackup, isselect, templatetype, ts).
using System.Collections.Generic;
using System.Data;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Print.DTO;

namespace Ufida.T.EAP.Print.Interface
{
    public class PrintService : IPrintService
    {
        public UFTable GetDirs()
        {
            return new UFTable(DBSessionFactory.getDBSession().findDataTable("select id, name, title from eap_printdir order by name"));
        }

        public UFTable GetDirs(string voucherName)
        {
            DBSession session = Session("@name", voucherName);
            return new UFTable(session.findDataTable("select id, name, title from eap_printdir where lower(name) = lower(@name)"));
        }

        public IList<PrintTemplateDTO> GetSelectTemplateList(string voucherName)
        {
            DBSession session = Session("@name", voucherName);
            var list = new List<PrintTemplateDTO>();
            foreach (DataRow row in session.findDataTable("select id, title, isdefault, isbackup, isselect, templatetype, ts from eap_printtemplate where lower(vouchername) = lower(@name) order by isbackup desc, title").Rows)
                list.Add(new PrintTemplateDTO { ID = row["id"], Title = row["title"] as string, IsDefault = (int)row["isdefault"] == 1, IsBackup = (int)row["isbackup"] == 1,
                    IsSelect = (int)row["isselect"] == 1, TemplateType = (int)row["templatetype"], Ts = row["ts"] as string });
            return list;
        }

        public void SetDefaultTemplateChangeSys(string templateId)
        {
            Session("@id", templateId).executeNonQuery("update eap_printtemplate set isdefault = case when id = @id then 1 else 0 end"
                + " where vouchername = (select vouchername from eap_printtemplate where id = @id)");
        }

        public void SetDefaultTemplate(string templateId)
        {
            SetDefaultTemplateChangeSys(templateId);
        }

        public void DeleteTemplate(string templateId, string voucherName)
        {
            Session("@id", templateId).executeNonQuery("delete from eap_printtemplate where id = @id");
        }

        public bool HasTheTemplateByTitle(string voucherName, string title)
        {
            DBSession session = Session("@name", voucherName);
            session.addParamenter("@title", title);
            return session.getCount("eap_printtemplate", "lower(vouchername) = lower(@name) and title = @title") > 0;
        }

        public void UpdateTemplateTitle(string templateId, string title)
        {
            DBSession session = Session("@id", templateId);
            session.addParamenter("@title", title);
            session.executeNonQuery("update eap_printtemplate set title = @title where id = @id");
        }

        public string GetMenuCodeByVoucherName(string voucherName)
        {
            return Session("@name", voucherName).findValue("select menucode from eap_printdir where lower(name) = lower(@name)") as string;
        }

        public string GetModuleNameByVoucherName(string voucherName)
        {
            return Session("@name", voucherName).findValue("select modulename from eap_printdir where lower(name) = lower(@name)") as string;
        }

        public string GetVoucherNameByTemplateID(string templateId)
        {
            return Session("@id", templateId).findValue("select vouchername from eap_printtemplate where id = @id") as string;
        }

        public PrintTemplateDTO GetPrintTemplateInfoByID(string templateId)
        {
            return GetTemplateByID(templateId);
        }

        public string GetTemplateIdByName(string voucherName, string title, string detailName)
        {
            DBSession session = Session("@name", voucherName);
            session.addParamenter("@title", title);
            return session.findValue("select id from eap_printtemplate where lower(vouchername) = lower(@name) and title = @title") as string;
        }

        public PrintDirDTO GetTemplatesByName(string voucherName)
        {
            var dir = new PrintDirDTO { Name = voucherName };
            foreach (PrintTemplateDTO template in GetSelectTemplateList(voucherName))
                dir.PrintTemplates.Add(template);
            return dir;
        }

        public PrintTemplateDTO GetTemplateByID(string templateId)
        {
            return Template(Session("@id", templateId), "id = @id");
        }

        public PrintTemplateDTO GetDefaultTemplateByName(string voucherName)
        {
            return Template(Session("@name", voucherName), "lower(vouchername) = lower(@name) and isdefault = 1");
        }

        public void DeleteDesignField(string voucherName, string fieldName)
        {
            DBSession session = Session("@name", voucherName);
            session.addParamenter("@field", fieldName);
            session.executeNonQuery("delete from eap_printdesignfield where vouchername = @name and fieldname = @field");
        }

        public void UpdateDesignField(string voucherName, string fieldName, bool mustShow)
        {
            DeleteDesignField(voucherName, fieldName);
            DBSession session = Session("@name", voucherName);
            session.addParamenter("@field", fieldName);
            session.addParamenter("@mustshow", mustShow ? 1 : 0);
            session.executeNonQuery("insert into eap_printdesignfield (vouchername, fieldname, mustshow) values (@name, @field, @mustshow)");
        }

        /// <summary>The fields of other vouchers the voucher's templates can print (rows of eap_printotherfield), and the voucher's fields
        /// marked to print always or never (UpdateDesignField's rows: visible is the mark).</summary>
        public IList<PrintDesignFieldDTO> GetPrintOtherVouchers(string voucherName)
        {
            var list = new List<PrintDesignFieldDTO>();
            foreach (DataRow row in Session("@name", voucherName).findDataTable("select name, visible, detailname, isdetailfield, sourcefieldattr, sourcefieldname,"
                + " sourcefieldtitle from eap_printotherfield where vouchername = @name union all select fieldname, mustshow, null, 0, null, null, null"
                + " from eap_printdesignfield where vouchername = @name").Rows)
                list.Add(new PrintDesignFieldDTO { Name = row["name"] as string, Visible = System.Convert.ToInt32(row["visible"]) == 1, DetailName = row["detailname"] as string,
                    IsDetailField = System.Convert.ToInt32(row["isdetailfield"]) == 1, SourceFieldAttr = row["sourcefieldattr"] as string,
                    SourceFieldName = row["sourcefieldname"] as string, SourceFieldTtitle = row["sourcefieldtitle"] as string });
            return list;
        }

        private static PrintTemplateDTO Template(DBSession session, string where)
        {
            DataTable rows = session.findDataTable("select id, title, isdefault, isbackup, isselect, templatetype, ts from eap_printtemplate where " + where);
            if (rows.Rows.Count == 0)
                return null;
            DataRow row = rows.Rows[0];
            return new PrintTemplateDTO { ID = row["id"], Title = row["title"] as string, IsDefault = (int)row["isdefault"] == 1, IsBackup = (int)row["isbackup"] == 1,
                IsSelect = (int)row["isselect"] == 1, TemplateType = (int)row["templatetype"], Ts = row["ts"] as string };
        }

        private static DBSession Session(string name, object value)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter(name, value ?? "");
            return session;
        }
    }
}
