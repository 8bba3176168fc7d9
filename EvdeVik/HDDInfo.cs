/*
 * Shows the machine's physical disks, lets the user pick which ones to monitor, and manages a
 * companion Windows service that reads those picks. The constructor fills the update-interval box
 * from a web endpoint, restores the form fields from application Settings, reads the service state
 * and builds the disk list, pairing each Win32_DiskDrive with a Win32_PhysicalMedia serial by
 * position. Disks are matched everywhere by their serial text, which is the part after '|' in each
 * list entry. Save writes the checked disks, each carrying account key, IP, computer name and
 * interval, as JSON to EvdeVik.cfg beside the executable, then restarts, installs or uninstalls
 * the service. Closing the form separately stores the fields and checked disks in Settings.
 * Service control goes through AssemblyInstaller and ServiceController, and falls back to deleting
 * the registration with sc when those throw.
 */
using EvdeVik.Properties;
using EvdeVik_Service;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration.Install;
using System.Diagnostics;
using System.IO;
using System.Management;
using System.Net;
using System.Reflection;
using System.Runtime.Serialization.Json;
using System.ServiceProcess;
using System.Windows.Forms;
using Microsoft.Win32;
using Newtonsoft.Json;

namespace EvdeVik
{
    public partial class HDDInfo : Form
    {
        /// <summary>
        /// Static, so it is shared by every instance. It is true while a waitCursor is alive and
        /// makes BeginWaitCursorBlock hand out null instead of a nested cursor block.
        /// </summary>
        private static bool _waitCursorIsActive = false;
        private IContainer components;
        private CheckedListBox cLBHDDs;
        private Label label1;
        private GroupBox gBSettings;
        private TextBox tBComputerName;
        private Label lblComputerName;
        private TextBox tBAcctKey;
        private Label lblAccountKey;
        private TextBox tBIP;
        private Label lblIP;
        private Button btnSave;
        private Button btnCancel;
        private GroupBox gBMngService;
        private Button btnStartStop;
        private Label lblServiceStatus;
        private Label lblSrvStatusText;
        private ComboBox cBUpdateInterval;
        private Label lblUpdateInt;
        private CheckBox cBInstalUninstall;
        /// <summary>
        /// Every disk found by WMI, keyed by enumeration order starting at 0. The same key is the
        /// position of the disk's entry in cLBHDDs.
        /// </summary>
        internal Dictionary<int, LocalHddData> localDrives = new Dictionary<int, LocalHddData>();
        /// <summary>
        /// Disks checked in an earlier session, read from the "Drives" setting. The constructor
        /// uses them to re-check list entries, and FormClosing rebuilds them.
        /// </summary>
        internal Dictionary<int, LocalHddData> checkedDrives = new Dictionary<int, LocalHddData>();
        /// <summary>
        /// The service executable is expected next to this program. AssemblyInstaller loads it to
        /// run its installers.
        /// </summary>
        internal string filePath = Application.StartupPath + @"\EvdeVik Service.exe";
        private ContextMenuStrip cMScheckListMenu;
        private ToolStripMenuItem copyToolStripMenuItem;
        /// <summary>
        /// Read from the application configuration file. getUpdateIntervalValues requests this
        /// address.
        /// </summary>
        private string _updateValuesURL = System.Configuration.ConfigurationManager.AppSettings["UpdateValuesURL"];

