// Stand-in for the cloud link's channel service (Ufida.T.EAP.NetJoin.Interface.INetJoinChannel).
using Ufida.T.EAP.NetJoin.DTO;

namespace Ufida.T.EAP.NetJoin.Interface
{
    public interface INetJoinChannel
    {
        ConfigItem GetConfig();

        /// <summary>Starts keeping the channel to the cloud alive (095's AfterStarted).</summary>
        void StartWorking();

        void EndWorking();
    }
}
