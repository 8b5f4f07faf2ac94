/*
 * Cash-flow project parameter that must be an integer code. The constructor throws when Verify
 * fails, so every instance holds a code that passed ParamerUtil.StrIsInt, and SqlWhere filters on
 * it.
 */
using System;
using System.Data.SqlClient;
using Ufida.T.TUFO.Interface;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.Dal.MainDB.DTO;
using Ufida.T.TUFO.BP.Companent.BaseInfo;
using Ufida.T.TUFO.BP.Common;

namespace Ufida.T.TUFO.BP.Parameter.Base
{
    public class CashFlowInfoProjectBase : IParameter
    {
        private string _cashFlowInfoProjectcode;
        public string CashFlowInfoProjectCode
        {
            get { return _cashFlowInfoProjectcode; }
            set { _cashFlowInfoProjectcode = value; }
        }

        public CashFlowInfoProjectBase(string strCashFlowInfoID)
        {
            _cashFlowInfoProjectcode = strCashFlowInfoID;
            // Validation runs at construction, so a bad code never reaches query building.
            if (!Verify())
            {
                throw new Exception("程序员查看：参数验证没通过");
            }
        }

        public bool Verify()
        {
            if (Ufida.T.TUFO.BP.Common.ParamerUtil.StrIsInt(_cashFlowInfoProjectcode))
            {
                return true;
            }
            return false;
        }

        public string SqlWhere()
        {
            if (_cashFlowInfoProjectcode == string.Empty)
            {
                return string.Empty;
            }
            // "12" becomes " code='12'"; the code is embedded as stored, inside quotes.
            return " code='" + _cashFlowInfoProjectcode + "'";
        }
    }
       
}
