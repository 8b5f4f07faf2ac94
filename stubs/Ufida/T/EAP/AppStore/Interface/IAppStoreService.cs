// Stand-in for the app store's service (Ufida.T.EAP.AppStore.Interface.IAppStoreService).
namespace Ufida.T.EAP.AppStore.Interface
{
    public interface IAppStoreService
    {
        /// <summary>Puts back the purchased apps of an account set restored from a backup.</summary>
        void AfterRecoveryAccount(string dsName);
    }
}
