// Stand-in for the platform's application-event handler contract (Ufida.T.EAP.AppBase.IAppHandler): a plug-in that
// an app event calls with its sender and data.
namespace Ufida.T.EAP.AppBase
{
    public interface IAppHandler
    {
        void AppEventHandler(object sender, AppEventArgs e);
    }
}
