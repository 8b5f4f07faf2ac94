// Stand-in for the app store's start-up (Ufida.T.EAP.AppStore.LANVAVIA.InitWebAppManager): no store apps are installed here, so it only notes that it ran.
namespace Ufida.T.EAP.AppStore.LANVAVIA
{
    public static class InitWebAppManager
    {
        public static bool Initialized { get; private set; }

        public static void Initialize()
        {
            Initialized = true;
        }
    }
}
