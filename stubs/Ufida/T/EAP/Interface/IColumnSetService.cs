// Stand-in for the platform's runtime column-set service (Ufida.T.EAP.Interface.IColumnSetService): a user's grid columns by solution.
using System.Collections.Generic;
using System.Collections.Specialized;
using Ufida.T.EAP.Data;

namespace Ufida.T.EAP.Interface
{
    public interface IColumnSetService
    {
        Dictionary<string, string> GetDropDownGridAllColumns();
        UFTable GetColumnSetTable(string solutionName, string fields, bool all);
        Dictionary<string, string> GetDropDownGridAllMatchModes();
        UFTable GetGridValidFieldsInfor(string categoryData, string userId, string solutionName, string mustShowField, string dbAccount, string bussCode, bool all);
        string GetSumFieldsByColumnSet(string dtoName, string solutionName, string bussCode);
        string GetSelectFieldsByColumnSet(string dtoName, string solutionName, string bussCode);
        bool ChangeGridColumnWidth(string userId, string solutionName, string field, int width);
        bool ChangeGridColumnOrder(string userId, string solutionName, string leftColumn, string rightColumn);
        bool ChangeGridColumnOrderForSmartGrid(string userId, string solutionName, string leftColumn, string rightColumn);
        string[] GetNeedSumColumnCollection(string userId, string solutionName);
        string GetSortClauseFromColumnSet(string userId, string solutionName);
        string GetSortClauseFromColumnSet(string userId, string solutionName, bool brackets);
        string GetSortClauseFromColumnSet(string userId, string solutionName, string dtoName);
        string GetSortClauseFromColumnSet(string userId, string solutionName, string dtoName, bool brackets);
        bool SetColumnSetFieldDisplayValue(string solutionName, string fieldName, bool display);
        bool SetColumnSetFieldSystemValue(string solutionName, string fieldName, bool isSystem);
        bool SetColumnSetFieldPrecisionValue(string solutionName, string fieldName, int precision);
        NameValueCollection GetColumnSetPrecisionFields(string solutionName);
        UFTable GetRefCurrentSearchColumnsTable(string categoryData, string columnSetKey, string userId, string dbAccount, string bussCode, string screenSearchFields);
    }
}
