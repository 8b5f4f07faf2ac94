// Stand-in for the platform's option expressions (implements IOptExpressionService): options are plain rows of sm_accinformation
// with no expressions derived from them, so there is nothing to recalculate.
namespace Ufida.T.SM.AccountOption.Interface
{
    public class OptExpressionService : IOptExpressionService
    {
        public void ExecuteOptionOperator()
        {
        }

        public void ExcuteOptExpressions(Ufida.T.SM.AccountInfo.DTO.AccInformationDTO option)
        {
        }
    }
}
