// Stand-in for the platform's description of an account-set backup (Ufida.T.EAP.AccountUpdate.BackupFileAdditionalInfo): the set, its
// edition and product version, and where it is restored to.
using System;

namespace Ufida.T.EAP.AccountUpdate
{
    [Serializable]
    public class BackupFileAdditionalInfo
    {
        public Guid AccountId { get; set; }
        public string AccountNum { get; set; }
        public string AccountName { get; set; }
        public string AccountType { get; set; }
        public string DsName { get; set; }
        public string AccountPath { get; set; }
        /// <summary>The edition (VersionTypeEnum's name) and the product version of the installation that made the backup.</summary>
        public string Version { get; set; }
        public string VersionNum { get; set; }
    }
}
