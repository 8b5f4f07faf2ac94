// Stand-in for the platform's client constants (Ufida.T.EAP.Aop.Client.ClientConstants): the host of the
// services this program calls, a setting (environment UFIDAT_SERVICE_HOST or appSetting "nowUseHost"), this machine by default.
using System;
using System.Configuration;

namespace Ufida.T.EAP.Aop.Client
{
    public static class ClientConstants
    {
        public static string nowUseHost = Environment.GetEnvironmentVariable("UFIDAT_SERVICE_HOST")
            ?? ConfigurationManager.AppSettings["nowUseHost"] ?? "127.0.0.1";
    }
}
