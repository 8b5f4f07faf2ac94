using System;
using System.Data.SqlClient;
using Ufida.T.TUFO.Interface;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Dal.MainDB.DTO;
using Ufida.T.TUFO.BP.Companent.BaseInfo;
using Ufida.T.TUFO.BP.Common;

namespace Ufida.T.TUFO.BP.Parameter.Base
{
    /// <summary>
    /// 币种
    /// </summary>
    public class CurrencyBase : IParameter
    {
        /// <summary>
        /// Holds either the currency code as entered or, once resolved, its id. The code is
        /// passed through GetCurrencyIdByCode once.
        /// </summary>
        private string _currencycode;
        private bool _resolved;
        public string CurrencyCode
        {
            get
            {
                // An empty value means no currency filter and skips the lookup.
                if (!string.IsNullOrEmpty(_currencycode) && !_resolved)
                {
                    _currencycode = Ufida.T.TUFO.BP.Common.FormulaUtil.GetCurrencyIdByCode(_currencycode);
                    _resolved = true;
                    if (string.IsNullOrEmpty(_currencycode))
                    {
                        throw new Exception("程序员查看：找不到币种");
                    }
                }
                return _currencycode;
            }
            set { _currencycode = value; }
        }

        /// <summary>
        /// 币种
        /// 参数为local "", usd price euro france 
        /// euro usd jpy hkd  franc
        /// </summary>
        /// <param name="strCurrencyCode"></param>
        public CurrencyBase(string strCurrencyCode)
        {
            // Assignment stores the raw code only; the lookup waits until the property is first
            // read.
            CurrencyCode = strCurrencyCode;
        }

        /// <summary>
        /// 验证
        /// </summary>
        /// <returns></returns>
        public virtual bool Verify()
        {
            // Verify resolves in place, so a later read returns the already-resolved id.
            if (!string.IsNullOrEmpty(_currencycode) && !_resolved)
            {
                _currencycode = Ufida.T.TUFO.BP.Common.FormulaUtil.GetCurrencyIdByCode(_currencycode);
                _resolved = true;
                if (string.IsNullOrEmpty(_currencycode))
                {
                    return false;
                }
            }
            return true;
        }

        public virtual string SqlWhere()
        {
            if (CurrencyCode == string.Empty)
            {
                return string.Empty;
            }
            // The id is inserted unquoted, so it must be numeric. A null CurrencyCode gives "
            // idcurrency=" with nothing after it.
            return " idcurrency=" + CurrencyCode;
        }
    }
}