        /// <summary>
        /// The order matters. The interval items must be loaded before the saved interval is
        /// selected, the service state before the buttons are labelled, and the disk list before
        /// checkSavedDrives runs.
        /// </summary>
        public HDDInfo()
        {
            InitializeComponent();
            // The title shows the entry assembly's version, replacing the designer's "HDD Info".
            Text = "HDD Info v." + Assembly.GetEntryAssembly().GetName().Version;

            try
            {
                // Server values replace the designer's defaults only when at least one value
                // arrives. An empty result keeps the defaults.
                List<string> updateIntervalValues = getUpdateIntervalValues();
                if (updateIntervalValues != null && updateIntervalValues.Count > 0)
                {
                    cBUpdateInterval.Items.Clear();
                    foreach (string item in updateIntervalValues)
                    {
                        cBUpdateInterval.Items.Add(item);
                    }
                    // The last server value is preselected. The saved or "1440" choice below may
                    // override it.
                    cBUpdateInterval.SelectedIndex = cBUpdateInterval.Items.Count - 1;
                }
            }
            catch (Exception e)
            {
                // Only exceptions other than WebException get here, for example a JSON parse
                // error. WebException is swallowed inside getUpdateIntervalValues.
                MessageBox.Show("An error occurred while querying for update values " + e.StackTrace, e.Message, MessageBoxButtons.OK);
            }


            // PropertiesHasKey checks that the setting is defined in the Settings schema, not that
            // it holds a value, so an empty stored value still yields "".
            if (PropertiesHasKey("AcctKey"))
            {
                tBAcctKey.Text = Settings.Default["AcctKey"].ToString();
            }

            if (PropertiesHasKey("ComputerName"))
            {
                tBComputerName.Text = Settings.Default["ComputerName"].ToString();
            }

            if (PropertiesHasKey("IP"))
            {
                tBIP.Text = Settings.Default["IP"].ToString();
            }

            // UpdateInt is stored as an int, so it is compared through ToString. For example, a
            // stored 240 selects the item "240". A value missing from the list leaves the earlier
            // selection as it is.
            if (PropertiesHasKey("UpdateInt"))
            {
                if (cBUpdateInterval.Items.Contains(Settings.Default["UpdateInt"].ToString()))
                    cBUpdateInterval.SelectedIndex = cBUpdateInterval.Items.IndexOf(Settings.Default["UpdateInt"].ToString());
            }
            else
            {
                if (cBUpdateInterval.Items.Contains("1440"))
                    cBUpdateInterval.SelectedIndex = cBUpdateInterval.Items.IndexOf("1440");
            }
            // Fallback for when no item ended up selected. "1440" is chosen only if the current
            // list contains it.
            if (cBUpdateInterval.SelectedItem == null || string.IsNullOrEmpty(cBUpdateInterval.SelectedItem.ToString()))
            {
                if (cBUpdateInterval.Items.Contains("1440"))
                    cBUpdateInterval.SelectedIndex = cBUpdateInterval.Items.IndexOf("1440");
            }
            if (PropertiesHasKey("Drives"))
            {
                // The keys here are the renumbered check-order keys written by FormClosing. Only
                // the Serial values of the entries are used afterwards.
                checkedDrives = JsonConvert.DeserializeObject<Dictionary<int, LocalHddData>>(Settings.Default["Drives"].ToString());
            }

            // A saved computer name wins. The machine name is the default only when nothing was
            // restored.
            if (string.IsNullOrEmpty(tBComputerName.Text))
                tBComputerName.Text = System.Environment.MachineName;
            List<string> ipList = GetIPAddress();
            // The first IPv4 address of the host is the default. A saved IP is kept.
            if (ipList != null && ipList.Count > 0 && string.IsNullOrEmpty(tBIP.Text))
                tBIP.Text = ipList[0];

            int counter = 0;
            Hashtable remove = new Hashtable();
            // The label and button texts are set from the live service state, so they are correct
            // even if the service was changed outside this form.
            if (IsInstalled())
            {
                if (IsRunning())
                {
                    btnStartStop.Text = "Stop";
                    cBInstalUninstall.Text = "Uninstall";
                    cBInstalUninstall.Checked = false;
                    lblServiceStatus.Text = "Running";
                    lblServiceStatus.ForeColor = System.Drawing.Color.Green;
                    // Lets the label repaint before the slower WMI queries below.
                    Application.DoEvents();
                }
                else
                {
                    btnStartStop.Text = "Start";
                    cBInstalUninstall.Text = "Uninstall";
                    cBInstalUninstall.Checked = false;
                    lblServiceStatus.Text = "Stopped";
                    lblServiceStatus.ForeColor = System.Drawing.Color.Red;
                    Application.DoEvents();
                }
            }
            else
            {
                btnStartStop.Text = "Start";
                cBInstalUninstall.Text = "Install";
                cBInstalUninstall.Checked = false;
                lblServiceStatus.Text = "Not Installed";
                lblServiceStatus.ForeColor = System.Drawing.Color.Orange;
                Application.DoEvents();
            }

            // Each physical disk gets one LocalHddData, keyed 0, 1, 2... in the order WMI returns
            // them.
            ManagementObjectSearcher objMO = new ManagementObjectSearcher("SELECT * FROM Win32_DiskDrive");
            try
            {
                foreach (ManagementObject moItem in objMO.Get())
                {
                    LocalHddData driveData = new LocalHddData();
                    // The DeviceID has its backslashes removed, so \\.\PHYSICALDRIVE0 becomes
                    // .PHYSICALDRIVE0.
                    driveData.ID = moItem["DeviceId"].ToString().Replace("\\", "").Trim();
                    driveData.Model = Convert.ToString(moItem["Model"]).Trim();
                    driveData.Type = moItem["InterfaceType"].ToString().Trim();
                    double bytes = 0.0;
                    // An unparsable or missing Size leaves bytes at 0, so the drive shows as 0 GB.
                    double.TryParse(Convert.ToString(moItem["Size"]).Trim(), out bytes);
                    // The size is shown in binary gigabytes. For example, 500107862016 bytes /
                    // 1073741824 = 465.76 after rounding to 2 places.
                    driveData.Size = Math.Round(ConvertSize(bytes, "GB"), 2);
                    localDrives.Add(counter++, driveData);
                }
            }
            catch (ManagementException me)
            {
                MessageBox.Show("An error occurred while querying for WMI data: " + me.StackTrace, me.Message, MessageBoxButtons.OK);
            }

            counter = 0;
            // Serials are assigned by position. The nth Win32_PhysicalMedia row goes to
            // localDrives[n], so the pairing relies on both queries returning disks in the same
            // order.
            objMO = new ManagementObjectSearcher("SELECT * FROM Win32_PhysicalMedia");
            try
            {
                counter = 0;
                foreach (ManagementObject moItem in objMO.Get())
                {
                    // Extra media rows beyond the number of disks are ignored, which also keeps
                    // localDrives[counter] from throwing KeyNotFoundException.
                    if (counter >= localDrives.Count) break;
                    if (remove.ContainsKey(counter))
                    {
                        counter++;
                        continue;
                    }
                    // A null SerialNumber becomes the text "None". A disk left without a media row
                    // keeps a null Serial.
                    localDrives[counter].Serial = moItem["SerialNumber"] == null ? "None" : moItem["SerialNumber"].ToString().Trim();
                    counter++;
                }
            }
            catch (ManagementException me)
            {
                MessageBox.Show("An error occurred while querying for WMI data: " + me.StackTrace, me.Message, MessageBoxButtons.OK);
            }

            foreach (KeyValuePair<int, LocalHddData> pair in localDrives)
            {
                // The entry format is "<size> GB - <model>|<serial>". The '|' and serial are left
                // out when Serial is null or empty, and the later Split('|') parsing depends on
                // this format.
                cLBHDDs.Items.Add(pair.Value.Size.ToString() + " GB - " + pair.Value.Model + (string.IsNullOrEmpty(pair.Value.Serial) ? "" : "|" + pair.Value.Serial));
            }

            checkSavedDrives();
        }

