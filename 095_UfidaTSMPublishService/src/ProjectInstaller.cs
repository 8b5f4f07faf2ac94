/*
 * Installer found through RunInstaller when Program installs; its designer part registers an
 * automatically started LocalSystem service.
 */
using System.ComponentModel;
using System.Configuration.Install;

namespace Ufida.T.SM.PublishService
{
    [RunInstaller(true)]
    public partial class ProjectInstaller : Installer
    {
        public ProjectInstaller()
        {
            InitializeComponent();
        }
        private void ProjectInstaller_AfterInstall(object sender, InstallEventArgs e)
        {
            
        }
    }
}
