// Stand-in for the cloud link's configuration (Ufida.T.EAP.NetJoin.DTO.ConfigItem).
namespace Ufida.T.EAP.NetJoin.DTO
{
    [System.Serializable]
    public class ConfigItem
    {
        public ConfigItem()
        {
            CldServer = new CldServerItem();
        }

        /// <summary>The address of the cloud's data proxy.</summary>
        public string DataHttp { get; set; }

        /// <summary>host[:port] that serves the light-app packages (/lightappsource/...).</summary>
        public string LightAppHost { get; set; }

        /// <summary>The cloud's database server.</summary>
        public CldServerItem CldServer { get; set; }
    }
}
