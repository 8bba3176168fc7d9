// Stand-in for the framework's System.Configuration.Install, built on Linux in its place: installers
// that run their child installers, and AssemblyInstaller, which runs the [RunInstaller(true)]
// installers of an assembly.
using System;
using System.Collections;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Reflection;

namespace System.Configuration.Install
{
    public delegate void InstallEventHandler(object sender, InstallEventArgs e);

    public class InstallEventArgs : EventArgs
    {
        public InstallEventArgs(IDictionary savedState) { SavedState = savedState; }
        public IDictionary SavedState { get; private set; }
    }

    public class InstallerCollection : Collection<Installer>
    {
        private readonly Installer owner;
        internal InstallerCollection(Installer owner) { this.owner = owner; }

        public void AddRange(Installer[] value)
        {
            foreach (Installer installer in value) Add(installer);
        }

        protected override void InsertItem(int index, Installer item)
        {
            item.Parent = owner;
            base.InsertItem(index, item);
        }
    }

    public class Installer : Component
    {
        private InstallerCollection installers;

        public InstallerCollection Installers
        {
            get { return installers ?? (installers = new InstallerCollection(this)); }
        }

        public Installer Parent { get; internal set; }

        public event InstallEventHandler AfterInstall;

        /// <summary>
        /// Raises no BeforeInstall event, unlike the framework's Installer.Install, which also
        /// throws ArgumentException when the state dictionary is null.
        /// </summary>
        public virtual void Install(IDictionary stateSaver)
        {
            foreach (Installer installer in Installers) installer.Install(stateSaver);
            OnAfterInstall(stateSaver);
        }

        /// <summary>
        /// Raises no Committing or Committed events, while the framework's Installer.Commit does.
        /// </summary>
        public virtual void Commit(IDictionary savedState)
        {
            foreach (Installer installer in Installers) installer.Commit(savedState);
        }

        public virtual void Uninstall(IDictionary savedState)
        {
            foreach (Installer installer in Installers.Reverse()) installer.Uninstall(savedState);
        }

        protected virtual void OnAfterInstall(IDictionary savedState)
        {
            if (AfterInstall != null) AfterInstall(this, new InstallEventArgs(savedState));
        }
    }

    public class AssemblyInstaller : Installer
    {
        /// <summary>
        /// The command line is dropped and UseNewContext does nothing in this stub; the framework's
        /// AssemblyInstaller builds its Context from the command line.
        /// </summary>
        public AssemblyInstaller(string fileName, string[] commandLine) { Path = fileName; }

        public string Path { get; private set; }
        public bool UseNewContext { get; set; }

        public override void Install(IDictionary stateSaver) { LoadInstallers(); base.Install(stateSaver); }
        public override void Commit(IDictionary savedState) { LoadInstallers(); base.Commit(savedState); }
        public override void Uninstall(IDictionary savedState) { LoadInstallers(); base.Uninstall(savedState); }

        private void LoadInstallers()
        {
            if (Installers.Count > 0) return;
            foreach (Type type in Assembly.LoadFrom(Path).GetExportedTypes())
            {
                RunInstallerAttribute run = (RunInstallerAttribute)Attribute.GetCustomAttribute(type, typeof(RunInstallerAttribute));
                if (run != null && run.RunInstaller && typeof(Installer).IsAssignableFrom(type))
                    Installers.Add((Installer)Activator.CreateInstance(type));
            }
        }
    }
}
