// Stand-in for the Windows service control manager, built on Linux in place of the framework's
// System.ServiceProcess. A service is a file named after it in the folder SCM_DIR (default: scm
// under the temp folder): its first line is the exe's path, its second, while it runs, the id of
// the "mono <exe>" process that runs it. stubs/sc reads the same folder.
using System;
using System.Collections;
using System.ComponentModel;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace System.ServiceProcess
{
    public enum ServiceControllerStatus { Stopped = 1, StartPending, StopPending, Running, ContinuePending, PausePending, Paused }
    public enum ServiceAccount { LocalService, NetworkService, LocalSystem, User }
    public enum ServiceStartMode { Boot, System, Automatic, Manual, Disabled }

    public class ServiceBase : Component
    {
        private EventLog eventLog;

        public string ServiceName { get; set; }

        public virtual EventLog EventLog
        {
            get { return eventLog ?? (eventLog = new EventLog("Application") { Source = ServiceName }); }
        }

        protected virtual void OnStart(string[] args) { }
        protected virtual void OnStop() { }

        /// <summary>Starts the service and keeps the process alive while it runs; Stop ends the process.</summary>
        public static void Run(ServiceBase service)
        {
            service.OnStart(new string[0]);
            Thread.Sleep(Timeout.Infinite);
        }
    }

    public class ServiceController : Component
    {
        private readonly string name;

        public ServiceController(string name) { this.name = name; }

        public ServiceControllerStatus Status
        {
            get { return ServiceEntries.ProcessId(name) > 0 ? ServiceControllerStatus.Running : ServiceControllerStatus.Stopped; }
        }

        public void Start()
        {
            string exe = ServiceEntries.Read(name)[0];
            ProcessStartInfo start = new ProcessStartInfo("/bin/sh", "-c 'setsid mono \"$0\" </dev/null >/dev/null 2>&1 & echo $!' \"" + exe + "\"")
            {
                WorkingDirectory = Path.GetDirectoryName(exe),
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            using (Process shell = Process.Start(start))
            {
                File.WriteAllLines(ServiceEntries.Entry(name), new[] { exe, shell.StandardOutput.ReadLine() });
                shell.WaitForExit();
            }
        }

        public void Stop() { ServiceEntries.Stop(name); }

        public void WaitForStatus(ServiceControllerStatus desiredStatus, TimeSpan timeout)
        {
            DateTime end = DateTime.Now + timeout;
            while (Status != desiredStatus)
            {
                if (DateTime.Now > end) throw new System.TimeoutException("The service did not reach " + desiredStatus);
                Thread.Sleep(100);
            }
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
        public ServiceStartMode StartType { get; set; }

        /// <summary>Registers the service with the path of the assembly being installed.</summary>
        public override void Install(IDictionary stateSaver)
        {
            Installer owner = Parent;
            while (owner != null && !(owner is AssemblyInstaller)) owner = owner.Parent;
            if (owner == null) throw new InvalidOperationException("No assembly is being installed");
            Directory.CreateDirectory(ServiceEntries.Folder);
            File.WriteAllLines(ServiceEntries.Entry(ServiceName), new[] { Path.GetFullPath(((AssemblyInstaller)owner).Path) });
            base.Install(stateSaver);
        }

        public override void Uninstall(IDictionary savedState)
        {
            ServiceEntries.Stop(ServiceName);
            File.Delete(ServiceEntries.Entry(ServiceName));
            base.Uninstall(savedState);
        }
    }

    internal static class ServiceEntries
    {
        internal static string Folder
        {
            get { return Environment.GetEnvironmentVariable("SCM_DIR") ?? Path.Combine(Path.GetTempPath(), "scm"); }
        }

        internal static string Entry(string name) { return Path.Combine(Folder, name); }

        /// <summary>The entry's lines; a service with no entry throws, as Windows does.</summary>
        internal static string[] Read(string name)
        {
            if (!File.Exists(Entry(name))) throw new InvalidOperationException("Service " + name + " was not found on computer '.'");
            return File.ReadAllLines(Entry(name));
        }

        /// <summary>The id of the process that runs the service while it lives, else 0.</summary>
        internal static int ProcessId(string name)
        {
            int id = 0;
            string[] lines = Read(name);
            if (lines.Length < 2 || !int.TryParse(lines[1], out id)) return 0;
            string commandLine = "/proc/" + id + "/cmdline";
            return File.Exists(commandLine) && File.ReadAllText(commandLine).Contains(lines[0]) ? id : 0;
        }

        internal static void Stop(string name)
        {
            int id = ProcessId(name);
            if (id == 0) return;
            Process.GetProcessById(id).Kill();
            while (ProcessId(name) == id) Thread.Sleep(50);
            File.WriteAllLines(Entry(name), new[] { Read(name)[0] });
        }
    }
}
