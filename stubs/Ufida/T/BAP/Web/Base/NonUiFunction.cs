// Stand-in for the platform's "no toolbar functions" of a read-only voucher page (Ufida.T.BAP.Web.Base.NonUiFunction).
namespace Ufida.T.BAP.Web.Base
{
    public class NonUiFunction : UiFunction
    {
        public override bool HasFunctions
        {
            get { return false; }
        }
    }
}
