// Stand-in for the platform's recalculation of option expressions (Ufida.T.SM.AccountOption.Interface.IOptExpressionService).
namespace Ufida.T.SM.AccountOption.Interface
{
    public interface IOptExpressionService
    {
        void ExecuteOptionOperator();
        void ExcuteOptExpressions(Ufida.T.SM.AccountInfo.DTO.AccInformationDTO option);
    }
}
