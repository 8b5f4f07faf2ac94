// Stand-in implementation of the platform's account upgrade/restore helper (IUpdate): what a backup (a .zip made by IBack's
// backup) says of the account set it holds. The folder it would be unpacked to is not needed: the restore reads the .zip itself.
namespace Ufida.T.EAP.AccountUpdate
{
    public class UpdateService : IUpdate
    {
        public BackupFileAdditionalInfo GetBackupFileAdditionalInfo(string path, string file)
        {
            return Ufida.T.EAP.Account.Interface.BackService.ReadInfo(path);
        }

        public BackupFileAdditionalInfo GetLocalBackupFileAdditionalInfo(string path, string file)
        {
            return Ufida.T.EAP.Account.Interface.BackService.ReadInfo(path);
        }
    }
}
