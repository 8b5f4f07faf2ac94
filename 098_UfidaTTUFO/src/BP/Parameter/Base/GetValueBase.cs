/*
 * Value-range parameter. A non-empty word is mapped through ParamerUtil.ReturnKeyValueByWord, and
 * "localCurrency" is normalised to empty. Verify then accepts only empty or "originalCurrency".
 * The constructor does not call Verify.
 */
using System.Data.SqlClient;
using Ufida.T.TUFO.Interface;
using Ufida.T.TUFO.BP.Common;

namespace Ufida.T.TUFO.BP.Parameter.Base
{
    public class GetValueBase : IParameter
    {
        private string _strValue;
        public string GetValueInfo
        {
            get { return _strValue; }
            set { _strValue = value; }
        }

        /// <summary>
        /// 取值范围GetValue
        /// </summary>
        /// <param name="infovalue"></param>
        public GetValueBase(string infovalue)
        {

            if (string.IsNullOrEmpty(infovalue))
            {
                _strValue = string.Empty;
            }
            // For non-empty input _strValue is still null at this point, and null differs from
            // string.Empty, so the mapping runs; empty input skips it.
            if (_strValue != string.Empty)
            {
                _strValue = ParamerUtil.ReturnKeyValueByWord(infovalue);
            }
            // Local currency is stored as empty, so local currency and no value behave the same in
            // Verify.
            if (_strValue == "localCurrency")
            {
                _strValue = string.Empty;
            }
        }

        public virtual bool Verify()
        {
            // A mapped word other than "originalCurrency" or the normalised local currency fails.
            if (GetValueInfo != string.Empty && GetValueInfo != "originalCurrency")
            {
                return false;
            }
            return true;
        }

        public virtual string SqlWhere()
        {
            return string.Empty;
        }
    }

}
