// Stand-in for the platform's upgrade rules (Ufida.T.Upgrade.LANVAVIA.UpgradeAdvisor): an account set is upgraded only within its own
// product (edition), and only to the same or a later version; the product of an edition name (VersionTypeEnum).
using System;

namespace Ufida.T.Upgrade.LANVAVIA
{
    public static class UpgradeAdvisor
    {
        public static bool CheckCanUpgrade(Ufida.T.SM.Upgrade.Interface.ProductUpgradeInfo info, ref string message)
        {
            if (info == null || info.LowEndProduct == Product.None || info.LowEndProduct != info.HighEndProduct)
            {
                message = "The account set's product cannot be upgraded to the installed product.";
                return false;
            }
            if (info.LowEndVersion.CompareTo(info.HighEndVersion) > 0)
            {
                message = "The account set's version is later than the installed version.";
                return false;
            }
            return true;
        }

        /// <summary>The product of an edition (VersionTypeEnum's name); None for any other.</summary>
        public static Product GetProduct(string version)
        {
            switch ((version ?? "").ToUpperInvariant())
            {
                case "TONGCAIGOU": return Product.CGT;
                case "TONGGUANLI": return Product.GMT;
                case "TONGYINGWU": return Product.YWT;
                case "TONGCONGWEI": return Product.CWTPOP;
                case "TONGCAIWU": return Product.CWTPro;
                case "PRINOVIKCLOUDWORK": return Product.YYTForControl;
                default: return Product.None;
            }
        }
    }
}
