/*
 * Holds the match operator for a summary filter. The operator must be given together with the
 * summary text and must be "=" or "==". It adds no SQL condition.
 */
using System;
using Ufida.T.TUFO.Interface;
using Ufida.T.TUFO.BP.Common;

namespace Ufida.T.TUFO.BP.Parameter.Base
{
    #region
    /// <summary>
    /// 帐表公式中的SummaryMatchingType类的帮助类
    /// </summary>
    public class SummaryMatchingTypeBase : IParameter
    {
        #region 字段

        private string _summaryMatchingType;

        #endregion
        
        #region 属性
        /// <summary>
        /// 与前台交互的 SummaryMatchingType
        /// </summary>
        public string SummaryMatchingType
        {
            get { return _summaryMatchingType; }
            
        }
        #endregion

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        /// <param name="matchtype">匹配类型</param>
        /// <param name="strsummaryName">摘要</param>
        public SummaryMatchingTypeBase(string matchtype, string strsummaryName)
        {
            // Operator and summary must be both empty or both non-empty. The tests compare against
            // string.Empty, so a null on either side counts as supplied.
            if (strsummaryName != string.Empty && matchtype == string.Empty
                ||
                strsummaryName == string.Empty && matchtype != string.Empty)
            {
                throw new Exception("程序员查看：二者必须同时有值");
            }

            // Stored before Verify because Verify checks the field.
            _summaryMatchingType = matchtype;
            //参数验证
            if (!Verify())
            {
                throw new Exception("程序员查看：参数错误");
            }
        }

        #endregion

        #region 成员方法
        /// <summary>
        /// 验证方法
        /// </summary>
        /// <returns>布尔值</returns>
        public bool Verify()
        {
            //摘要匹配类型会计公式中只有=和==
            if (!string.IsNullOrEmpty(_summaryMatchingType))
            {
                // Exact comparison: "=" and "==" pass, and anything else, such as "like", fails.
                if (_summaryMatchingType == FormulaConst.EnumSpecialCharacter.CONTAINS
                ||
                _summaryMatchingType == FormulaConst.EnumSpecialCharacter.EQUAL)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            // Null or empty means there is no summary filter, which is valid.
            return true;
        }
        /// <summary>
        /// where条件
        /// </summary>
        /// <returns>where条件字符串</returns>
        public string SqlWhere()
        {
            // Adds nothing to the where clause.
            return string.Empty;
        }
        #endregion

    }
    #endregion
}
