using System.Collections;
using System.Configuration.Install;
using System.IO;
using NorvaVo;
using Xunit;

public class InstallerTests
{
    [Fact]
    public void InstallRegistersAndStartsTheServiceAndUninstallRemovesIt()
    {
        using (StandInWindows windows = new StandInWindows(1))
        {
            ProjectInstaller installer = new ProjectInstaller();
            installer.Context = new InstallContext();
            installer.Context.Parameters["assemblypath"] = "/bin/true";

            installer.Install(new Hashtable());
            // Running, not the Stopped that ServiceInstaller writes, means the install also
            // started the service; in the stub, starting runs ImagePath, so /bin/true keeps that
            // harmless.
            Assert.Equal(new[] { "Status=Running", "ImagePath=/bin/true", "DisplayName=NorvaVo",
                "Description=BRIVELOR MOC IAP Service", "StartType=Automatic", "Account=LocalSystem" },
                File.ReadAllLines(windows.ServiceFile("NorvaVo")));

            installer.Uninstall(null);
            Assert.False(File.Exists(windows.ServiceFile("NorvaVo")));
        }
    }
}
