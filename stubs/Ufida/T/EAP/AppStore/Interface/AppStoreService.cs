// Stand-in implementation of the app store's service: no app store can be reached and no app is paid for here, so a restored
// account set has no purchased apps to put back, no cloud account is bound, nothing is bought or set up, and the online
// store's calls fail as an unreachable store does.
using System.Collections.Generic;
using System.Net;
using Ufida.T.EAP.AppStore.DTO;

namespace Ufida.T.EAP.AppStore.Interface
{
    public class AppStoreService : IAppStoreService
    {
        public void AfterRecoveryAccount(string dsName)
        {
        }

        public bool IsRecoveryCurrentAccount()
        {
            return false;
        }

        public bool IsBindCSP()
        {
            return false;
        }

        public bool BindCSP(string name, string psw)
        {
            return false;
        }

        public bool UnBindCSP(string name, string psw)
        {
            return false;
        }

        public bool RegisterCSP(string name, string psw, string email)
        {
            return false;
        }

        public bool CheckRegCSPInfo(string name, string psw, string email)
        {
            return false;
        }

        /// <summary>No cloud sign-on: the address as given.</summary>
        public string GetAutoLoginUrl(string url)
        {
            return url;
        }

        public void CheckWebConnectionState(string url)
        {
            throw Unreachable();
        }

        public IList<AppInformationDTO> GetInstalledApps()
        {
            return new List<AppInformationDTO>();
        }

        public IList<AppInformationDTO> GetOnlineApps(string orderBy, OrderbyType orderType, int count)
        {
            throw Unreachable();
        }

        public IList<AppInformationDTO> GetBuyApps(string appId)
        {
            return new List<AppInformationDTO>();
        }

        public IList<AppInformationDTO> GetAndUpdateBuyApps()
        {
            return new List<AppInformationDTO>();
        }

        public IList<SetupAppDTO> GetSetupApps()
        {
            return new List<SetupAppDTO>();
        }

        public AppInformationDTO GetAppInformation(string appId)
        {
            throw Unreachable();
        }

        public string GetAppDownLoadUrl(string appId)
        {
            throw Unreachable();
        }

        public void UpdateSetupNum(AppInformationDTO app, int num)
        {
            throw Unreachable();
        }

        public bool IsPassedExpiryDate(string appId)
        {
            return true;
        }

        /// <summary>No trial is granted here.</summary>
        public string GetTryDate(string appId)
        {
            return string.Empty;
        }

        private static WebException Unreachable()
        {
            return new WebException("The online app store cannot be reached.", WebExceptionStatus.ConnectFailure);
        }
    }
}
