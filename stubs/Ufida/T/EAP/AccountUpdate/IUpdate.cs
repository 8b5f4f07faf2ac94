// Stand-in for the platform's account upgrade/restore helper service (Ufida.T.EAP.AccountUpdate.IUpdate): what a backup file says of itself.
namespace Ufida.T.EAP.AccountUpdate
{
    public interface IUpdate
    {
        /// <summary>The description kept with the backup (folder, file name) on the database server, and on this machine.</summary>
        BackupFileAdditionalInfo GetBackupFileAdditionalInfo(string path, string file);
        BackupFileAdditionalInfo GetLocalBackupFileAdditionalInfo(string path, string file);
    }
}
