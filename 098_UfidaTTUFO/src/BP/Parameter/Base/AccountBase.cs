/*
 * Account-code parameter holding a comma-separated list of codes. Verify accepts the list only
 * when every piece passes ParamerUtil.StrIsInt, and SqlWhere turns it into a code IN filter.
 */
using System;
using System.Data.SqlClient;
using Ufida.T.TUFO.Interface;


namespace Ufida.T.TUFO.BP.Parameter.Base
{
    public class AccountBase : IParameter
    {
        private string _accountcode;
        public string AccountCodes
        {
            get
            {
                return _accountcode;
            }
        }

        /// <summary>
        /// 是否必须输入
        /// </summary>
        public bool IsMustInput 
        {
            get;
            set; 
        }

        public AccountBase(string strcodes, bool isMustInput)
        {
            _accountcode = strcodes;
            IsMustInput = isMustInput;
        }

        /// <summary>
        /// 验证
        /// </summary>
        /// <returns></returns>
        public bool Verify() 
        {
            // _accountcode must not be null: this check and SqlWhere read its Length directly. An
            // empty list fails only when input is mandatory.
            if (IsMustInput && _accountcode.Length == 0)
            { return false; }
            if (_accountcode.Length > 0 )
            {
                // "1001,1002" splits into two pieces, each checked alone; "1001," yields an empty
                // last piece that is checked too.
                string[] strs = _accountcode.Split(',');
                if (strs.Length > 0)
                {
                    for (int i = 0, j = strs.Length; i < j; i++)//判断是否整型
                    {
                        if (!Ufida.T.TUFO.BP.Common.ParamerUtil.StrIsInt(strs[i])) return false;
                    }
                }
            }
            
            return true; 
        }

        /// <summary>
        /// code的条件
        /// </summary>
        /// <returns></returns>
        public string SqlWhere()
        {
            if (AccountCodes.Length == 0) 
            {
                return string.Empty;
            }
            // "1001,1002" becomes " code in(1001,1002)", with the codes inserted exactly as
            // stored.
            return " code in(" + AccountCodes + ")"; 
        }
    }
}
