/*
 * Holds one custom report field as three strings: an alias name, an expression and the related
 * tables. Callers fill it either through the three-argument constructor or through the
 * parameterless constructor followed by the property setters.
 */
using System.Data.SqlClient;

namespace Ufida.T.PU.Report.Service
{
    /// <summary>
    /// 报表自定义字段类
    /// </summary>
    public class ReportSelfCtrlField
    {
        #region  SelfControlField Constructor
        /// <summary>
        /// 属性
        /// </summary>
        private string _fieldAliasName;
        private string _fieldExpression;
        /// <summary>
        /// Exposed through the property spelled FiledRelationTables, not FieldRelationTables.
        /// </summary>
        private string _fieldRelationTables;

        /// <summary>
        /// 字段名称
        /// </summary>
        public string FieldAliasName
        {
            get { return _fieldAliasName; }
            set { _fieldAliasName = value; }
        }

        /// <summary>
        /// 字段表达式
        /// </summary>
        public string FieldExpression
        {
            get { return _fieldExpression; }
            set { _fieldExpression = value; }
        }

        /// <summary>
        /// 字段对应的表名
        /// </summary>
        public string FiledRelationTables
        {
            get { return _fieldRelationTables; }
            set { _fieldRelationTables = value; }
        }

        // <summary>
        /// 自定义字段类
        /// </summary>
        /// /// <param name="fieldAliasName">字段名称</param>
        /// <param name="fieldExpression">字段表达式</param>
        /// <param name="fieldRelationTables">字段对应的表名</param>
        public ReportSelfCtrlField(string fieldAliasName, string fieldExpression, string fieldRelationTables)
        {
            // Stores each argument as given, with no trimming or null check, so null or empty
            // values pass straight through to the getters.
            _fieldAliasName = fieldAliasName;
            _fieldExpression = fieldExpression;
            _fieldRelationTables = fieldRelationTables;
        }

        /// <summary>
        /// Leaves all three fields null until the setters assign them.
        /// </summary>
        public ReportSelfCtrlField()
        { 
        
        }
        #endregion
    }
}
