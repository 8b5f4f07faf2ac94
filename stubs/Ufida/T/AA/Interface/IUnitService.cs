// Stand-in for the platform archives' unit service (Ufida.T.AA.Interface.IUnitService).
using System.Collections;

namespace Ufida.T.AA.Interface
{
    public interface IUnitService
    {
        /// <summary>The unit DTOs that meet the OQL condition.</summary>
        IList FindList(string whereOql);
    }
}
