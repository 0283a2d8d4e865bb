// Stand-in for the framework's installutil.exe: installutil [/u] <assembly> runs the assembly's
// public [RunInstaller(true)] installers, with assemblypath set to the assembly's full path.
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.IO;
using System.Linq;
using System.Reflection;

static class Program
{
    static int Main(string[] args)
    {
        bool uninstall = args.Contains("/u");
        string path = Path.GetFullPath(args.Last());
        try
        {
            foreach (Type type in Assembly.LoadFrom(path).GetExportedTypes())
            {
                RunInstallerAttribute run = (RunInstallerAttribute)Attribute.GetCustomAttribute(type, typeof(RunInstallerAttribute));
                if (!typeof(Installer).IsAssignableFrom(type) || run == null || !run.RunInstaller)
                {
                    continue;
                }
                Installer installer = (Installer)Activator.CreateInstance(type);
                installer.Context = new InstallContext();
                installer.Context.Parameters["assemblypath"] = path;
                Console.WriteLine("{0} {1} from {2}", uninstall ? "Uninstalling" : "Installing", type.FullName, path);
                if (uninstall)
                {
                    // Uninstall gets null saved state, and a failed install is not rolled back,
                    // where installutil keeps state in an InstallState file and rolls back on
                    // failure.
                    installer.Uninstall(null);
                }
                else
                {
                    installer.Install(new Hashtable());
                }
            }
            Console.WriteLine(uninstall ? "The uninstall has completed." : "The install has completed.");
            return 0;
        }
        catch (Exception e)
        {
            Console.WriteLine("The installation failed: {0}", e);
            return 1;
        }
    }
}
