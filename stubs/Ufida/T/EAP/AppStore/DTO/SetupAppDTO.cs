// Stand-in for the app store's record of an app set up in an account set (Ufida.T.EAP.AppStore.DTO.SetupAppDTO).
using System;

namespace Ufida.T.EAP.AppStore.DTO
{
    [Serializable]
    public class SetupAppDTO
    {
        public string AppID { get; set; }

        public string Version { get; set; }
    }
}
