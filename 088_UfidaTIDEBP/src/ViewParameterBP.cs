/*
 * Reads rows of the eap_viewparameter table, optionally limited to one parent, ordered by code.
 */
using System;
using System.Linq;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.BAP.BusinessApplication;
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.BAP.Utils;
using Ufida.T.IDE.BE;
using Ufida.T.IDE.Interface;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.DTO;
using Ufida.T.BAP.Base;
using Ufida.T.EAP.Domains;

namespace Ufida.T.IDE.BP
{
    public class ViewParameterBP : BusinessEntityBpBase<ViewParameterBE, ViewParameterDTO>, IViewParameterService
    {
        public UFTable FindTableByParent(string selectedFields, string parentCode)
        {
            string SQL = "";

            DBSession dbSession = DBSessionFactory.getDBSession();
            // A null or empty parentCode gives an always-true condition, so all rows are returned.
            // Otherwise single quotes are doubled so the value stays inside the SQL string
            // literal; for example, a'b becomes 'a''b'.
            if (string.IsNullOrEmpty(parentCode))
                SQL = " 1=1 ";
            else
                SQL = "parentid='" + parentCode.Replace("'", "''") + "'";

            return dbSession.findTable(string.Format("select {0} from {1} where {2} order by [code]", string.IsNullOrEmpty(selectedFields) ? "*" : selectedFields, "eap_viewparameter", SQL));
        }


    }
}
