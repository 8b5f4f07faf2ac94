// Stand-in for the platform's account-set description (Ufida.T.EAP.DataStruct.Context.AccountStruct).
using System;

namespace Ufida.T.EAP.DataStruct.Context
{
    [Serializable]
    public class AccountStruct
    {
        public int AccountNum { get; set; }
        public string AccountName { get; set; }
        public Guid AccountID { get; set; }
        public string DsName { get; set; }
        public string VersionNum { get; set; }
        /// <summary>The product the account set belongs to.</summary>
        public string Version { get; set; }
    }
}
