// Stand-in for the platform's workflow audit service (Ufida.T.EAP.WF.Interface.IWFAuditService).
namespace Ufida.T.EAP.WF.Interface
{
    public interface IWFAuditService
    {
        /// <summary>Whether workflow tasks wait on the user.</summary>
        bool CheckHasUnHandledWFTasksByUserID(string userId);

        bool CheckHasUnHandledWFTasksByBizCode(string bizCode);

        string GetConditionDescription(string planID);

        bool CheckHasInProcess(string bizCode);

        bool ClearUnHandledTaskAndSubmitLogs(string bizCode);
    }
}
