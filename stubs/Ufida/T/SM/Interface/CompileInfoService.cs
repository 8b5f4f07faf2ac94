// Stand-in for the platform's build information service (implements Ufida.T.SM.Interface.ICompileInfo): the product version is
// the appSetting "ProductVersion" (empty when not set).
using System.Configuration;

namespace Ufida.T.SM.Interface
{
    public class CompileInfoService : ICompileInfo
    {
        public CompileInfoDTO GetCompileInfo()
        {
            return new CompileInfoDTO { ProductVersion = ConfigurationManager.AppSettings["ProductVersion"] ?? "" };
        }
    }
}
