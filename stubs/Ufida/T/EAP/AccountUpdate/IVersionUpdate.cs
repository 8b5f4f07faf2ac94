// Stand-in for the platform's account upgrade service (Ufida.T.EAP.AccountUpdate.IVersionUpdate).
namespace Ufida.T.EAP.AccountUpdate
{
    public interface IVersionUpdate
    {
        void SetUserInfo(Ufida.T.EAP.DataStruct.Context.UserInfo user);
    }
}
