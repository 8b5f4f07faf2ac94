// Stand-in for the platform's server constants (Ufida.T.EAP.Aop.Server.ServerConstants): the port of the upgrade
// service (095), a setting (environment UFIDAT_UPGRADE_PORT or appSetting "UpgradePort"), 20600 by default.
using System;
using System.Configuration;

namespace Ufida.T.EAP.Aop.Server
{
    public class ServerConstants
    {
        /// <summary>The Cell control in the browser is the unicode build (setting UFIDAT_CELL_UNICODE=1).</summary>
        public static bool isaddnop = System.Environment.GetEnvironmentVariable("UFIDAT_CELL_UNICODE") == "1";

        public static int UpgradePort = int.Parse(System.Environment.GetEnvironmentVariable("UFIDAT_UPGRADE_PORT")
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
