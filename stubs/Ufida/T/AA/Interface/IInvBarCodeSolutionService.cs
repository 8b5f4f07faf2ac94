// Stand-in for the platform archives' barcode scheme service (Ufida.T.AA.Interface.IInvBarCodeSolutionService).
using System.Collections.Generic;
using Ufida.T.AA.DTO;

namespace Ufida.T.AA.Interface
{
    public interface IInvBarCodeSolutionService
    {
        /// <summary>The fields of the scheme (by scheme id, or the scheme of the inventory id).</summary>
        IList<InvBarCodeInfo> GetBarCodeInfos(string id);
        /// <summary>The codes the scheme makes of the rows' values (and the head's).</summary>
        List<string> BarCodeMatch(List<Dictionary<string, string>> details, Dictionary<string, string> head, string menuCode);
        /// <summary>The field values the code holds, by field name.</summary>
        Dictionary<string, string> ParseBarCodeForPrint(string barCode, string menuCode, string solutionId);
    }
}
