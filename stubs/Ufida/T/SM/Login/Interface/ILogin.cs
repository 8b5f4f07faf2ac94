// Stand-in for the platform's login service (Ufida.T.SM.Login.Interface.ILogin).
namespace Ufida.T.SM.Login.Interface
{
    public interface ILogin
    {
        void UnRegister();

        int GetDogState();

        System.Data.DataTable GetSiteTable();

        bool IsBizFiPack();

        /// <summary>Removes the user's single sign-on link to the cloud space (ESN).</summary>
        bool SSORemoveAssociateForEsn(string userId);
    }
}
