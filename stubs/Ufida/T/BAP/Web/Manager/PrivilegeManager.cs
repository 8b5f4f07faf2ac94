// Stand-in for the platform's data-rights helper of a function (Ufida.T.BAP.Web.Manager.PrivilegeManager): the stand-in keeps no
// row-level data rights, so the condition it adds to a document's filter lets every row through.
namespace Ufida.T.BAP.Web.Manager
{
    public class PrivilegeManager
    {
        public PrivilegeManager()
        {
        }

        public PrivilegeManager(string functionCode)
        {
            FunctionCode = functionCode;
        }

        public string FunctionCode { get; private set; }

        public string GetAuthString(string documentId)
        {
            return "1=1";
        }

        /// <summary>The signed-in user's row rights on the DTO as a condition: every row (no row rights are kept).</summary>
        public string GetRowAuthSql(string dtoName)
        {
            return "1=1";
        }
    }
}
