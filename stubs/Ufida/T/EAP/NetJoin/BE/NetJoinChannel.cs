// Stand-in for the cloud link's channel service (the platform's implementation of INetJoinChannel): its configuration.
using Ufida.T.EAP.NetJoin.DTO;
using Ufida.T.EAP.NetJoin.Interface;

namespace Ufida.T.EAP.NetJoin.BE
{
    public class NetJoinChannel : INetJoinChannel
    {
        public ConfigItem GetConfig()
        {
            return ConfigManager.GetInstance().GetConfig();
        }

        /// <summary>No cloud proxy is bound to this machine: there is no channel to keep alive.</summary>
        public void StartWorking()
        {
        }

        public void EndWorking()
        {
        }
    }
}
