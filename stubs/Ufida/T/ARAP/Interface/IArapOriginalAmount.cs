// Stand-in for the platform's AR/AP opening-balance service (Ufida.T.ARAP.Interface.IArapOriginalAmount).
using Ufida.T.EAP.Data;

namespace Ufida.T.ARAP.Interface
{
    public interface IArapOriginalAmount
    {
        /// <summary>The rows of a query over the opening-balance tables.</summary>
        UFTable FindDetailTable(string sql);

        /// <summary>The signed-in user's AR/AP row rights as a condition (" and ..."); empty when the user is not restricted.</summary>
        string GetAuthArapOriginalAmount();
    }
}
