/*
 * Wraps the summary text of a formula as a parameter that always passes Verify and adds no SQL
 * condition.
 */
using Ufida.T.TUFO.Interface;
using Ufida.T.TUFO.BP.Common;

namespace Ufida.T.TUFO.BP.Parameter.Base
{
    #region
    /// <summary>
    /// 帐表公式中的Summary类的帮助类
    /// </summary>
    public class SummaryBase :IParameter
    {
        #region 字段
        /// <summary>
        /// Stored exactly as passed, with no trimming or checks. It is read-only afterwards because
        /// the property has no setter.
        /// </summary>
        private string _summaryName;

        #endregion
     
        #region 属性
        /// <summary>
        /// 与前台交互的SummaryName
        /// </summary>
         public string SummaryName
        {
            get { return _summaryName; }
           
        }
        #endregion

        #region 构造函数
        /// <summary>
        /// 构造方法
        /// </summary>
        /// <param name="strsummaryName">摘要名</param>
         public SummaryBase(string strsummaryName)
         {
             // Null or empty text is accepted, since Verify always returns true.
             _summaryName = strsummaryName;
         }
        #endregion

        #region 成员方法
        /// <summary>
        /// 验证方法
        /// </summary>
        /// <returns>布尔值</returns>
         public bool Verify()
         {
            //摘要目前不做处理，挡住就可以
             return true;
         }
         /// <summary>
         /// sql中where条件
        /// </summary>
        /// <returns>where条件字符串</returns>
    
         public string SqlWhere()
         {
             //摘要不组合where，返回空
             return string.Empty;

         }
         #endregion
    

    }
    #endregion
}
