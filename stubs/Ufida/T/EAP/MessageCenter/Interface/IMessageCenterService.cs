// Stand-in for the platform's message-center service (Ufida.T.EAP.MessageCenter.Interface.IMessageCenterService).
namespace Ufida.T.EAP.MessageCenter.Interface
{
    public interface IMessageCenterService
    {
        void HostInit();

        int GetMessageCount(string whereString);

        /// <summary>Whether the account has set up that message channel.</summary>
        bool CheckSettings(Ufida.T.EAP.MessageCenter.DTO.MessageType messageType);

        /// <summary>The message center's settings of the type given (e.g. HostAddressSetting).</summary>
        object GetSettings(System.Type settingType);
    }
}
