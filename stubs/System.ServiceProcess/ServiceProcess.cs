// Stand-in for the framework's System.ServiceProcess off Windows, where Mono's throws or does
// nothing. The service database is the folder services inside WINDIR (the stand-in Windows
// folder): one file a service, named by its service name, of Name=Value lines. Only the members
// that src/ calls.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

namespace System.ServiceProcess
{
    public enum ServiceControllerStatus
    {
        Stopped = 1, StartPending = 2, StopPending = 3, Running = 4,
        ContinuePending = 5, PausePending = 6, Paused = 7
    }

    public enum ServiceAccount { LocalService = 0, NetworkService = 1, LocalSystem = 2, User = 3 }

    public enum ServiceStartMode { Boot = 0, System = 1, Automatic = 2, Manual = 3, Disabled = 4 }

    public class ServiceBase : Component
    {
        public string ServiceName { get; set; }

        protected virtual void OnStart(string[] args)
        {
        }

        protected virtual void OnStop()
        {
        }

        /// <summary>The host: starts each service, waits for Ctrl+C, then stops each.</summary>
        public static void Run(ServiceBase[] services)
        {
            ManualResetEvent stop = new ManualResetEvent(false);
            Console.CancelKeyPress += (sender, e) => { e.Cancel = true; stop.Set(); };
            foreach (ServiceBase service in services)
            {
                service.OnStart(new string[0]);
            }
            stop.WaitOne();
            foreach (ServiceBase service in services)
            {
                service.OnStop();
            }
        }
    }

    public class ServiceController : Component
    {
        public ServiceController(string name)
        {
            ServiceName = name;
        }

        public string ServiceName { get; }

        public ServiceControllerStatus Status
        {
            // The status is read from the file on every get, and a missing service throws
            // FileNotFoundException, where System.ServiceProcess caches the status until Refresh
            // and throws InvalidOperationException.
            get { return (ServiceControllerStatus)Enum.Parse(typeof(ServiceControllerStatus), Read(ServiceName)["Status"]); }
        }

        public static ServiceController[] GetServices()
        {
            if (!Directory.Exists(Folder))
            {
                return new ServiceController[0];
            }
            return Directory.GetFiles(Folder).Select(f => new ServiceController(Path.GetFileName(f))).ToArray();
        }

        /// <summary>Launches the service's ImagePath and marks it Running.</summary>
        public void Start()
        {
            if (!File.Exists(PathOf(ServiceName)))
            {
                throw new InvalidOperationException("Service " + ServiceName + " was not found on computer '.'.");
            }
            Dictionary<string, string> values = Read(ServiceName);
            Process.Start(values["ImagePath"]);
            // Running is recorded at once, where the framework's Start returns while the service
            // may still be StartPending.
            values["Status"] = ServiceControllerStatus.Running.ToString();
            Write(ServiceName, values);
        }

        internal static string Folder
        {
            get { return Path.Combine(Environment.GetEnvironmentVariable("WINDIR"), "services"); }
        }

        internal static string PathOf(string name)
        {
            return Path.Combine(Folder, name);
        }

        internal static Dictionary<string, string> Read(string name)
        {
            Dictionary<string, string> values = new Dictionary<string, string>();
            foreach (string line in File.ReadAllLines(PathOf(name)))
            {
                int equals = line.IndexOf('=');
                values[line.Substring(0, equals)] = line.Substring(equals + 1);
            }
            return values;
        }

        internal static void Write(string name, Dictionary<string, string> values)
        {
            Directory.CreateDirectory(Folder);
            File.WriteAllLines(PathOf(name), values.Select(v => v.Key + "=" + v.Value));
        }
    }

    public class ServiceProcessInstaller : Installer
    {
        public ServiceAccount Account { get; set; }
        public string Username { get; set; }
        public string Password { get; set; }
    }

    public class ServiceInstaller : Installer
    {
        public string ServiceName { get; set; }
        public string DisplayName { get; set; }
        public string Description { get; set; }
        public ServiceStartMode StartType { get; set; }

        /// <summary>Registers the service, stopped, then raises AfterInstall.</summary>
        public override void Install(IDictionary stateSaver)
        {
            ServiceProcessInstaller process = Parent.Installers.OfType<ServiceProcessInstaller>().First();
            Dictionary<string, string> values = new Dictionary<string, string>();
            values["Status"] = ServiceControllerStatus.Stopped.ToString();
            values["ImagePath"] = Context.Parameters["assemblypath"];
            values["DisplayName"] = DisplayName;
            values["Description"] = Description;
            values["StartType"] = StartType.ToString();
            values["Account"] = process.Account.ToString();
            // An existing record is overwritten, where the framework's install fails for a service
            // that already exists.
            ServiceController.Write(ServiceName, values);
            base.Install(stateSaver);
        }

        public override void Uninstall(IDictionary savedState)
        {
            File.Delete(ServiceController.PathOf(ServiceName));
            base.Uninstall(savedState);
        }
    }
}
