/*
 * Installs the service under the name EvdeVik to run as LocalSystem with automatic start, and
 * starts it as soon as installation finishes.
 */
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.ServiceProcess;

namespace EvdeVik_Service
{
    /// <summary>
    /// RunInstaller(true) lets installer tools find and run this class.
    /// </summary>
    [RunInstaller(true)]
    public class ProjectInstaller : Installer
    {
        private System.ComponentModel.IContainer components;
        private System.ServiceProcess.ServiceProcessInstaller HGProcessInstaller;
        private System.ServiceProcess.ServiceInstaller EvdeVikInstaller;

        public ProjectInstaller()
        {
            InitializeComponent();
        }

        public System.Collections.IDictionary savedState { get; private set; }
        /// <summary>
        /// Starting the service here lets it run right after install without a reboot.
        /// </summary>
        private void EvdeVikInstaller_AfterInstall(object sender, InstallEventArgs e)
        {
            base.OnAfterInstall(savedState);
            using (System.ServiceProcess.ServiceController sc = new ServiceController(EvdeVikInstaller.ServiceName))
            { sc.Start(); }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.HGProcessInstaller = new System.ServiceProcess.ServiceProcessInstaller();
            this.EvdeVikInstaller = new System.ServiceProcess.ServiceInstaller();
            // 
            // HGProcessInstaller
            // 
            this.HGProcessInstaller.Account = System.ServiceProcess.ServiceAccount.LocalSystem;
            this.HGProcessInstaller.Password = null;
            this.HGProcessInstaller.Username = null;
            // 
            // EvdeVikInstaller
            // 
            this.EvdeVikInstaller.ServiceName = "EvdeVik";
            this.EvdeVikInstaller.StartType = System.ServiceProcess.ServiceStartMode.Automatic;
            this.EvdeVikInstaller.AfterInstall += new System.Configuration.Install.InstallEventHandler(this.EvdeVikInstaller_AfterInstall);
            // 
            // ProjectInstaller
            // 
            this.Installers.AddRange(new System.Configuration.Install.Installer[] {
            this.HGProcessInstaller,
            this.EvdeVikInstaller});
        }
    }
}
