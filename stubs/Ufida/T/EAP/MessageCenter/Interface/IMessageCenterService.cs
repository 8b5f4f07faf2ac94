// Stand-in for the platform's message-center service (Ufida.T.EAP.MessageCenter.Interface.IMessageCenterService).
namespace Ufida.T.EAP.MessageCenter.Interface
{
    public interface IMessageCenterService
    {
        void HostInit();

        int GetMessageCount(string whereString);
    }
}
