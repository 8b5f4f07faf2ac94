// Stand-in for the platform's function-lock ("mutex") service (Ufida.T.EAP.Mutex.Interface.IMutex).
using System.Collections.Generic;

namespace Ufida.T.EAP.Mutex.Interface
{
    public interface IMutex
    {
        List<string> GetFunctionCodes(string menuCode);

        void ApplyFunctions(string[] functionTags, string url, string taskId);

        void CheckUserFunction(string accountId);

        void ClearMutex(string taskId);

        void ClearApplyAsRefresh(string sessionId);

        void ClearApplyAsUserBySession(string sessionId);

        void ClearApplyAsUser();
    }
}
