// Stand-in for the platform's upgrade path of an account set (Ufida.T.SM.Upgrade.Interface.ProductUpgradeInfo): from the product and
// version it has (low end) to those installed (high end).
using System;
using Ufida.T.Upgrade.LANVAVIA;

namespace Ufida.T.SM.Upgrade.Interface
{
    [Serializable]
    public class ProductUpgradeInfo
    {
        public Product LowEndProduct { get; set; }
        public TongVersion LowEndVersion { get; set; }
        public Product HighEndProduct { get; set; }
        public TongVersion HighEndVersion { get; set; }
    }
}
