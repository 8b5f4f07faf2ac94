// Stand-in for the platform's function-lock ("mutex") service (Ufida.T.EAP.Mutex.Interface.IMutex).
using System.Collections.Generic;
using Ufida.T.EAP.Data;

namespace Ufida.T.EAP.Mutex.Interface
{
    public interface IMutex
    {
        /// <summary>Takes the function (menu code) of the account for this session; a MutexException when another session holds a function locked against it.</summary>
        void RegisterFunction(string url, string accountNum, string functionTag);
        void RegisterFunction(string url, string menuCode);
        /// <summary>Releases the function this session took.</summary>
        void LogoutFunction(string url, string accountNum, string functionTag);
        void LogoutFunction(string url, string menuCode);

        List<string> GetFunctionCodes(string menuCode);

        void ApplyFunctions(string[] functionTags, string url, string taskId);

        void CheckUserFunction(string accountId);

        void ClearMutex(string taskId);

        /// <summary>Takes the functions of the menu for the page's task.</summary>
        void RegisterFunctionByTask(string url, string menuCode, string taskId);

        void ClearApplyAsFunctions(string url, List<string> functionTags, string taskId);

        void ClearApplyAsRefresh(string sessionId);

        void ClearApplyAsUserBySession(string sessionId);

        void ClearApplyAsUser();

        void ClearApplyAsUser(string accountNum, string userId);

        /// <summary>The tasks holding locks (state: a Ufida.T.EAP.Mutex.DTO.TaskState, whose part the platform can't reference here).</summary>
        UFTable GetTasks(bool allAccounts, string accountId, string userId, System.Enum state, string functionTag, bool allUsers);

        void ClearMutex(string taskId, string functionTag);
        string GetTaskID(string url, string title, string functionTag);
        void IsMutex(string taskId, string functionTag, out bool mutexState);
    }
}
