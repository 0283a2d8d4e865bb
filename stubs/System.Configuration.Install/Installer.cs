// Stand-in for the framework's System.Configuration.Install off Windows: Mono's Installer.Install
// runs no child installer. Only the members that src/ and the other stand-ins call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;

namespace System.Configuration.Install
{
    public delegate void InstallEventHandler(object sender, InstallEventArgs e);

    public class InstallEventArgs : EventArgs
    {
    }

    public class InstallContext
    {
        public StringDictionary Parameters { get; } = new StringDictionary();
    }

    public class Installer : Component
    {
        public List<Installer> Installers { get; } = new List<Installer>();
        public InstallContext Context { get; set; }
        public Installer Parent { get; set; }
        public event InstallEventHandler AfterInstall;

        /// <summary>Installs each child installer with this Context, then raises AfterInstall.</summary>
        public virtual void Install(IDictionary stateSaver)
        {
            foreach (Installer installer in Installers)
            {
                installer.Context = Context;
                installer.Parent = this;
                installer.Install(stateSaver);
            }
            AfterInstall?.Invoke(this, new InstallEventArgs());
        }

        public virtual void Uninstall(IDictionary savedState)
        {
            foreach (Installer installer in Installers)
            {
                installer.Context = Context;
                installer.Uninstall(savedState);
            }
        }
    }
}
