/*
 * Drives the service class inside the test process. Each test writes EvdeVik.cfg beside the test
 * assembly and builds EvdeVik_Service.EvdeVik, which loads that file when constructed. It then
 * calls the protected OnStart and Run_Check by reflection, while a Listener plays the report
 * server and captures what a check posts. The last test installs the built service exe through
 * AssemblyInstaller, then checks that it runs and is removed. The constructor and Dispose delete
 * the cfg, so no test sees another test's drives.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Configuration.Install;
using System.Runtime.Serialization.Json;
using System.ServiceProcess;
using EvdeVik_Service;
using Newtonsoft.Json.Linq;
using Xunit;

namespace EvdeVik.Tests
{
    public class ServiceTests : IDisposable
    {
        static readonly string CfgPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "EvdeVik.cfg");

        public ServiceTests() { File.Delete(CfgPath); }
        public void Dispose() { File.Delete(CfgPath); Environment.SetEnvironmentVariable("WMI_DATA", null); }

        /// <summary>
        /// Serializes the drives, keyed by their index in the window's disk list, in the JSON form
        /// the service reads back into localDrives.
        /// </summary>
        internal static void WriteCfg(Dictionary<int, LocalHddData> drives)
        {
            using (FileStream outFile = File.Create(CfgPath))
                new DataContractJsonSerializer(typeof(Dictionary<int, LocalHddData>)).WriteObject(outFile, drives);
        }

        [Fact]
        public void S1_StartLoadsTheSavedDrivesAndTimesChecksByTheFirstPositiveInterval()
        {
            // The timer should use the first drive, in key order, whose UpdateInt is above 0. Key
            // 0 has 0, so key 2's 60 minutes gives 60 × 60 × 1000 = 3,600,000 ms, rather than key
            // 3's 30.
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
            // Without a cfg the service leaves localDrives null.
            Assert.Null(new EvdeVik_Service.EvdeVik().localDrives);
        }

        [Fact]
        public void S2_ACheckPostsTheMatchedDiskWithItsSmartDataAndLogsItMasked()
        {
            JToken drive = CheckOnce("disks.json")["1"];
            Assert.False((bool)drive["IsOK"]);
            Assert.Equal("KEY-S2", (string)drive["AcctKey"]);
            // Attribute 5's current value 10 lies under its threshold 36 and is expected not OK.
            // Attribute 194's 67 lies over its threshold 0 and is expected OK. The drive as a
            // whole is expected not OK.
            Assert.Equal(new[] { 10, 10, 3021, 36 }, new[] { "Current", "Worst", "Data", "Threshold" }.Select(v => (int)drive["Attributes"]["5"][v]));
            Assert.False((bool)drive["Attributes"]["5"]["IsOK"]);
            Assert.Equal(new[] { 67, 52, 33, 0 }, new[] { "Current", "Worst", "Data", "Threshold" }.Select(v => (int)drive["Attributes"]["194"][v]));
            Assert.True((bool)drive["Attributes"]["194"]["IsOK"]);
            string log = File.ReadAllText(LogPath);
            Assert.Contains("\"AcctKey\":\"***\"", log);
            Assert.DoesNotContain("KEY-S2", log);
            // The log ends with the server's reply body, the Listener's "stored".
            Assert.EndsWith("Submission Response:" + Environment.NewLine + "stored", log);

            JObject withoutSmart = JObject.Parse(File.ReadAllText(Path.Combine(Window.Folder, "disks.json")));
            // With every MSStorage class removed there is no SMART data, and IsOK is posted as
            // JSON null rather than false.
            foreach (string smart in withoutSmart.Properties().Select(c => c.Name).Where(c => c.StartsWith("MSStorage")).ToList()) withoutSmart.Remove(smart);
            File.WriteAllText(Path.Combine(Window.Folder, "no-smart.json"), withoutSmart.ToString());
            Assert.Equal(JTokenType.Null, CheckOnce("no-smart.json")["1"]["IsOK"].Type);

            JObject noSerial = JObject.Parse(File.ReadAllText(Path.Combine(Window.Folder, "disks.json")));
            // A null serial on the first physical media row is expected to give IsOK false.
            noSerial["Win32_PhysicalMedia"][0]["SerialNumber"] = JValue.CreateNull();
            File.WriteAllText(Path.Combine(Window.Folder, "no-serial.json"), noSerial.ToString());
            Assert.False((bool)CheckOnce("no-serial.json")["1"]["IsOK"]);
        }

        /// <summary>Where the service writes it: its base folder's path followed by the name.</summary>
        static readonly string LogPath = AppDomain.CurrentDomain.BaseDirectory + "SubmissionLog.log";

        /// <summary>One check of a configured disk the description has and one it lacks; returns what was posted.</summary>
        static JObject CheckOnce(string wmiData)
        {
            // Removing the log first means the assertions see only this check's entries.
            File.Delete(LogPath);
            Environment.SetEnvironmentVariable("WMI_DATA", Path.Combine(Window.Folder, wmiData));
            WriteCfg(new Dictionary<int, LocalHddData>
            {
                { 0, new LocalHddData { Serial = "MISSING", AcctKey = "KEY-S2" } },
                { 1, new LocalHddData { Serial = "S3YJNB0K412345A", AcctKey = "KEY-S2" } },
            });
            EvdeVik_Service.EvdeVik service = new EvdeVik_Service.EvdeVik();
            using (Listener server = new Listener("stored"))
            {
                typeof(EvdeVik_Service.EvdeVik).GetMethod("OnStart", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(service, new object[] { new string[0] });
                // Run_Check is called directly with two null arguments instead of waiting for the
                // timer.
                typeof(EvdeVik_Service.EvdeVik).GetMethod("Run_Check", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(service, new object[] { null, null });
                service._timer.Dispose();
                // The Listener sets Body before it writes its reply, so Body holds the post once
                // the service has read the answer.
                JObject posted = JObject.Parse(server.Body);
                // Drive 0's serial "MISSING" is not in the description, so only drive 1 is posted.
                Assert.Equal(new[] { "1" }, posted.Properties().Select(p => p.Name));
                return posted;
            }
        }

        [Fact]
        public void S3_InstallingRegistersAndStartsTheServiceAndUninstallingRemovesIt()
        {
            // Reading Window.Folder runs Window's static constructor, which sets SCM_DIR and puts
            // stubs/sc on the path before anything is installed.
            AssemblyInstaller installer = new AssemblyInstaller(Path.Combine(Window.Folder, "EvdeVik Service.exe"), null) { UseNewContext = true };
            installer.Install(null);
            installer.Commit(null);
            try
            {
                using (ServiceController controller = new ServiceController("EvdeVik"))
                {
                    Assert.Equal(ServiceControllerStatus.Running, controller.Status);
                    // The entry's second line is the service process's id, so its /proc folder
                    // exists exactly while that process lives.
                    string process = "/proc/" + File.ReadAllLines(Path.Combine(Environment.GetEnvironmentVariable("SCM_DIR"), "EvdeVik"))[1];
                    installer.Uninstall(null);
                    // Uninstalling deletes the entry, and the status check throws for a service
                    // that has no entry.
                    Assert.Throws<InvalidOperationException>(() => controller.Status);
                    // Waits up to 5 seconds for the service process's /proc folder to disappear.
                    Assert.True(System.Threading.SpinWait.SpinUntil(() => !Directory.Exists(process), 5000));
                }
            }
            finally { Window.RemoveService(); }
        }
    }
}
