// Stand-in for the platform's refresh of the service host after an account set changed (Ufida.T.SM.VersionControl.Interface.LANVAVIA
// .IServerRefresh).
namespace Ufida.T.SM.VersionControl.Interface.LANVAVIA
{
    public interface IServerRefresh
    {
        void RefreshDBConnection();
        void ClearCache();
    }
}
