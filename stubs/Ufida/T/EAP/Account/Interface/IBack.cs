// Stand-in for the platform's back-office settings service (Ufida.T.EAP.Account.Interface.IBack).
using Ufida.T.EAP.Data;

namespace Ufida.T.EAP.Account.Interface
{
    public interface IBack
    {
        UFTable GetPrintAdditionalInfo(string code);
    }
}
