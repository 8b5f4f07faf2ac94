// Stand-in for the platform's person (employee) archive service (Ufida.T.AA.Interface.IPersonService).
namespace Ufida.T.AA.Interface
{
    public interface IPersonService
    {
        /// <summary>The persons matching the where-fragment.</summary>
        System.Collections.IList FindList(string where);
    }
}
