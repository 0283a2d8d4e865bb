/*
 * Installer found by installation tools through RunInstaller(true); its designer part registers
 * NorvaVo to run as LocalSystem with automatic start, and once installed the service is started at
 * once.
 */
using System.Configuration.Install;
using System.ServiceProcess;

namespace NorvaVo
{
    [System.ComponentModel.RunInstaller(true)]
    public partial class ProjectInstaller : System.Configuration.Install.Installer
    {
        public ProjectInstaller()
        {
            InitializeComponent();
        }

        private void serviceProcessInstaller1_AfterInstall(object sender, InstallEventArgs e)
        {

        }

        private void serviceInstaller1_AfterInstall(object sender, InstallEventArgs e)
        {
            using (System.ServiceProcess.ServiceController sc = new
            System.ServiceProcess.ServiceController(serviceInstaller1.ServiceName))
            {
                // Start only sends the start request; it does not wait for the Running state.
                sc.Start();
            }
        }
    }
}
