/*
 * Debit/credit direction parameter. The constructor maps the given word through
 * ParamerUtil.ReturnKeyValueByWord and throws unless the result is empty, "debit" or "credit". It
 * adds no SQL filter of its own.
 */
using System;
using System.Data.SqlClient;
using Ufida.T.TUFO.Interface;
using Ufida.T.TUFO.BP.Common;

namespace Ufida.T.TUFO.BP.Parameter.Base
{
    /// <summary>
    /// 借贷方向
    /// </summary>
    public class DCDirectionBase : IParameter
    {
        private string _dcdirection;
        public string DCDircetion
        {
            get { return _dcdirection; }
            set { _dcdirection = value; }
        }

        /// <summary>
        /// 借贷方向
        /// </summary>
        /// <param name="strdcdirection"></param>
        public DCDirectionBase(string strdcdirection)
        {
            if (string.IsNullOrEmpty(strdcdirection))
            {
                _dcdirection = string.Empty;
            }
            else
            {
                // Only the mapped key is kept; the word as entered is discarded.
                _dcdirection = Ufida.T.TUFO.BP.Common.ParamerUtil.ReturnKeyValueByWord(strdcdirection);
            }
            // Construction fails for any word whose mapping is not one of the three accepted
            // values.
            if (!Verify())
            {
                throw new Exception("程序员查看：参数错误");
            }
        }

        /// <summary>
        /// 合法性验证
        /// </summary>
        /// <returns></returns>
        public virtual bool Verify()
        {
            // Empty means no direction was given, which is allowed.
            if (string.IsNullOrEmpty(DCDircetion))
            {
                return true;
            }
            if (DCDircetion == "debit" || DCDircetion == "credit")
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// The direction is carried in DCDircetion for callers to read rather than emitted as SQL.
        /// </summary>
        public virtual string SqlWhere()
        {
            return string.Empty;
        }
    }
}
