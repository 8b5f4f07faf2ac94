// Stand-in for the platform's cache service factory (Ufida.T.EAP.Cache.Service.CacheServiceFactory): the stand-in keeps
// no shared cache, so a server process has nothing to set up.
namespace Ufida.T.EAP.Cache.Service
{
    public static class CacheServiceFactory
    {
        public static void InitService()
        {
        }
    }
}
