// Stand-in for the platform's client constants (Ufida.T.EAP.Aop.Client.ClientConstants): the host of the
// services this program calls, a setting (environment UFIDAT_SERVICE_HOST or appSetting "nowUseHost"), this machine by default.
using System;
using System.Configuration;

namespace Ufida.T.EAP.Aop.Client
{
    public static class ClientConstants
    {
        public static string nowUseHost = System.Environment.GetEnvironmentVariable("UFIDAT_SERVICE_HOST")
            ?? ConfigurationManager.AppSettings["nowUseHost"] ?? "127.0.0.1";

        /// <summary>The port of the product's service host: the one service host of this machine (ServerConstants.UpgradePort).</summary>
        public static int YYTPort = Ufida.T.EAP.Aop.Server.ServerConstants.UpgradePort;
        public static int CGTPort = Ufida.T.EAP.Aop.Server.ServerConstants.UpgradePort;
        public static int GMTPort = Ufida.T.EAP.Aop.Server.ServerConstants.UpgradePort;
        public static int YWTPort = Ufida.T.EAP.Aop.Server.ServerConstants.UpgradePort;
        public static int CWTPopPort = Ufida.T.EAP.Aop.Server.ServerConstants.UpgradePort;
        public static int CWTProPort = Ufida.T.EAP.Aop.Server.ServerConstants.UpgradePort;
    }
}
