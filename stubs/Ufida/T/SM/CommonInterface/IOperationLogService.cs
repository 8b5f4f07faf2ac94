// Stand-in for the platform's operation-log service (Ufida.T.SM.CommonInterface.IOperationLogService).
using Ufida.T.EAP.CommonDTO;

namespace Ufida.T.SM.CommonInterface
{
    public interface IOperationLogService
    {
        void AddLog(BringType bringType, string moduleName, string menuCode, string optName, Status status, string objectName = "", string description = "");
    }
}
