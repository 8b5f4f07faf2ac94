// Stand-in for the cloud link's online-address reporter (Ufida.T.EAP.NetJoin.Interface.INetJoinIPReporter).
namespace Ufida.T.EAP.NetJoin.Interface
{
    public interface INetJoinIPReporter
    {
        /// <summary>Starts reporting this server's online address to the cloud (095's AfterStarted).</summary>
        void StartWorking();

        void EndWorking();
    }
}
