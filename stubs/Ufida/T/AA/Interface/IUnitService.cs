// Stand-in for the platform archives' unit service (Ufida.T.AA.Interface.IUnitService).
using System.Collections;

namespace Ufida.T.AA.Interface
{
    public interface IUnitService
    {
        /// <summary>The unit DTOs that meet the OQL condition.</summary>
        IList FindList(string whereOql);
        /// <summary>The unit DTOs that meet the condition, with the fields named (and their references to that level).</summary>
        IList FindListWithLevel(string fields, string where, int level);
    }
}
