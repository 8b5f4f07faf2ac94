// Stand-in for the platform's row-permission helper (Ufida.T.BAP.Base.IAuthHelper).
namespace Ufida.T.BAP.Base
{
    public interface IAuthHelper
    {
        /// <summary>A "select id from ..." of the rows the signed-in user may see under the permission code.</summary>
        string GetRowAuth(string authCode);
    }
}
