// Stand-in for the platform's server constants (Ufida.T.EAP.Aop.Server.ServerConstants): the port of the upgrade
// service (095), a setting (environment UFIDAT_UPGRADE_PORT or appSetting "UpgradePort"), 20600 by default.
using System;
using System.Configuration;

namespace Ufida.T.EAP.Aop.Server
{
    public class ServerConstants
    {
        public static int UpgradePort = int.Parse(Environment.GetEnvironmentVariable("UFIDAT_UPGRADE_PORT")
            ?? ConfigurationManager.AppSettings["UpgradePort"] ?? "20600");

        /// <summary>The ports this server process hosts services on (095 sets the first).</summary>
        public static int[] ports = new int[1];

        private readonly int port;

        public ServerConstants(int port)
        {
            this.port = port;
        }

        public void Init()
        {
            ports[0] = port;
        }
    }
}
