// Stand-in for the platform's error description (Ufida.T.EAP.Global.Interface.UFIDA.U9.EAP.Base.ErrorInfo.IErrorInfo), which the report pages name in an alias.
namespace Ufida.T.EAP.Global.Interface.UFIDA.U9.EAP.Base.ErrorInfo
{
    public interface IErrorInfo
    {
        string ErrorCode { get; }
        string ErrorMessage { get; }
    }
}
