// Stand-in for the cloud link's registry of customer servers (Ufida.T.EAP.NetJoin.Interface.INetJoinIPRecive).
namespace Ufida.T.EAP.NetJoin.Interface
{
    public interface INetJoinIPRecive
    {
        /// <summary>Records the address from which the enterprise's server registers.</summary>
        void RegCleintHost(string tplushost, string ip);

        /// <summary>The URL of the enterprise's server.</summary>
        string GetMelrilinHost(string orgId);

        /// <summary>Starts receiving the addresses that servers share (095's AfterStarted).</summary>
        void StartLoading();
    }
}
