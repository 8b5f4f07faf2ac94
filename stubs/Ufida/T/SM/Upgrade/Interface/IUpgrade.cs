// Stand-in for the platform's account upgrade service (Ufida.T.SM.Upgrade.Interface.IUpgrade).
namespace Ufida.T.SM.Upgrade.Interface
{
    public interface IUpgrade
    {
        /// <summary>The product and version the account database has now.</summary>
        ProductUpgradeInfo GetProductInfo(string dsName);
        void Upgrade(UpgradeContext context);
        /// <summary>The state of the last Upgrade call.</summary>
        UpgradeProcessState GetUpgradeState();
    }
}
