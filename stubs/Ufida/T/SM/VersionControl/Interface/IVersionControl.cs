// Stand-in for the platform's edition control of an account set (Ufida.T.SM.VersionControl.Interface.IVersionControl).
namespace Ufida.T.SM.VersionControl.Interface
{
    public interface IVersionControl
    {
        /// <summary>Sets the account set's edition and version to those given.</summary>
        void VersionControl(Ufida.T.EAP.DataStruct.Context.AccountStruct account);
    }
}
