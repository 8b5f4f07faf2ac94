// Stand-in for the form-report keyword service (implements Ufida.T.EAP.FormReport.Interface.IKeyWords): the keywords a report can
// be looked up by are the rows of eap_keyworddef; a template's keywords (with their values) the rows of eap_reportkeywords.
using System;
using System.Collections.Generic;
using System.Data;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.FormReport.DTO;

namespace Ufida.T.EAP.FormReport.Interface
{
    public class KeyWordsService : IKeyWords
    {
        /// <summary>Keeps the template's keywords (each keyword's ID holds the template's id).</summary>
        public bool CreateTemplateKeyWords(List<ReportKeyWordsDataDTO> keyWords)
        {
            foreach (ReportKeyWordsDataDTO key in keyWords)
            {
                DBSession session = DBSessionFactory.getDBSession();
                session.addParamenter("@templateid", Convert.ToString(key.ID));
                session.addParamenter("@keyname", key.KeyName);
                session.addParamenter("@keyvalue", key.KeyValue);
                session.executeNonQuery("insert into eap_reportkeywords (templateid, keyname, keyvalue) values (@templateid, @keyname, @keyvalue)");
            }
            return true;
        }

        public List<ReportKeyWordsDTO> GetAllKeyWords()
        {
            var list = new List<ReportKeyWordsDTO>();
            foreach (DataRow row in DBSessionFactory.getDBSession().findDataTable("select id, keyname, keytext from eap_keyworddef order by id").Rows)
                list.Add(new ReportKeyWordsDTO { ID = Convert.ToInt32(row["id"]), KeyName = row["keyname"] as string, KeyText = row["keytext"] as string });
            return list;
        }

        /// <summary>The keyword values of every report: the rows of eap_reportkeywordsdata.</summary>
        public List<ReportKeyWordsDataDTO> GetAllReportKeyValue()
        {
            var list = new List<ReportKeyWordsDataDTO>();
            foreach (DataRow row in DBSessionFactory.getDBSession().findDataTable("select id, keyname, keyvalue from eap_reportkeywordsdata order by id, keyname").Rows)
                list.Add(new ReportKeyWordsDataDTO { ID = row["id"] as string, KeyName = row["keyname"] as string, KeyValue = row["keyvalue"] as string });
            return list;
        }

        public List<ReportKeyWordsDataDTO> GetReportKeyValue(Guid reportId)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("@id", reportId.ToString());
            var list = new List<ReportKeyWordsDataDTO>();
            foreach (DataRow row in session.findDataTable("select id, keyname, keyvalue from eap_reportkeywordsdata where lower(id) = lower(@id) order by keyname").Rows)
                list.Add(new ReportKeyWordsDataDTO { ID = row["id"] as string, KeyName = row["keyname"] as string, KeyValue = row["keyvalue"] as string });
            return list;
        }

        public void DelReportKeyWords(Guid reportId)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("@id", reportId.ToString());
            session.executeNonQuery("delete from eap_reportkeywordsdata where lower(id) = lower(@id)");
        }

        /// <summary>Keeps the reports' keyword values (each keyword's ID holds its report's id).</summary>
        public bool CreateReportKeyValue(List<ReportKeyWordsDataDTO> keyWords)
        {
            foreach (ReportKeyWordsDataDTO key in keyWords)
            {
                DBSession session = DBSessionFactory.getDBSession();
                session.addParamenter("@id", Convert.ToString(key.ID));
                session.addParamenter("@keyname", key.KeyName);
                session.addParamenter("@keyvalue", key.KeyValue);
                session.executeNonQuery("insert into eap_reportkeywordsdata (id, keyname, keyvalue) values (@id, @keyname, @keyvalue)");
            }
            return true;
        }

        /// <summary>The template's keywords, in the order of the keyword definitions (SortId 1, 2, ...).</summary>
        public List<ReportKeyWordsDataDTO> GetTemplateKeyWords(Guid templateId)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("@templateid", templateId.ToString());
            var list = new List<ReportKeyWordsDataDTO>();
            foreach (DataRow row in session.findDataTable("select k.keyname, k.keyvalue from eap_reportkeywords k left join eap_keyworddef d on lower(d.keyname) = lower(k.keyname)"
                + " where lower(k.templateid) = lower(@templateid) order by d.id, k.keyname").Rows)
                list.Add(new ReportKeyWordsDataDTO { ID = templateId, KeyName = row["keyname"] as string, KeyValue = row["keyvalue"] as string, SortId = list.Count + 1 });
            return list;
        }
    }
}
