// Stand-in for the function-enable service interface (Ufida.T.SM.FunctionEnableSetting.Interface.IFunctionEnable): when a module's function was enabled.
using Ufida.T.SM.AccountInfo.DTO;

namespace Ufida.T.SM.FunctionEnableSetting.Interface
{
    public interface IFunctionEnable
    {
        /// <summary>Whether the module's function is enabled.</summary>
        bool IsEnable(string functionName);
        AccInformationDTO GetAccountInfo(string moduleName, string functionName);
    }
}
