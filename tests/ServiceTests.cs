using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Configuration.Install;
using System.Runtime.Serialization.Json;
using System.ServiceProcess;
using EvdeVik_Service;
using Xunit;

namespace EvdeVik.Tests
{
    public class ServiceTests : IDisposable
    {
        static readonly string CfgPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "EvdeVik.cfg");

        public ServiceTests() { File.Delete(CfgPath); }
        public void Dispose() { File.Delete(CfgPath); }

        internal static void WriteCfg(Dictionary<int, LocalHddData> drives)
        {
            using (FileStream outFile = File.Create(CfgPath))
                new DataContractJsonSerializer(typeof(Dictionary<int, LocalHddData>)).WriteObject(outFile, drives);
        }

        [Fact]
        public void S1_StartLoadsTheSavedDrivesAndTimesChecksByTheFirstPositiveInterval()
        {
            WriteCfg(new Dictionary<int, LocalHddData>
            {
                { 0, new LocalHddData { Serial = "A1", UpdateInt = 0 } },
                { 2, new LocalHddData { Serial = "B2", UpdateInt = 60 } },
                { 3, new LocalHddData { Serial = "C3", UpdateInt = 30 } },
            });
            var service = new EvdeVik_Service.EvdeVik();
            Assert.Equal(new[] { 0, 2, 3 }, service.localDrives.Keys);
            Assert.Equal("B2", service.localDrives[2].Serial);
            typeof(EvdeVik_Service.EvdeVik).GetMethod("OnStart", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(service, new object[] { new string[0] });
            Assert.Equal(60 * 60 * 1000, service._timer.Interval);
            Assert.True(service._timer.Enabled);
            service._timer.Dispose();

            File.Delete(CfgPath);
            Assert.Null(new EvdeVik_Service.EvdeVik().localDrives);
        }

        [Fact]
        public void S3_InstallingRegistersAndStartsTheServiceAndUninstallingRemovesIt()
        {
            AssemblyInstaller installer = new AssemblyInstaller(Path.Combine(Window.Folder, "EvdeVik Service.exe"), null) { UseNewContext = true };
            installer.Install(null);
            installer.Commit(null);
            try
            {
                using (ServiceController controller = new ServiceController("EvdeVik"))
                {
                    Assert.Equal(ServiceControllerStatus.Running, controller.Status);
                    string process = "/proc/" + File.ReadAllLines(Path.Combine(Environment.GetEnvironmentVariable("SCM_DIR"), "EvdeVik"))[1];
                    installer.Uninstall(null);
                    Assert.Throws<InvalidOperationException>(() => controller.Status);
                    Assert.True(System.Threading.SpinWait.SpinUntil(() => !Directory.Exists(process), 5000));
                }
            }
            finally { Window.RemoveService(); }
        }
    }
}
