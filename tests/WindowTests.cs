/*
 * Holds the window scenarios as private static methods, with one [Fact] for each group. Each
 * [Fact] starts its scenarios through Window.Run, so each one builds HDDInfo in a fresh process
 * against a chosen WMI description. Scenarios drive the form through its private controls. They
 * check the result in the form, in Window.Messages, or in the EvdeVik.cfg that a new
 * EvdeVik_Service.EvdeVik reads back. The constructor and Dispose run in the test runner, deleting
 * the cfg and removing any registered service between tests.
 */
using System.IO;
using System.Linq;
using System.Windows.Forms;
using EvdeVik.Properties;
using Newtonsoft.Json.Linq;
using Xunit;

namespace EvdeVik.Tests
{
    public class WindowTests : System.IDisposable
    {
        static readonly string CfgPath = Path.Combine(Window.Folder, "EvdeVik.cfg");
        /// <summary>
        /// Each line is "size - model|serial" for a disk of disks.json, in the order WMI lists
        /// them. The serial after the bar is what a save stores.
        /// </summary>
        static readonly string[] DiskLines =
        {
            "465.76 GB - WDC WD5000AAKX-08U6AA0|WD-WCC2EH123456",
            "232.89 GB - Samsung SSD 860 EVO 250GB|S3YJNB0K412345A",
            "931.51 GB - ST1000DM010-2EP102|Z9A0QW7X",
        };

        public WindowTests() { File.Delete(CfgPath); }
        public void Dispose() { File.Delete(CfgPath); Window.RemoveService(); }

        [Fact]
        public void T1_OpenListsTheDisksInWmiOrderAndTheBuiltInIntervals()
        {
            Window.Run(nameof(OpenLists));
            Window.Run(nameof(OpenListsACardReader), CardReader());
        }

        /// <summary>The disks and a card reader with no medium: no Size, and no Win32_PhysicalMedia row.</summary>
        static string CardReader()
        {
            JObject disks = JObject.Parse(File.ReadAllText(Path.Combine(Window.Folder, "disks.json")));
            ((JArray)disks["Win32_DiskDrive"]).Add(new JObject { { "DeviceId", @"\\.\PHYSICALDRIVE3" }, { "Model", "Generic- SD/MMC USB Device" }, { "InterfaceType", "USB" } });
            // The card reader lands at index 3, after the three disks. The changed description is
            // saved under a new name, which is returned for Window.Run.
            File.WriteAllText(Path.Combine(Window.Folder, "card-reader.json"), disks.ToString());
            return "card-reader.json";
        }

        static void OpenLists()
        {
            using (HDDInfo form = new HDDInfo())
            {
                Assert.Equal(DiskLines, Window.Control<CheckedListBox>(form, "cLBHDDs").Items.Cast<string>());
                ComboBox intervals = Window.Control<ComboBox>(form, "cBUpdateInterval");
                // No Listener answers at ReportURL here, so these are the built-in intervals, with
                // 1440 selected.
                Assert.Equal(new[] { "30", "60", "240", "480", "720", "1440" }, intervals.Items.Cast<string>());
                Assert.Equal("1440", intervals.SelectedItem);
                // Nothing is registered under SCM_DIR, so the status reads Not Installed.
                Assert.Equal("Not Installed", Window.Control<Label>(form, "lblServiceStatus").Text);
            }
        }

        static void OpenListsACardReader()
        {
            using (HDDInfo form = new HDDInfo())
                Assert.Equal(DiskLines.Concat(new[] { "0 GB - Generic- SD/MMC USB Device" }), Window.Control<CheckedListBox>(form, "cLBHDDs").Items.Cast<string>());
        }

        [Fact]
        public void T1_TheIntervalsAreTheServersWithTheLastSelected()
        {
            // The server answers with the list [1,30,60]; the form lists those values and selects
            // the last.
            using (new Listener("[1,30,60]")) Window.Run(nameof(ServerIntervals));
        }

