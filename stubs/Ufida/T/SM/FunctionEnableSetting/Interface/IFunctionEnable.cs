// Stand-in for the function-enable service interface (Ufida.T.SM.FunctionEnableSetting.Interface.IFunctionEnable): when a module's function was enabled.
using Ufida.T.SM.AccountInfo.DTO;

namespace Ufida.T.SM.FunctionEnableSetting.Interface
{
    public interface IFunctionEnable
    {
        /// <summary>Whether the module's function is enabled.</summary>
        bool IsEnable(string functionName);
        AccInformationDTO GetAccountInfo(string moduleName, string functionName);
        System.Collections.Generic.IList<AccInformationDTO> FindList();
        /// <summary>Applies the enable state of every function to the account database (after an upgrade).</summary>
        void DoAllFunctionOperator(string dsName);
        System.Collections.Generic.IList<AccInformationDTO> FindAllFunList(string dsName);
        /// <summary>The functions in the order their enabling is applied.</summary>
        System.Collections.Generic.IList<AccInformationDTO> OrderFunList(System.Collections.Generic.IList<AccInformationDTO> funList);
    }
}
