// Stand-in for the platform's voucher state a voucher message is sent at (Ufida.T.SM.MessageCenter.DTO.SendState).
namespace Ufida.T.SM.MessageCenter.DTO
{
    public enum SendState
    {
        Open,
        Audit
    }
}
