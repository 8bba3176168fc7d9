/*
 * Runs each window scenario in its own Mono process. A test calls Run with a scenario name, which
 * starts this assembly's exe with that name and a WMI description. Main there invokes the
 * WindowTests method of that name, while a timer closes any message box the scenario opens. The
 * static constructor runs in both processes, pointing service registration at a test folder and
 * putting stubs/sc on PATH. Control reads the form's private fields by name.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

namespace EvdeVik.Tests
{
    /// <summary>
    /// Runs a window scenario in a process of its own started from the build folder, as the window
    /// runs: Application.StartupPath, where the window writes EvdeVik.cfg and finds the service, is
    /// the folder of the process's exe.
    /// </summary>
    static class Window
    {
        internal static readonly string Folder = AppDomain.CurrentDomain.BaseDirectory;
        /// <summary>
        /// Four folders up from the build folder, where the stubs live.
        /// </summary>
        static readonly string Stubs = System.IO.Path.GetFullPath(System.IO.Path.Combine(Folder, "../../../../stubs"));

        /// <summary>Services are registered in a folder of the tests' own, and stubs/sc is on the path.</summary>
        static Window()
        {
            Environment.SetEnvironmentVariable("SCM_DIR", System.IO.Path.Combine(System.IO.Path.GetTempPath(), "evdevik-tests-scm"));
            // The colon separates PATH entries on Linux.
            Environment.SetEnvironmentVariable("PATH", Stubs + ":" + Environment.GetEnvironmentVariable("PATH"));
        }

        /// <summary>Ends the service's process and removes it, as "sc delete" does.</summary>
        internal static void RemoveService()
        {
            Process.Start(new ProcessStartInfo(System.IO.Path.Combine(Stubs, "sc"), "delete EvdeVik") { UseShellExecute = false, RedirectStandardOutput = true }).WaitForExit();
        }

        internal static void Click(Control control)
        {
            // Calls the protected OnClick directly, raising the control's Click as a user's click
            // would.
            typeof(Control).GetMethod("OnClick", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { EventArgs.Empty });
        }

        /// <summary>Captions of the message boxes that the scenario closed.</summary>
        internal static readonly List<string> Messages = new List<string>();

        [STAThread]
        static int Main(string[] args)
        {
            Timer closer = new Timer { Interval = 100 };
            // Message boxes are modal and would block the scenario. The modal loop still delivers
            // this timer's ticks, so every 100 ms each open modal form has its text logged and is
            // closed.
            closer.Tick += (s, e) =>
            {
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.Modal).ToList())
                {
                    Messages.Add(box.Text);
                    Console.Error.WriteLine(box.Text + ": " + string.Join(" ", box.Controls.Cast<Control>().Select(c => c.Text)));
                    box.Close();
                }
            };
            closer.Start();
            try
            {
                // A failed assertion inside the scenario arrives here wrapped in
                // TargetInvocationException. Its inner exception goes to stderr, and exit code 1
                // fails the Run that started this process.
                typeof(WindowTests).GetMethod(args[0], BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
                return 0;
            }
            catch (TargetInvocationException e)
            {
                Console.Error.WriteLine(e.InnerException + "\nMessages: " + string.Join(" / ", Messages));
                return 1;
            }
        }

        internal static void Run(string scenario, string wmiData = "disks.json")
        {
            ProcessStartInfo start = new ProcessStartInfo("mono", "EvdeVik.Tests.exe " + scenario)
            {
                WorkingDirectory = Folder,
                UseShellExecute = false,
                RedirectStandardError = true
            };
            string home = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.IO.Path.GetRandomFileName());
            // A fresh random home for Mono's per-user folders gives each run its own settings, and
            // the folder is deleted after the run.
            start.EnvironmentVariables["XDG_CONFIG_HOME"] = start.EnvironmentVariables["XDG_DATA_HOME"] = home;
            start.EnvironmentVariables["MONO_IOMAP"] = "all";
            start.EnvironmentVariables["WMI_DATA"] = System.IO.Path.Combine(Folder, wmiData);
            using (Process child = Process.Start(start))
            {
                // Reading stderr asynchronously before waiting keeps a full pipe from stalling the
                // child.
                System.Threading.Tasks.Task<string> errors = child.StandardError.ReadToEndAsync();
                // After two minutes the child is killed; the second wait lets it finish exiting
                // before ExitCode is read.
                if (!child.WaitForExit(120000)) child.Kill();
                child.WaitForExit();
                if (System.IO.Directory.Exists(home)) System.IO.Directory.Delete(home, true);
                Assert.True(child.ExitCode == 0, scenario + " failed:\n" + errors.Result);
            }
        }

        internal static T Control<T>(HDDInfo form, string name)
        {
            return (T)typeof(HDDInfo).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
        }
    }
}
