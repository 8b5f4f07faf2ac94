/*
 * Holds a date argument of a formula. It accepts an empty string or text that
 * ParamerUtil.ValidateDate approves, and adds no SQL condition.
 */
using System;
using Ufida.T.TUFO.Interface;
using Ufida.T.TUFO.BP.Common;

namespace Ufida.T.TUFO.BP.Parameter.Base
{
    #region
    /// <summary>
    /// 帐表公式中的DateTime类的帮助类
    /// </summary>
    public class TDateTimeBase : IParameter
    {
        #region 字段
        private string _tdateTime;

        #endregion

        #region  属性
        ///<summary>
        /// 与前台交互的TdateTime
        /// </summary>
        public string TdateTime
        {
            // Returns the text exactly as passed in; it is not converted to a date.
            get { return this._tdateTime; }
        }
        #endregion

        #region 构造函数
        ///<summary>
        /// 构造函数
        ///</summary>
        ///<param name="strdatetime">时间</param>
        public TDateTimeBase(string strdatetime)
        {
            // Construction fails with a plain Exception when Verify rejects the text.
            _tdateTime = strdatetime;
            //参数验证
            if (!Verify())
            {
                throw new Exception("程序员查看：参数验证没通过");
            }
        }
        #endregion

        #region 成员方法
        /// <summary>
        /// 验证方法
        /// </summary>
        /// <returns>布尔类型</returns>
        public bool Verify()
        {
            //时间可以为空
            if (_tdateTime == string.Empty)
                return true;
            // Non-empty text is judged entirely by ParamerUtil.ValidateDate. Null is not equal to
            // string.Empty, so null is passed there too.
            return ParamerUtil.ValidateDate(_tdateTime);
        }
        /// <summary>
        /// sql中where条件
        /// </summary>
        /// <returns>where条件字符串</returns>
        public string SqlWhere()
        {
            return string.Empty;
        }
        #endregion
    }
    #endregion
}
