// Stand-in for the platform's default backup folder setting (Ufida.T.EAP.DataStruct.Account.DefaultBackUpPathInfo).
using System;

namespace Ufida.T.EAP.DataStruct.Account
{
    [Serializable]
    public class DefaultBackUpPathInfo
    {
        public string BackUpPath { get; set; }
    }
}
