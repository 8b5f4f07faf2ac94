// Stand-in for the cloud link's configuration manager (Ufida.T.EAP.NetJoin.BE.ConfigManager). The values are settings:
// an environment variable or an appSetting, else this machine: DataHttp (UFIDAT_DATAHTTP, "NetJoin.DataHttp",
// http://127.0.0.1:8080), LightAppHost (UFIDAT_LIGHTAPPHOST, "NetJoin.LightAppHost", 127.0.0.1:8080) and the cloud
// database (UFIDAT_CLOUD_DB, "NetJoin.DataBase", the data stand-in's database).
using System;
using System.Configuration;
using Ufida.T.EAP.Dal;
using Ufida.T.EAP.NetJoin.DTO;

namespace Ufida.T.EAP.NetJoin.BE
{
    public class ConfigManager
    {
        private static readonly ConfigManager instance = new ConfigManager();
        private readonly string dataHttp, lightAppHost, dataBase;

        /// <summary>Reads the settings once.</summary>
        private ConfigManager()
        {
            dataHttp = Setting("UFIDAT_DATAHTTP", "NetJoin.DataHttp") ?? "http://127.0.0.1:8080";
            lightAppHost = Setting("UFIDAT_LIGHTAPPHOST", "NetJoin.LightAppHost") ?? "127.0.0.1:8080";
            dataBase = Setting("UFIDAT_CLOUD_DB", "NetJoin.DataBase") ?? DBSessionFactory.DefaultDataBase;
        }

        public static ConfigManager GetInstance()
        {
            return instance;
        }

        public ConfigItem GetConfig()
        {
            var item = new ConfigItem();
            item.DataHttp = dataHttp;
            item.LightAppHost = lightAppHost;
            item.CldServer.DataBase = dataBase;
            return item;
        }

        private static string Setting(string variable, string appSetting)
        {
            string value = System.Environment.GetEnvironmentVariable(variable);
            return string.IsNullOrEmpty(value) ? ConfigurationManager.AppSettings[appSetting] : value;
        }
    }
}