        static void ServerIntervals()
        {
            using (HDDInfo form = new HDDInfo())
            {
                ComboBox intervals = Window.Control<ComboBox>(form, "cBUpdateInterval");
                Assert.Equal(new[] { "1", "30", "60" }, intervals.Items.Cast<string>());
                Assert.Equal("60", intervals.SelectedItem);
            }
        }

        [Fact]
        public void T2_SaveWritesTheCheckedDisksForTheServiceOnlyWithAnAccountKeyAndInstallsItWhenTicked()
        {
            Window.Run(nameof(SaveWritesCfg));
            Window.Run(nameof(SaveLeavesOutTheCardReader), CardReader());
        }

        static void SaveLeavesOutTheCardReader()
        {
            using (HDDInfo form = new HDDInfo())
            {
                Window.Control<TextBox>(form, "tBAcctKey").Text = "KEY-2";
                Window.Control<CheckedListBox>(form, "cLBHDDs").SetItemChecked(1, true);
                // The card reader at index 3 is checked too, yet only disk 1 reaches the cfg.
                Window.Control<CheckedListBox>(form, "cLBHDDs").SetItemChecked(3, true);
                Assert.True(form.SaveInputData());
                // A new service object reads the cfg that the save just wrote in the same folder.
                Assert.Equal(new[] { 1 }, new EvdeVik_Service.EvdeVik().localDrives.Keys);
            }
        }

        static void SaveWritesCfg()
        {
            using (HDDInfo form = new HDDInfo())
            {
                CheckedListBox disks = Window.Control<CheckedListBox>(form, "cLBHDDs");
                disks.SetItemChecked(0, true);
                disks.SetItemChecked(2, true);
                // Without an account key the save fails and no cfg is written. Window's timer
                // closes the message box and records its caption.
                Assert.False(form.SaveInputData());
                Assert.Equal(new[] { "Mandatory field missing" }, Window.Messages);
                Assert.False(File.Exists(CfgPath));

                Window.Control<TextBox>(form, "tBAcctKey").Text = "KEY-2";
                Assert.True(form.SaveInputData());
                EvdeVik_Service.EvdeVik service = new EvdeVik_Service.EvdeVik();
                // The keys are the checked list indices, the serials come from after the bar, and
                // the interval is the selected default, 1440.
                Assert.Equal(new[] { 0, 2 }, service.localDrives.Keys);
                Assert.Equal(new[] { "WD-WCC2EH123456", "Z9A0QW7X" }, service.localDrives.Values.Select(d => d.Serial));
                Assert.All(service.localDrives.Values, d => Assert.Equal("KEY-2", d.AcctKey));
                Assert.All(service.localDrives.Values, d => Assert.Equal(1440, d.UpdateInt));

                // PerformClick only clicks a button that can be selected, so the form must be
                // shown first.
                form.Show();
                // With the install box ticked, Save also installs and starts the service, and the
                // box then offers Uninstall.
                Window.Control<CheckBox>(form, "cBInstalUninstall").Checked = true;
                Window.Control<Button>(form, "btnSave").PerformClick();
                Assert.Equal("Running", Window.Control<Label>(form, "lblServiceStatus").Text);
                Assert.Equal("Uninstall", Window.Control<CheckBox>(form, "cBInstalUninstall").Text);
            }
        }

        [Fact]
        public void T3_StartStopInstallsAndStartsAMissingServiceThenStopsIt() { Window.Run(nameof(StartStop)); }

        static void StartStop()
        {
            using (HDDInfo form = new HDDInfo())
            {
                form.Show();
                Button button = Window.Control<Button>(form, "btnStartStop");
                Label status = Window.Control<Label>(form, "lblServiceStatus");
                // The service is not installed yet: the first click installs and starts it, and
                // the second stops it.
                button.PerformClick();
                Assert.Equal(new[] { "Running", "Stop" }, new[] { status.Text, button.Text });
                button.PerformClick();
                Assert.Equal(new[] { "Stopped", "Start" }, new[] { status.Text, button.Text });
            }
        }

