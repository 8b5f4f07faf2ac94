// Stand-in for the platform's upgrade request (Ufida.T.SM.Upgrade.Interface.UpgradeContext): the account database and its path.
using System;

namespace Ufida.T.SM.Upgrade.Interface
{
    [Serializable]
    public class UpgradeContext
    {
        public string CurrentAccDB { get; set; }
        public ProductUpgradeInfo UpgradeInfo { get; set; }
    }
}
