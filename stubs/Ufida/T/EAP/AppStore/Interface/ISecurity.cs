// Stand-in for the app store's security service (Ufida.T.EAP.AppStore.Interface.ISecurity): whether a paid component may be opened.
namespace Ufida.T.EAP.AppStore.Interface
{
    public interface ISecurity
    {
        void Open(string componentName);
    }
}
