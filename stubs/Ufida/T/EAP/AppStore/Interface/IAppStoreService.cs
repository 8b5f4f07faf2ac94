// Stand-in for the app store's service (Ufida.T.EAP.AppStore.Interface.IAppStoreService).
namespace Ufida.T.EAP.AppStore.Interface
{
    public interface IAppStoreService
    {
        /// <summary>Puts back the purchased apps of an account set restored from a backup.</summary>
        void AfterRecoveryAccount(string dsName);

        bool IsRecoveryCurrentAccount();

        /// <summary>Whether a cloud-service (CSP) account is bound; bind, unbind and register one.</summary>
        bool IsBindCSP();

        bool BindCSP(string name, string psw);

        bool UnBindCSP(string name, string psw);

        bool RegisterCSP(string name, string psw, string email);

        bool CheckRegCSPInfo(string name, string psw, string email);

        string GetAutoLoginUrl(string url);

        /// <summary>Throws when the online store cannot be reached.</summary>
        void CheckWebConnectionState(string url);

        System.Collections.Generic.IList<Ufida.T.EAP.AppStore.DTO.AppInformationDTO> GetInstalledApps();

        System.Collections.Generic.IList<Ufida.T.EAP.AppStore.DTO.AppInformationDTO> GetOnlineApps(string orderBy, Ufida.T.EAP.AppStore.DTO.OrderbyType orderType, int count);

        System.Collections.Generic.IList<Ufida.T.EAP.AppStore.DTO.AppInformationDTO> GetBuyApps(string appId);

        System.Collections.Generic.IList<Ufida.T.EAP.AppStore.DTO.AppInformationDTO> GetAndUpdateBuyApps();

        System.Collections.Generic.IList<Ufida.T.EAP.AppStore.DTO.SetupAppDTO> GetSetupApps();

        Ufida.T.EAP.AppStore.DTO.AppInformationDTO GetAppInformation(string appId);

        string GetAppDownLoadUrl(string appId);

        void UpdateSetupNum(Ufida.T.EAP.AppStore.DTO.AppInformationDTO app, int num);

        /// <summary>Whether the app's paid period is over (an app not paid for has none).</summary>
        bool IsPassedExpiryDate(string appId);

        string GetTryDate(string appId);
    }
}
