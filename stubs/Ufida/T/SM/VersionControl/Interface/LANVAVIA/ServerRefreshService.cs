// Stand-in for the platform's service-host refresh (implements IServerRefresh): the data stand-in opens a connection for each
// statement and keeps no cache of account data, so there is nothing to reopen or clear.
namespace Ufida.T.SM.VersionControl.Interface.LANVAVIA
{
    public class ServerRefreshService : IServerRefresh
    {
        public void RefreshDBConnection()
        {
        }

        public void ClearCache()
        {
        }
    }
}
