/*
 * Returns eap_menu rows under a given parent menu as a table, and passes reference-set creation
 * and copying straight to the business entity. FindTableByParent builds the SQL text itself and
 * uses QuoteFieldList to bracket each requested column.
 */
namespace Ufida.T.IDE.BP {
    using System;
    using System.Data.SqlClient;

    using Ufida.T.Util;
    using Ufida.T.Util.Common;
    using Ufida.T.Util.ExceptionEx;
    using Ufida.T.Util.FileServer;
    using Ufida.T.Util.Log;
    using Ufida.T.Util.Message;
    using Ufida.T.Util.Validator;
    using Ufida.T.Util.Persist;
    using Ufida.T.Util.ZipUtility;
    using Ufida.T.BAP.BusinessEntity;
    using Ufida.T.BAP.BusinessApplication;
    using Ufida.T.BAP.BusinessApplication.Entity;
    using Ufida.T.EAP.Dal;
    using Ufida.T.EAP.Data;
    using Ufida.T.EAP.Data.Common;
    using Ufida.T.EAP.DTOPersistence;
    using Ufida.T.EAP.Domains;
    using Ufida.T.EAP.DTOPersister;
    using Ufida.T.EAP.MetaInfo;
    using Ufida.T.SM.BP;
    using Ufida.T.EAP.Portal.DTO;
    using Ufida.T.SM.DBServerOperator.Util;
    using Ufida.T.EAP.Aop;
    using Ufida.T.IDE.Interface;
    using Ufida.T.DocComponent;
    using Ufida.T.IDE.BE;
    using Ufida.T.Query.BP;
    using Ufida.T.Query.DEAdapter;
    using Ufida.T.EAP.Query.Interface;
    

    /// <summary>
    /// 取数公式业务类
    /// </summary>
    public class ReferBP : BusinessEntityBpBase<Refer, RefSetDTO>, IReferService {
        public UFTable FindTableByParent(string selectedFields, string parentCode) {
            string whereClause = "";
            DBSession dbSession = DBSessionFactory.getDBSession();
            // A null or empty parentCode selects top-level menus, whose SupMenuID is NULL or
            // empty; otherwise single quotes are doubled, so a'b becomes 'a''b'.
            if (string.IsNullOrEmpty(parentCode)) {
                whereClause = "SupMenuID IS NULL OR SupMenuID=''";
            } else {
                whereClause = "SupMenuID='" + parentCode.Replace("'", "''") + "'";
            }
            // An empty field list selects every column; [order] is bracketed because ORDER is a
            // SQL keyword.
            return dbSession.findTable(string.Format("select {0} from eap_menu where {1} order by [order]", string.IsNullOrEmpty(selectedFields) ? "*" : QuoteFieldList(selectedFields), whereClause));
        }

        private static string QuoteFieldList(string selectedFields) {
            SqlCommandBuilder builder = new SqlCommandBuilder();
            string[] fields = selectedFields.Split(',');
            for (int i = 0; i < fields.Length; i++) {
                string field = fields[i].Trim();
                // QuoteIdentifier wraps each name in square brackets, so "ID, Name" becomes
                // "[ID],[Name]"; a lone * is kept as it is so that it still means all columns.
                fields[i] = field == "*" ? field : builder.QuoteIdentifier(field);
            }
            return string.Join(",", fields);
        }
        /// <summary>
        /// Delegates to the business entity without checking anything here.
        /// </summary>
        public RefSetDTO CreateByDtoInfo(DTOObjDTO dto)
        {
           return this.Be.CreateByDtoInfo(dto);
        }

        public bool Copy(ParamContext pc)
        {
            return this.Be.CopyRefSetDTO(pc);
        }

    }

}