        /// <summary>
        /// Re-checks list entries whose serial text exactly equals the Serial of any saved disk.
        /// The comparison is case-sensitive, and several entries sharing one serial are all
        /// checked.
        /// </summary>
        private void checkSavedDrives()
        {
            try
            {
                if (checkedDrives != null && checkedDrives.Keys.Count > 0)
                {
                    for (int cnt = 0; cnt < cLBHDDs.Items.Count; cnt++)
                    {
                        string serial = string.Empty;
                        // A model containing '|' would give more than two parts. Such an entry
                        // gets an empty serial and is not matched by it.
                        if (cLBHDDs.Items[cnt].ToString().Split('|').Length == 2)
                            serial = cLBHDDs.Items[cnt].ToString().Split('|')[1];
                        foreach (KeyValuePair<int, LocalHddData> pair in checkedDrives)
                        {
                            if (serial.Equals(pair.Value.Serial))
                            {
                                cLBHDDs.SetItemChecked(cnt, true);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                MessageBox.Show("An error occured while checking for previously saved data" + e.StackTrace, e.Message, MessageBoxButtons.OK);
            }
        }


        /// <summary>
        /// Divides by powers of 1024. "BY", and any unit name it does not know, return the byte
        /// count unchanged.
        /// </summary>
        public static double ConvertSize(double bytes, string type)
        {
            try
            {
                switch (type)
                {
                    case "BY":
                        return bytes;
                    case "KB":
                        return (bytes / 1024);
                    case "MB":
                        // CalculateSquare(1024) is 1048576.
                        return (bytes / CalculateSquare(1024));
                    case "GB":
                        // CalculateCube(1024) is 1073741824.
                        return (bytes / CalculateCube(1024));
                    default:
                        return bytes;
                }
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
                return 0;
            }
        }

        public static double CalculateSquare(int number)
        {
            return Math.Pow(number, 2);
        }
        public static double CalculateCube(int number)
        {
            return Math.Pow(number, 3);
        }

        /// <summary>
        /// Callers wrap this in using. When a wait cursor is already active it returns null, which
        /// using accepts, so only the outermost block restores the cursor.
        /// </summary>
        public static IDisposable BeginWaitCursorBlock()
        {
            if (_waitCursorIsActive)
                return null;

            else
                return new waitCursor();
        }

        /// <summary>
        /// Looks up the key among the defined Settings properties by exact, case-sensitive name.
        /// </summary>
        public static bool PropertiesHasKey(string key)
        {
            foreach (System.Configuration.SettingsProperty setting
                     in Settings.Default.Properties)
            {
                if (setting.Name == key)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// The config file is written first. If validation fails, nothing touches the service.
        /// </summary>
        private void btnSave_Click(object sender, EventArgs e)
        {
            if(SaveInputData())
            {
                if (IsInstalled())
                {
                    // The install/uninstall box acts here as a pending request. A checked box on
                    // an installed service means "uninstall after saving".
                    if (cBInstalUninstall.Checked && UninstallService(filePath))
                    {
                        lblServiceStatus.Text = "Not Installed";
                        lblServiceStatus.ForeColor = System.Drawing.Color.Orange;
                        cBInstalUninstall.Text = "Install";
                        cBInstalUninstall.Checked = false;
                        Application.DoEvents();
                        MessageBox.Show("Configuration successfully saved and monitoring service unistalled", "Configuration Completed", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                    // A running service is stopped and started again so that it picks up the new
                    // config file. If the restart fails, the method returns with the labels
                    // showing "Stopped".
                    if (IsRunning())
                    {
                        if (StopService())
                        {
                            btnStartStop.Text = "Start";
                            lblServiceStatus.Text = "Stopped";
                            lblServiceStatus.ForeColor = System.Drawing.Color.Red;
                            Application.DoEvents();
                            if (!StartService()) return;
                            btnStartStop.Text = "Stop";
                            lblServiceStatus.Text = "Running";
                            lblServiceStatus.ForeColor = System.Drawing.Color.Green;
                            Application.DoEvents();
                            MessageBox.Show("Configuration successfully saved and monitoring service restarted", "Configuration Completed", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        }
                    }
                    else
                    {
                        // The service is installed but not running. Only the file was written, and
                        // the service reads it when it next starts.
                        MessageBox.Show("Configuration successfully saved", "Configuration Completed", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                }
                else
                {
                    // The service is not installed. It is installed and started only when the box
                    // is checked. If the box is not checked, the save succeeds silently with no
                    // message.
                    if (SaveInputData() && cBInstalUninstall.Checked && InstallAndStartService(filePath))
                    {
                        cBInstalUninstall.Text = "Uninstall";
                        cBInstalUninstall.Checked = false;
                        btnStartStop.Text = "Stop";
                        lblServiceStatus.Text = "Running";
                        lblServiceStatus.ForeColor = System.Drawing.Color.Green;
                        MessageBox.Show("Configuration successfully saved and monitoring service successfully installed", "Configuration Completed", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        Application.DoEvents();
                    }
                }
            }
        }

        /// <summary>
        /// Sets TLS 1.2 for every later ServicePointManager connection in the process, not just
        /// this request.
        /// </summary>
        internal List<string> getUpdateIntervalValues()
        {
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

            List<string> intValues = new List<string>();
            try
            {
                System.Net.WebRequest req = System.Net.WebRequest.Create(_updateValuesURL);
                req.ContentType = "application/json; charset=utf-8";

                string result = null;
                using (var sr = new StreamReader(req.GetResponse().GetResponseStream()))
                {
                    result = sr.ReadToEnd();
                }
                // The response must be a JSON array. Each element's ToString becomes one combo
                // item, so for example [30,60] gives "30" and "60".
                dynamic json = JsonConvert.DeserializeObject(result);


                foreach (dynamic value in json)
                {
                    intValues.Add(value.ToString());
                }
            }
            catch (WebException)
            {
            }
            // When a WebException occurs, the list holds whatever was added before it, usually
            // nothing.
            return intValues;
        }

        /// <summary>
        /// Validates the form and writes the selected drives to EvdeVik.cfg next to the executable.
        /// Returns false only when the account key is empty, or when the list has drives but none
        /// is checked. An empty drive list returns true without writing anything.
        /// </summary>
        internal bool SaveInputData()
        {
            Dictionary<int, LocalHddData> selectedHdds = new Dictionary<int, LocalHddData>();
            if (!string.IsNullOrEmpty(tBAcctKey.Text))
            {
                if (cLBHDDs != null && cLBHDDs.Items != null && cLBHDDs.Items.Count > 0)
                {
                    if (cLBHDDs.CheckedItems != null && cLBHDDs.CheckedItems.Count > 0)
                    {
                        foreach (string item in cLBHDDs.CheckedItems)
                        {
                            if (!string.IsNullOrEmpty(item))
                            {
                                string[] tmp = item.Split('|');
                                string serial = string.Empty;
                                if (tmp != null && tmp.Length == 2)
                                {
                                    // Serials are uppercased on both sides, so this match, unlike
                                    // checkSavedDrives and FormClosing, ignores case.
                                    serial = tmp[1].Trim().ToUpper();
                                }
                                foreach (KeyValuePair<int, LocalHddData> pair in localDrives)
                                {
                                    // Only the first disk with that serial is taken because of the
                                    // break below. An entry whose serial matches no disk is
                                    // skipped silently.
                                    if (pair.Value.Serial != null && pair.Value.Serial.ToUpper().Equals(serial))
                                    {
                                        if (!string.IsNullOrEmpty(tBAcctKey.Text))
                                            pair.Value.AcctKey = tBAcctKey.Text;
                                        if (!string.IsNullOrEmpty(tBIP.Text))
                                            pair.Value.IP = tBIP.Text;
                                        if (!string.IsNullOrEmpty(tBComputerName.Text))
                                            pair.Value.CompName = tBComputerName.Text;
                                        if (cBUpdateInterval.SelectedItem != null && !string.IsNullOrEmpty(cBUpdateInterval.SelectedItem.ToString()))
                                        {
                                            int updateInt = 0;
                                            // A non-numeric or zero interval leaves the disk's
                                            // existing UpdateInt untouched.
                                            int.TryParse(cBUpdateInterval.SelectedItem.ToString(), out updateInt);
                                            if (updateInt > 0)
                                                pair.Value.UpdateInt = updateInt;
                                        }
                                        // Keyed by the disk's localDrives index, so the keys may
                                        // have gaps. For example, checking disks 0 and 2 writes
                                        // keys 0 and 2.
                                        selectedHdds.Add(pair.Key, pair.Value);
                                        break;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        MessageBox.Show("You need to select at least one drive from the list before you can continue", "Mandatory value missing", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                        return false;
                    }
                }
            }
            else
            {
                MessageBox.Show("You need to enter you account key in the designated field before you can continue", "Mandatory field missing", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }

            // When no checked entry matched a disk, nothing is written, any earlier EvdeVik.cfg
            // stays as it was, and the method still returns true.
            if (selectedHdds.Count > 0)
            {
                // File.Create truncates an existing file, so the file holds only the current
                // selection.
                FileStream outFile = File.Create(Application.StartupPath + "\\EvdeVik.cfg");
                DataContractJsonSerializer serializer = new DataContractJsonSerializer(typeof(Dictionary<int, LocalHddData>));
                serializer.WriteObject(outFile, selectedHdds);
                outFile.Close();
                outFile.Dispose();
            }
            return true;
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Application.Exit still raises FormClosing, so the fields and checked drives are
            // stored in Settings on Cancel too. Only EvdeVik.cfg is left untouched.
            Application.Exit();
        }

        private bool installAndStartTheService()
        {
            string binDir = string.Empty;



            if (Environment.Is64BitOperatingSystem)
            {
                binDir = Environment.ExpandEnvironmentVariables(@"%windir%\SysWOW64");
            }
            else
            {
                binDir = Environment.ExpandEnvironmentVariables(@"%windir%\System32");
            }


            string installcommand = "\"EvdeVik Service.exe\" -install";
            string uninstallcommand = "\"EvdeVik Service.exe\" -uninstall";
            if (IsRunning())
            {
                ProcessStartInfo uninstall = new ProcessStartInfo
                {
                    FileName = binDir + "\\cmd.exe",
                    WorkingDirectory = Path.GetDirectoryName(Application.StartupPath + @"\") + @"\",
                    Arguments = "/C " + uninstallcommand,
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    RedirectStandardError = true
                };

                uninstall.RedirectStandardError = true;
                uninstall.RedirectStandardOutput = true;

                using (var uninstaller = new Process())
                {
                    uninstaller.StartInfo = uninstall;
                    uninstaller.OutputDataReceived += new DataReceivedEventHandler((o, e) => { Console.WriteLine(e.Data); });
                    uninstaller.ErrorDataReceived += new DataReceivedEventHandler((o, e) => { Console.WriteLine(e.Data); });
                    if (uninstaller.Start())
                    {
                        uninstaller.StandardOutput.ReadToEnd();
                        uninstaller.StandardError.ReadToEnd();
                        uninstaller.WaitForExit();
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            ProcessStartInfo install = new ProcessStartInfo
            {
                FileName = binDir + "\\cmd.exe",
                WorkingDirectory = Path.GetDirectoryName(Application.StartupPath + @"\") + @"\",
                Arguments = "/C " + installcommand,
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardError = true
            };

            install.RedirectStandardError = true;
            install.RedirectStandardOutput = true;

            using (var installer = new Process())
            {
                installer.StartInfo = install;
                installer.OutputDataReceived += new DataReceivedEventHandler((o, e) => { Console.WriteLine(e.Data); });
                installer.ErrorDataReceived += new DataReceivedEventHandler((o, e) => { Console.WriteLine(e.Data); });
                if (installer.Start())
                {
                    installer.StandardOutput.ReadToEnd();
                    installer.StandardError.ReadToEnd();
                    installer.WaitForExit();
                }
                else
                {
                    return false;
                }
            }
            return true;
        }


        /// <summary>
        /// Runs the installers contained in the service executable. An existing registration is
        /// uninstalled first, so Install does not fail on a duplicate.
        /// </summary>
        public bool InstallAndStartService(string ExeFilename)
        {
            try
            {
                AssemblyInstaller asmIns = new AssemblyInstaller(ExeFilename, null);
                if (IsRunning() || IsInstalled())
                {
                    asmIns.UseNewContext = true;
                    asmIns.Uninstall(null);
                }
                // UseNewContext makes the installer start a fresh install log rather than
                // appending to an existing one.
                asmIns.UseNewContext = true;
                asmIns.Install(null);
                asmIns.Commit(null);
                // Throws InvalidOperationException when sc reports failure. The catch below turns
                // that into a false return.
                SetRecoveryOptions("EvdeVik");

                if (!IsRunning())
                {
                    // "EvdeVik" must equal the service name registered by the service's installer.
                    // Every ServiceController in this class uses it.
                    ServiceController sc = new ServiceController("EvdeVik");
                    // WaitForStatus throws when the service is not Running within 1.5 s. That
                    // counts as failure here even if the service starts later.
                    TimeSpan timeout = TimeSpan.FromMilliseconds(1500);
                    sc.Start();
                    sc.WaitForStatus(ServiceControllerStatus.Running, timeout);
                }

            }
            catch (Exception e)
            {
                MessageBox.Show("An error occurred while installing and starting the windows service: " + e.StackTrace, e.Message, MessageBoxButtons.OK);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Uses AssemblyInstaller and disables the checkbox while it works. Returns false without
        /// doing anything when the service is neither installed nor running.
        /// </summary>
        public bool UninstallService(string ExeFilename)
        {
            using (BeginWaitCursorBlock())
            {
                cBInstalUninstall.Enabled = false;
                try
                {
                    AssemblyInstaller asmIns = new AssemblyInstaller(ExeFilename, null);
                    if (IsRunning() || IsInstalled())
                    {
                        asmIns.UseNewContext = true;
                        asmIns.Uninstall(null);
                        cBInstalUninstall.Enabled = true;
                        Application.DoEvents();
                        return true;
                    }
                }
                catch
                {
                    // When AssemblyInstaller throws, the registration is deleted with sc instead.
                    // ForceUninstall's result becomes this method's result.
                    if (ForceUninstall())
                    {
                        cBInstalUninstall.Enabled = true;
                        Application.DoEvents();
                        return true;
                    }
                    else
                    {
                        cBInstalUninstall.Enabled = true;
                        return false;
                    }
                }
            }
            cBInstalUninstall.Enabled = true;
            return false;
        }

        /// <summary>
        /// Returns false, without a message, when the service is not running. Otherwise it waits up
        /// to 15 s for the Stopped state.
        /// </summary>
        public bool StopService()
        {
            try
            {
                if (IsRunning())
                {
                    ServiceController sc = new ServiceController("EvdeVik");
                    // A stop still pending after 15 s makes WaitForStatus throw, and the warning
                    // below is shown.
                    TimeSpan timeout = TimeSpan.FromMilliseconds(15000);
                    sc.Stop();
                    sc.WaitForStatus(ServiceControllerStatus.Stopped, timeout);
                    return true;
                }
            }
            catch
            {
                MessageBox.Show("Unable to stop service after 15 seconds. Please try to stop it manually", "Service Stop", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            return false;
        }

        /// <summary>
        /// Returns false when the service is already running. A start that throws, including a 1.5
        /// s timeout, triggers a forced delete followed by a full reinstall and start.
        /// </summary>
        public bool StartService()
        {
            try
            {
                if (!IsRunning())
                {
                    ServiceController sc = new ServiceController("EvdeVik");
                    TimeSpan timeout = TimeSpan.FromMilliseconds(1500);
                    sc.Start();
                    sc.WaitForStatus(ServiceControllerStatus.Running, timeout);
                    return true;
                }
            }
            catch
            {
                // ForceUninstall reports success whenever cmd starts, so the reinstall is
                // attempted even if sc could not delete the service.
                if (ForceUninstall())
                {
                    if (InstallAndStartService(filePath))
                    {
                        return true;
                    }
                    else
                        return false;
                }
                else
                    return false;
            }
            return false;
        }

        /// <summary>
        /// Deletes the registration with "sc delete EvdeVik" run through cmd. Returns true whenever
        /// cmd could be started, whatever sc reports. Windows completes the deletion only once the
        /// service has stopped and its handles are closed.
        /// </summary>
        public bool ForceUninstall()
        {
            try
            {
                string binDir = string.Empty;

                // On 64-bit Windows this picks the 32-bit cmd.exe in SysWOW64. On 32-bit Windows
                // it uses System32.
                if (Environment.Is64BitOperatingSystem)
                {
                    binDir = Environment.ExpandEnvironmentVariables(@"%windir%\SysWOW64");
                }
                else
                {
                    binDir = Environment.ExpandEnvironmentVariables(@"%windir%\System32");
                }

                string uninstallcommand = "sc delete EvdeVik";

                ProcessStartInfo uninstall = new ProcessStartInfo
                {
                    FileName = binDir + "\\cmd.exe",
                    WorkingDirectory = Path.GetDirectoryName(Application.StartupPath + @"\") + @"\",
                    Arguments = "/C " + uninstallcommand,
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    RedirectStandardError = true
                };

                uninstall.RedirectStandardError = true;
                uninstall.RedirectStandardOutput = true;

                using (var uninstaller = new Process())
                {
                    uninstaller.StartInfo = uninstall;
                    uninstaller.OutputDataReceived += new DataReceivedEventHandler((o, e) => { Console.WriteLine(e.Data); });
                    uninstaller.ErrorDataReceived += new DataReceivedEventHandler((o, e) => { Console.WriteLine(e.Data); });
                    if (uninstaller.Start())
                    {
                        // Both pipes are read to the end before waiting, so the child cannot stall
                        // on a full output buffer. The exit code is not checked.
                        uninstaller.StandardOutput.ReadToEnd();
                        uninstaller.StandardError.ReadToEnd();
                        uninstaller.WaitForExit();
                    }
                    else
                    {
                        return false;
                    }
                }
            }
            catch (Exception)
            {
                MessageBox.Show("Unable to force uninstall the service", "Uninstall Failed", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Sets the service to restart 60000 ms (60 s) after every failure. "reset= 0" sets the
        /// failure-count reset period to 0. A non-zero exit code from sc is turned into an
        /// exception.
        /// </summary>
        static void SetRecoveryOptions(String serviceName)
        {
            var exitCode = default(Int32);

            using (var process = new Process())
            {
                var startInfo = process.StartInfo;
                // "sc" is found through the system search path, unlike the cmd.exe calls, which
                // use a full path.
                startInfo.FileName = "sc";
                startInfo.WindowStyle = ProcessWindowStyle.Hidden;
                startInfo.Arguments = String.Format("failure \"{0}\" reset= 0 actions= restart/60000", serviceName);

                process.Start();
                process.WaitForExit();

                exitCode = process.ExitCode;
            }

            if (exitCode != 0)
                throw new InvalidOperationException();
        }
        /// <summary>
        /// Reading Status throws when no service of that name exists. Any exception here is treated
        /// as "not installed".
        /// </summary>
        static bool IsInstalled()
        {
            using (ServiceController controller = new ServiceController("EvdeVik"))
            {
                try
                {
                    ServiceControllerStatus status = controller.Status;
                }
                catch
                {
                    return false;
                }
                return true;
            }
        }

        /// <summary>
        /// The installation check comes first, because reading Status on a missing service would
        /// throw.
        /// </summary>
        static bool IsRunning()
        {
            using (ServiceController controller = new ServiceController("EvdeVik"))
            {
                if (!IsInstalled()) return false;
                return (controller.Status == ServiceControllerStatus.Running);
            }
        }

        /// <summary>
        /// Runs on every close, including Cancel. Empty text fields leave their stored values
        /// untouched, so clearing a field does not erase it.
        /// </summary>
        private void HDDInfo_FormClosing(object sender, FormClosingEventArgs e)
        {
            if (!string.IsNullOrEmpty(tBAcctKey.Text))
                Settings.Default["AcctKey"] = tBAcctKey.Text;
            if (!string.IsNullOrEmpty(tBComputerName.Text))
                Settings.Default["ComputerName"] = tBComputerName.Text;
            if (!string.IsNullOrEmpty(tBIP.Text))
                Settings.Default["IP"] = tBIP.Text;
            if (cBUpdateInterval.SelectedItem != null && !string.IsNullOrEmpty(cBUpdateInterval.SelectedItem.ToString()))
            {
                int updateInt = 0;
                // An unparsable interval is stored as 0. The constructor then finds no "0" item
                // and keeps its other selection.
                int.TryParse(cBUpdateInterval.SelectedItem.ToString(), out updateInt);
                Settings.Default["UpdateInt"] = updateInt;
            }
            // When WMI found no disks, the stored "Drives" value is left unchanged.
            if (localDrives != null && localDrives.Count > 0)
            {
                checkedDrives = new Dictionary<int, LocalHddData>();
                if (cLBHDDs.CheckedItems.Count > 0)
                {
                    int counter = 0;
                    for (int cnt = 0; cnt < cLBHDDs.CheckedItems.Count; cnt++)
                    {
                        string serial = string.Empty;
                        if (cLBHDDs.CheckedItems[cnt].ToString().Split('|').Length == 2)
                            serial = cLBHDDs.CheckedItems[cnt].ToString().Split('|')[1];

                        foreach (KeyValuePair<int, LocalHddData> pair in localDrives)
                        {
                            if (serial.Equals(pair.Value.Serial))
                            {
                                // Keys are renumbered 0..n-1 in check order, so they differ from
                                // the localDrives indices used as keys in EvdeVik.cfg.
                                checkedDrives.Add(counter++, pair.Value);
                                break;
                            }
                        }
                    }
                    Settings.Default["Drives"] = JsonConvert.SerializeObject(checkedDrives);
                }
                else
                {
                    // An empty string records "nothing checked". The constructor then passes "" to
                    // the deserializer, and checkSavedDrives checks for a null result.
                    Settings.Default["Drives"] = string.Empty;
                }
            }
            // Without Save, all the assignments above would be lost when the process ends.
            Settings.Default.Save();
        }

        /// <summary>
        /// Returns only IPv4 addresses, in the order DNS lists them for this host's name. The list
        /// may be empty.
        /// </summary>
        public List<string> GetIPAddress()
        {
            IPHostEntry host;
            List<string> ipList = new List<string>();
            host = Dns.GetHostEntry(Dns.GetHostName());
            foreach (IPAddress ip in host.AddressList)
            {
                if (ip.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                {
                    ipList.Add(ip.ToString());
                }
            }
            return ipList;
        }

        /// <summary>
        /// Each click acts on the live state: running is stopped, installed is started, and missing
        /// is installed and started. The labels change only on success.
        /// </summary>
        private void btnStartStop_Click(object sender, EventArgs e)
        {
            if (IsRunning())
            {
                if (StopService())
                {
                    btnStartStop.Text = "Start";
                    lblServiceStatus.Text = "Stopped";
                    lblServiceStatus.ForeColor = System.Drawing.Color.Red;
                    Application.DoEvents();
                }
            }
            else if (IsInstalled())
            {
                if (StartService())
                {
                    btnStartStop.Text = "Stop";
                    lblServiceStatus.Text = "Running";
                    lblServiceStatus.ForeColor = System.Drawing.Color.Green;
                    Application.DoEvents();
                }
            }
            else if (!IsInstalled())
            {
                if (InstallAndStartService(filePath))
                {
                    btnStartStop.Text = "Stop";
                    lblServiceStatus.Text = "Running";
                    lblServiceStatus.ForeColor = System.Drawing.Color.Green;
                    Application.DoEvents();
                }
            }
        }

        /// <summary>
        /// CheckBox toggles Checked before Click is raised. On success the handler resets it to
        /// false, and on failure the box keeps the toggled state, which btnSave_Click then reads as
        /// a pending install or uninstall.
        /// </summary>
        private void cBInstalUninstall_Click(object sender, EventArgs e)
        {
            if (IsInstalled())
            {
                if (UninstallService(filePath))
                {
                    cBInstalUninstall.Text = "Install";
                    cBInstalUninstall.Checked = false;
                    lblServiceStatus.Text = "Not Installed";
                    lblServiceStatus.ForeColor = System.Drawing.Color.Orange;
                    Application.DoEvents();
                }
            }
            else
            {
                // The config file must be saved successfully before installing. A missing account
                // key or no checked disk stops the install here.
                if (SaveInputData() && InstallAndStartService(filePath))
                {
                    cBInstalUninstall.Text = "Uninstall";
                    cBInstalUninstall.Checked = false;
                    btnStartStop.Text = "Stop";
                    lblServiceStatus.Text = "Running";
                    lblServiceStatus.ForeColor = System.Drawing.Color.Green;
                    Application.DoEvents();
                }
            }

        }

        private void copyToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Copies the entire entry text, including size, model and serial.
            if (cLBHDDs.SelectedItem != null)
                Clipboard.SetText(cLBHDDs.SelectedItem.ToString(),TextDataFormat.Text);
        }

        private void cLBHDDs_MouseDown(object sender, MouseEventArgs e)
        {
            // Selects the entry under the pointer on any mouse button, so the right-click Copy
            // menu acts on that entry. IndexFromPoint gives -1 over empty space, which clears the
            // selection.
            cLBHDDs.SelectedIndex = cLBHDDs.IndexFromPoint(e.X, e.Y);
        }

        /// <summary>
        /// Shows the wait cursor from construction until Dispose, and keeps the static flag in step
        /// so that blocks do not nest.
        /// </summary>
        private class waitCursor : IDisposable
        {
            /// <summary>
            /// The cursor that was current before this block. Dispose puts it back.
            /// </summary>
            private Cursor oldCur;
            public waitCursor()
            {
                HDDInfo._waitCursorIsActive = true;
                this.oldCur = Cursor.Current;
                Cursor.Current = Cursors.WaitCursor;
            }
            /// <summary>
            /// Restores the cursor and clears the flag, letting the next BeginWaitCursorBlock
            /// create a new block.
            /// </summary>
            public void Dispose()
            {
                Cursor.Current = this.oldCur;
                HDDInfo._waitCursorIsActive = false;
            }
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container, which owns the context menu.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
        /// <summary>
        /// Builds and places every control, wires the click, mouse-down and FormClosing handlers,
        /// and seeds the interval box with 30 to 1440 minutes, which the constructor may replace.
        /// The disk list checks an item on a single click, and the computer name box is read-only.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(HDDInfo));
            this.cLBHDDs = new System.Windows.Forms.CheckedListBox();
            this.label1 = new System.Windows.Forms.Label();
            this.gBSettings = new System.Windows.Forms.GroupBox();
            this.tBIP = new System.Windows.Forms.TextBox();
            this.lblIP = new System.Windows.Forms.Label();
            this.tBComputerName = new System.Windows.Forms.TextBox();
            this.lblComputerName = new System.Windows.Forms.Label();
            this.tBAcctKey = new System.Windows.Forms.TextBox();
            this.lblAccountKey = new System.Windows.Forms.Label();
            this.btnSave = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.gBMngService = new System.Windows.Forms.GroupBox();
            this.cBInstalUninstall = new System.Windows.Forms.CheckBox();
            this.cBUpdateInterval = new System.Windows.Forms.ComboBox();
            this.lblUpdateInt = new System.Windows.Forms.Label();
            this.btnStartStop = new System.Windows.Forms.Button();
            this.lblServiceStatus = new System.Windows.Forms.Label();
            this.lblSrvStatusText = new System.Windows.Forms.Label();
            this.cMScheckListMenu = new System.Windows.Forms.ContextMenuStrip(this.components);
            this.copyToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.gBSettings.SuspendLayout();
            this.gBMngService.SuspendLayout();
            this.cMScheckListMenu.SuspendLayout();
            this.SuspendLayout();
            // 
            // cLBHDDs
            // 
            this.cLBHDDs.CheckOnClick = true;
            this.cLBHDDs.ContextMenuStrip = this.cMScheckListMenu;
            this.cLBHDDs.FormattingEnabled = true;
            this.cLBHDDs.HorizontalScrollbar = true;
            this.cLBHDDs.Location = new System.Drawing.Point(40, 62);
            this.cLBHDDs.Name = "cLBHDDs";
            this.cLBHDDs.Size = new System.Drawing.Size(434, 151);
            this.cLBHDDs.TabIndex = 2;
            this.cLBHDDs.MouseDown += new System.Windows.Forms.MouseEventHandler(this.cLBHDDs_MouseDown);
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(36, 22);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(324, 20);
            this.label1.TabIndex = 1;
            this.label1.Text = "Please check the HDDs you want to monitor:";
            // 
            // gBSettings
            // 
            this.gBSettings.Controls.Add(this.tBIP);
            this.gBSettings.Controls.Add(this.lblIP);
            this.gBSettings.Controls.Add(this.tBComputerName);
            this.gBSettings.Controls.Add(this.lblComputerName);
            this.gBSettings.Controls.Add(this.tBAcctKey);
            this.gBSettings.Controls.Add(this.lblAccountKey);
            this.gBSettings.Controls.Add(this.label1);
            this.gBSettings.Controls.Add(this.cLBHDDs);
            this.gBSettings.Location = new System.Drawing.Point(12, 12);
            this.gBSettings.Name = "gBSettings";
            this.gBSettings.Size = new System.Drawing.Size(818, 262);
            this.gBSettings.TabIndex = 2;
            this.gBSettings.TabStop = false;
            this.gBSettings.Text = "Settings";
            // 
            // tBIP
            // 
            this.tBIP.Location = new System.Drawing.Point(531, 208);
            this.tBIP.Name = "tBIP";
            this.tBIP.Size = new System.Drawing.Size(265, 26);
            this.tBIP.TabIndex = 7;
            // 
            // lblIP
            // 
            this.lblIP.Location = new System.Drawing.Point(526, 178);
            this.lblIP.Name = "lblIP";
            this.lblIP.Size = new System.Drawing.Size(159, 22);
            this.lblIP.TabIndex = 7;
            this.lblIP.Text = "Please enter your IP:";
            // 
            // tBComputerName
            // 
            this.tBComputerName.Location = new System.Drawing.Point(531, 128);
            this.tBComputerName.Name = "tBComputerName";
            this.tBComputerName.ReadOnly = true;
            this.tBComputerName.Size = new System.Drawing.Size(265, 26);
            this.tBComputerName.TabIndex = 6;
            // 
            // lblComputerName
            // 
            this.lblComputerName.AutoSize = true;
            this.lblComputerName.Location = new System.Drawing.Point(526, 95);
            this.lblComputerName.Name = "lblComputerName";
            this.lblComputerName.Size = new System.Drawing.Size(129, 20);
            this.lblComputerName.TabIndex = 5;
            this.lblComputerName.Text = "Computer Name:";
            // 
            // tBAcctKey
            // 
            this.tBAcctKey.Location = new System.Drawing.Point(531, 55);
            this.tBAcctKey.Name = "tBAcctKey";
            this.tBAcctKey.Size = new System.Drawing.Size(265, 26);
            this.tBAcctKey.TabIndex = 4;
            // 
            // lblAccountKey
            // 
            this.lblAccountKey.AutoSize = true;
            this.lblAccountKey.Location = new System.Drawing.Point(526, 22);
            this.lblAccountKey.Name = "lblAccountKey";
            this.lblAccountKey.Size = new System.Drawing.Size(225, 20);
            this.lblAccountKey.TabIndex = 3;
            this.lblAccountKey.Text = "Please enter your account key:";
            // 
            // btnSave
            // 
            this.btnSave.Location = new System.Drawing.Point(669, 429);
            this.btnSave.Name = "btnSave";
            this.btnSave.Size = new System.Drawing.Size(140, 35);
            this.btnSave.TabIndex = 3;
            this.btnSave.Text = "Save";
            this.btnSave.UseVisualStyleBackColor = true;
            this.btnSave.Click += new System.EventHandler(this.btnSave_Click);
            // 
            // btnCancel
            // 
            this.btnCancel.Location = new System.Drawing.Point(52, 429);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(110, 35);
            this.btnCancel.TabIndex = 4;
            this.btnCancel.Text = "Cancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            // 
            // gBMngService
            // 
            this.gBMngService.Controls.Add(this.cBInstalUninstall);
            this.gBMngService.Controls.Add(this.cBUpdateInterval);
            this.gBMngService.Controls.Add(this.lblUpdateInt);
            this.gBMngService.Controls.Add(this.btnStartStop);
            this.gBMngService.Controls.Add(this.lblServiceStatus);
            this.gBMngService.Controls.Add(this.lblSrvStatusText);
            this.gBMngService.Location = new System.Drawing.Point(12, 294);
            this.gBMngService.Name = "gBMngService";
            this.gBMngService.Size = new System.Drawing.Size(818, 100);
            this.gBMngService.TabIndex = 5;
            this.gBMngService.TabStop = false;
            this.gBMngService.Text = "Manage Service";
            // 
            // cBInstalUninstall
            // 
            this.cBInstalUninstall.AutoSize = true;
            this.cBInstalUninstall.Location = new System.Drawing.Point(214, 42);
            this.cBInstalUninstall.Name = "cBInstalUninstall";
            this.cBInstalUninstall.Size = new System.Drawing.Size(77, 24);
            this.cBInstalUninstall.TabIndex = 8;
            this.cBInstalUninstall.Text = "Install";
            this.cBInstalUninstall.UseVisualStyleBackColor = true;
            this.cBInstalUninstall.Click += new System.EventHandler(this.cBInstalUninstall_Click);
            // 
            // cBUpdateInterval
            // 
            this.cBUpdateInterval.FormattingEnabled = true;
            this.cBUpdateInterval.Items.AddRange(new object[] {
            "30",
            "60",
            "240",
            "480",
            "720",
            "1440"});
            this.cBUpdateInterval.Location = new System.Drawing.Point(716, 40);
            this.cBUpdateInterval.Name = "cBUpdateInterval";
            this.cBUpdateInterval.Size = new System.Drawing.Size(80, 28);
            this.cBUpdateInterval.TabIndex = 7;
            // 
            // lblUpdateInt
            // 
            this.lblUpdateInt.AutoSize = true;
            this.lblUpdateInt.Location = new System.Drawing.Point(526, 43);
            this.lblUpdateInt.Name = "lblUpdateInt";
            this.lblUpdateInt.Size = new System.Drawing.Size(161, 20);
            this.lblUpdateInt.TabIndex = 6;
            this.lblUpdateInt.Text = "Update Interval (min):";
            // 
            // btnStartStop
            // 
            this.btnStartStop.Location = new System.Drawing.Point(350, 35);
            this.btnStartStop.Name = "btnStartStop";
            this.btnStartStop.Size = new System.Drawing.Size(124, 35);
            this.btnStartStop.TabIndex = 3;
            this.btnStartStop.Text = "Start";
            this.btnStartStop.UseVisualStyleBackColor = true;
            this.btnStartStop.Click += new System.EventHandler(this.btnStartStop_Click);
            // 
            // lblServiceStatus
            // 
            this.lblServiceStatus.AutoSize = true;
            this.lblServiceStatus.Location = new System.Drawing.Point(93, 43);
            this.lblServiceStatus.Name = "lblServiceStatus";
            this.lblServiceStatus.Size = new System.Drawing.Size(76, 20);
            this.lblServiceStatus.TabIndex = 1;
            this.lblServiceStatus.Text = "Unknown";
            // 
            // lblSrvStatusText
            // 
            this.lblSrvStatusText.AutoSize = true;
            this.lblSrvStatusText.Location = new System.Drawing.Point(26, 43);
            this.lblSrvStatusText.Name = "lblSrvStatusText";
            this.lblSrvStatusText.Size = new System.Drawing.Size(60, 20);
            this.lblSrvStatusText.TabIndex = 0;
            this.lblSrvStatusText.Text = "Status:";
            // 
            // cMScheckListMenu
            // 
            this.cMScheckListMenu.ImageScalingSize = new System.Drawing.Size(24, 24);
            this.cMScheckListMenu.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.copyToolStripMenuItem});
            this.cMScheckListMenu.Name = "cMScheckListMenu";
            this.cMScheckListMenu.Size = new System.Drawing.Size(140, 34);
            // 
            // copyToolStripMenuItem
            // 
            this.copyToolStripMenuItem.Name = "copyToolStripMenuItem";
            this.copyToolStripMenuItem.Size = new System.Drawing.Size(139, 30);
            this.copyToolStripMenuItem.Text = "Copy";
            this.copyToolStripMenuItem.Click += new System.EventHandler(this.copyToolStripMenuItem_Click);
            // 
            // HDDInfo
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(861, 511);
            this.Controls.Add(this.gBMngService);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnSave);
            this.Controls.Add(this.gBSettings);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "HDDInfo";
            this.Text = "HDD Info";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.HDDInfo_FormClosing);
            this.gBSettings.ResumeLayout(false);
            this.gBSettings.PerformLayout();
            this.gBMngService.ResumeLayout(false);
            this.gBMngService.PerformLayout();
            this.cMScheckListMenu.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
