// Stand-in for the platform's row-permission helper (implements Ufida.T.BAP.Base.IAuthHelper): no row-permission rule is kept
// for any user here, so no permission code restricts rows (null: no limit).
namespace Ufida.T.BAP.Base
{
    public class AuthHelper : IAuthHelper
    {
        public string GetRowAuth(string authCode)
        {
            return null;
        }
    }
}
