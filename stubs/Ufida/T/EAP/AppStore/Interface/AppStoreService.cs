// Stand-in implementation of the app store's service: no app store can be reached and no app is paid for here, so a restored
// account set has no purchased apps to put back.
namespace Ufida.T.EAP.AppStore.Interface
{
    public class AppStoreService : IAppStoreService
    {
        public void AfterRecoveryAccount(string dsName)
        {
        }
    }
}