        [Fact]
        public void T4_TheInstallBoxInstallsAndStartsTheServiceThenUninstallsIt() { Window.Run(nameof(InstallBox)); }

        static void InstallBox()
        {
            using (HDDInfo form = new HDDInfo())
            {
                form.Show();
                Window.Control<TextBox>(form, "tBAcctKey").Text = "KEY-4";
                Window.Control<CheckedListBox>(form, "cLBHDDs").SetItemChecked(1, true);
                CheckBox box = Window.Control<CheckBox>(form, "cBInstalUninstall");
                Label status = Window.Control<Label>(form, "lblServiceStatus");
                // The first click saves the fields and installs and starts the service; the second
                // click uninstalls it.
                Window.Click(box);
                Assert.Equal(new[] { "Running", "Uninstall" }, new[] { status.Text, box.Text });
                Assert.True(File.Exists(CfgPath));
                Window.Click(box);
                Assert.Equal(new[] { "Not Installed", "Install" }, new[] { status.Text, box.Text });
            }
        }

        [Fact]
        public void T5_CopyPutsTheLineUnderThePointerOnTheClipboard() { Window.Run(nameof(CopyLine)); }

        static void CopyLine()
        {
            using (HDDInfo form = new HDDInfo())
            {
                form.Show();
                CheckedListBox disks = Window.Control<CheckedListBox>(form, "cLBHDDs");
                System.Drawing.Rectangle line = disks.GetItemRectangle(1);
                // A right press 5 pixels in and 2 pixels down inside item 1's rectangle picks the
                // line under the pointer for the copy item.
                typeof(Control).GetMethod("OnMouseDown", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
                    .Invoke(disks, new object[] { new MouseEventArgs(MouseButtons.Right, 1, line.X + 5, line.Y + 2, 0) });
                Window.Control<ToolStripMenuItem>(form, "copyToolStripMenuItem").PerformClick();
                // The whole line, serial included, is copied.
                Assert.Equal(DiskLines[1], Clipboard.GetText());
            }
        }

        [Fact]
        public void T6_ClosingRemembersTheFieldsAndTheCheckedDisks() { Window.Run(nameof(CloseRemembers)); }

        static void CloseRemembers()
        {
            // The form is not in a using block, because Close on a shown form saves the fields and
            // disposes it.
            HDDInfo form = new HDDInfo();
            form.Show();
            Window.Control<TextBox>(form, "tBAcctKey").Text = "KEY-6";
            Window.Control<TextBox>(form, "tBIP").Text = "10.1.2.3";
            Window.Control<ComboBox>(form, "cBUpdateInterval").SelectedItem = "60";
            Window.Control<CheckedListBox>(form, "cLBHDDs").SetItemChecked(1, true);
            Window.Control<CheckedListBox>(form, "cLBHDDs").SetItemChecked(2, true);
            form.Close();

            // Reload rereads the saved settings, so the check is on what Close stored rather than
            // on values in memory.
            Settings.Default.Reload();
            Assert.Equal(60, Settings.Default.UpdateInt);
            using (HDDInfo again = new HDDInfo())
            {
                // A new form restores the checked disks and the fields from those settings.
                Assert.Equal(new[] { 1, 2 }, Window.Control<CheckedListBox>(again, "cLBHDDs").CheckedIndices.Cast<int>());
                Assert.Equal("KEY-6", Window.Control<TextBox>(again, "tBAcctKey").Text);
                Assert.Equal("10.1.2.3", Window.Control<TextBox>(again, "tBIP").Text);
                Assert.Equal("60", Window.Control<ComboBox>(again, "cBUpdateInterval").SelectedItem);
            }
        }
    }
}
