/*
 * Reads rows of the eap_viewsetitem table into a UFTable, optionally limited to one parent view
 * set and to a given column list. The column list is checked against a pattern first, and the
 * parent code is bound as a parameter.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using Ufida.T.EAP.MetaInfo.BE;
using Ufida.T.IDE.BE;
using Ufida.T.BAP.BusinessApplication.Entity;
using Ufida.T.IDE.Interface;
using Ufida.T.BAP.BusinessApplication;
using Ufida.T.SM.Interface;
using Ufida.T.EAP.MetaInfo;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Data;
using Ufida.T.EAP.Portal;
using Ufida.T.SM.Interface.EAP;
using Ufida.T.BAP.Base;
using Ufida.T.EAP.Identity;
using Ufida.T.SM.Interface.Base;


namespace Ufida.T.IDE.BP
{
    /// <summary>
    /// “常规-视图定义”业务实体
    /// </summary>
    public class ViewSetItemBP : BusinessEntityBpBase<ViewSetItemBE, ViewSetItemDTO>, IViewSetItemService
    {
        /// <summary>
        /// Accepts a comma-separated list of names made of word characters, brackets, dots or
        /// asterisks, each with an optional alias written with or without "as"; quotes, parentheses
        /// or semicolons fail the match.
        /// </summary>
        private static readonly Regex SelectedFieldsPattern = new Regex(
            @"^\s*[\w\[\]\.\*]+(?:\s+(?:as\s+)?[\w\[\]]+)?(?:\s*,\s*[\w\[\]\.\*]+(?:\s+(?:as\s+)?[\w\[\]]+)?)*\s*$",
            RegexOptions.IgnoreCase);

        public UFTable FindTableByParent(string selectedFields, string parentCode)
        {
            string strWhere = "";
            // Null or empty fields skip the check and later select every column.
            if (!String.IsNullOrEmpty(selectedFields) && !SelectedFieldsPattern.IsMatch(selectedFields))
            {
                throw new ArgumentException("Invalid field list.", "selectedFields");
            }
            DBSession session = DBSessionFactory.getDBSession();
            // Without a parent code no where clause is added, so items of all view sets come back.
            if (!String.IsNullOrEmpty(parentCode))
            {
                strWhere = "idviewset=@parentcode";
                session.addParamenter("parentcode", parentCode);
            }
            // For example, "code,name" and the view set's id give "select code,name from
            // eap_viewsetitem where idviewset=@parentcode order by [name]".
            return session.findTable(String.Format("select {0} from eap_viewsetitem{1} order by [name]",
                                                    String.IsNullOrEmpty(selectedFields) ? "*" : selectedFields, 
                                                    String.IsNullOrEmpty(strWhere) ? "" : " where " + strWhere));

        }
    }
}
