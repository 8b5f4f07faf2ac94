// Stand-in for the platform's message channel (Ufida.T.EAP.MessageCenter.DTO.MessageType): e-mail, SMS or internal message.
namespace Ufida.T.EAP.MessageCenter.DTO
{
    public enum MessageType
    {
        Email,
        SMS,
        InnerMsg
    }
}
