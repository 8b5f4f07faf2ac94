// Stand-in for the platform's account option (Ufida.T.EAP.DataStruct.Context.AccountInfoDTO): one option of the account.
using System;

namespace Ufida.T.EAP.DataStruct.Context
{
    [Serializable]
    public class AccountInfoDTO
    {
        public string SysID { get; set; }
        public string Name { get; set; }
        /// <summary>The option's value; null when the account has none.</summary>
        public string Value { get; set; }
    }
}
