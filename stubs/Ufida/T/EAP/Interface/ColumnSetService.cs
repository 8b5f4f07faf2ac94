// Stand-in for the platform's runtime column-set service (implements Ufida.T.EAP.Interface.IColumnSetService): the fields a list
// selects are the shown and system columns of its column-set solution (eap_columnset), all fields when it has none. The users'
// own grid layouts are not kept by the stand-in: those calls are refused.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.Linq;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Data;

namespace Ufida.T.EAP.Interface
{
    public class ColumnSetService : IColumnSetService
    {
        public string GetSelectFieldsByColumnSet(string dtoName, string solutionName, string bussCode)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("name", solutionName);
            DataTable columns = session.findDataTable("select c.field from eap_columnset c join eap_columnsetsolution s on s.id=c.solutionid"
                + " where s.name=@name and (c.display=1 or c.issystem=1) order by c.colpos");
            return string.Join(",", columns.Rows.Cast<DataRow>().Select(r => r[0].ToString()));
        }

        public Dictionary<string, string> GetDropDownGridAllColumns() { throw NotKept("GetDropDownGridAllColumns"); }

        /// <summary>The columns of the column-set solution (columns Field, Caption, isSystem), in their order.</summary>
        public UFTable GetColumnSetTable(string solutionName, string fields, bool all)
        {
            DBSession session = DBSessionFactory.getDBSession();
            session.addParamenter("name", solutionName);
            return new UFTable(session.findDataTable("select c.field as \"Field\", c.caption as \"Caption\", case when c.issystem = 1 then 'true' else 'false' end as \"isSystem\""
                + " from eap_columnset c join eap_columnsetsolution s on s.id=c.solutionid where s.name=@name order by c.colpos"));
        }
        public Dictionary<string, string> GetDropDownGridAllMatchModes() { throw NotKept("GetDropDownGridAllMatchModes"); }
        public UFTable GetGridValidFieldsInfor(string categoryData, string userId, string solutionName, string mustShowField, string dbAccount, string bussCode, bool all) { throw NotKept("GetGridValidFieldsInfor"); }
        public string GetSumFieldsByColumnSet(string dtoName, string solutionName, string bussCode) { throw NotKept("GetSumFieldsByColumnSet"); }
        public bool ChangeGridColumnWidth(string userId, string solutionName, string field, int width) { throw NotKept("ChangeGridColumnWidth"); }
        public bool ChangeGridColumnOrder(string userId, string solutionName, string leftColumn, string rightColumn) { throw NotKept("ChangeGridColumnOrder"); }
        public bool ChangeGridColumnOrderForSmartGrid(string userId, string solutionName, string leftColumn, string rightColumn) { throw NotKept("ChangeGridColumnOrderForSmartGrid"); }
        public string[] GetNeedSumColumnCollection(string userId, string solutionName) { throw NotKept("GetNeedSumColumnCollection"); }
        public string GetSortClauseFromColumnSet(string userId, string solutionName) { throw NotKept("GetSortClauseFromColumnSet"); }
        public string GetSortClauseFromColumnSet(string userId, string solutionName, bool brackets) { throw NotKept("GetSortClauseFromColumnSet"); }
        public string GetSortClauseFromColumnSet(string userId, string solutionName, string dtoName) { throw NotKept("GetSortClauseFromColumnSet"); }
        public string GetSortClauseFromColumnSet(string userId, string solutionName, string dtoName, bool brackets) { throw NotKept("GetSortClauseFromColumnSet"); }
        public bool SetColumnSetFieldDisplayValue(string solutionName, string fieldName, bool display) { throw NotKept("SetColumnSetFieldDisplayValue"); }
        public bool SetColumnSetFieldSystemValue(string solutionName, string fieldName, bool isSystem) { throw NotKept("SetColumnSetFieldSystemValue"); }
        public bool SetColumnSetFieldPrecisionValue(string solutionName, string fieldName, int precision) { throw NotKept("SetColumnSetFieldPrecisionValue"); }
        public NameValueCollection GetColumnSetPrecisionFields(string solutionName) { throw NotKept("GetColumnSetPrecisionFields"); }
        public UFTable GetRefCurrentSearchColumnsTable(string categoryData, string columnSetKey, string userId, string dbAccount, string bussCode, string screenSearchFields) { throw NotKept("GetRefCurrentSearchColumnsTable"); }

        private static NotSupportedException NotKept(string member)
        {
            return new NotSupportedException("IColumnSetService." + member + " is not in the stand-in");
        }
    }
}
