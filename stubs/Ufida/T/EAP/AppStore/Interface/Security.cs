// Stand-in implementation of the app store's security service: no app store can be reached and nothing is paid for here, so opening
// any paid component is refused as the demo edition ("SysManage_DemoEdition").
namespace Ufida.T.EAP.AppStore.Interface
{
    public class Security : ISecurity
    {
        public void Open(string componentName)
        {
            throw new Ufida.T.EAP.ErrorInfo.BusinessException("SysManage_DemoEdition", componentName, "demo edition: " + componentName + " is not paid for");
        }
    }
}
