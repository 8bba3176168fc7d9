/*
 * Runs as a Windows service that, on a timer, loads a list of disks from a JSON config file, finds
 * each one among the machine's physical media by serial number, reads its SMART failure status,
 * attribute values and thresholds through WMI, and posts the results as JSON to a configured URL.
 * The constructor reads the config and picks the check interval, and OnStart arms a timer whose
 * handler Run_Check does one full pass. Run_Check uses createMappingsList to pin each configured
 * serial to a hardware position, then walks three WMI classes in that position order. It hands the
 * results to postJSON, which also appends a masked copy and the server reply to a local log.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Management;
using System.ServiceProcess;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;

namespace EvdeVik_Service
{
    /// <summary>
    /// Windows service that periodically reads SMART status for the disks listed in EvdeVik.cfg,
    /// matches them to installed hardware by serial number, and posts the results as JSON.
    /// </summary>
    public class EvdeVik : ServiceBase
    {
        /// <summary>
        /// Configured drives keyed as in the config file; stays null if the file can't be read, and
        /// then Run_Check posts nothing.
        /// </summary>
        internal System.Collections.Generic.Dictionary<int, LocalHddData> localDrives;
        /// <summary>
        /// Created in OnStart; Run_Check stops and restarts it around each pass.
        /// </summary>
        internal System.Timers.Timer _timer = null;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Read once, in the constructor, from the folder the executable runs in.
        /// </summary>
        private string _CfgFilePath = AppDomain.CurrentDomain.BaseDirectory + "\\EvdeVik.cfg";
        /// <summary>
        /// Minutes between checks; stays 5 when no configured drive gives a positive UpdateInt.
        /// </summary>
        private Int32 _checkInterval = 5;

        public EvdeVik()
        {
            InitializeComponent();
            try
            {
                // The file is copied into memory and rewound to position 0 so the serializer reads
                // from the start after the file handle is closed.
                MemoryStream streamIn = new MemoryStream();
                using (FileStream readStream = File.OpenRead(_CfgFilePath))
                {
                    readStream.CopyTo(streamIn);
                }
                streamIn.Position = 0;
                // DataContractJsonSerializer reads a dictionary as a JSON array of objects with
                // Key and Value members.
                System.Runtime.Serialization.Json.DataContractJsonSerializer deserializer =
                    new System.Runtime.Serialization.Json.DataContractJsonSerializer(
                    typeof(System.Collections.Generic.Dictionary<Int32, LocalHddData>));
                localDrives = (System.Collections.Generic.Dictionary<Int32, LocalHddData>)deserializer.ReadObject(streamIn);
                // The first entry in enumeration order with a positive UpdateInt sets the interval
                // for the whole service; e.g. entries with 0, 10 and 15 give 10.
                foreach (System.Collections.Generic.KeyValuePair<Int32, LocalHddData> entry in localDrives)
                {
                    if (entry.Value != null && entry.Value.UpdateInt > 0)
                    {
                        _checkInterval = entry.Value.UpdateInt;
                        break;
                    }
                }
            }
            catch (IOException ex)
            {
                // Only IOException is handled here, so an unreadable file leaves localDrives null
                // and the service still starts.
                EventLog.WriteEntry("EvdeVik ran into an error while logging the submited data: " + ex.Message + ex.Message + System.Environment.NewLine + ex.StackTrace,
                                    System.Diagnostics.EventLogEntryType.Error);
            }
        }

        protected override void OnStart(string[] args)
        {
            // Interval in milliseconds: 5 minutes gives 5 × 60 × 1000 = 300000. The first check
            // runs one full interval after start, not at start.
            _timer = new System.Timers.Timer(_checkInterval * 60 * 1000); // every n minutes
            _timer.Elapsed += new System.Timers.ElapsedEventHandler(this.Run_Check);
            _timer.Start();
        }

        protected override void OnStop()
        {
        }

        private void Run_Check(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Stopping the timer for the whole pass keeps slow WMI or network calls from
            // overlapping the next tick; the restart at the end means the interval is measured
            // from the end of a pass.
            _timer.Stop();
            try
            {
                EventLog.WriteEntry("Starting EvdeVik to check disks",
                                    System.Diagnostics.EventLogEntryType.Information,
                                    100);

                // physicalDrives holds copies of the configured entries re-keyed 0, 1, 2…;
                // mappedDrives re-keys them by hardware position so the WMI loops can index them
                // directly.
                System.Collections.Generic.Dictionary<int, HddData> physicalDrives = new System.Collections.Generic.Dictionary<int, HddData>();
                System.Collections.Generic.Dictionary<int, HddData> mappedDrives = new System.Collections.Generic.Dictionary<int, HddData>();

                int idx = 0;
                if (localDrives != null && localDrives.Count > 0)
                {
                    foreach (System.Collections.Generic.KeyValuePair<int, LocalHddData> localDrive in localDrives)
                    {
                        // Each entry is copied into a fresh HddData so it gets its own attribute
                        // table; UpdateInt is not carried over.
                        HddData drive = new HddData();
                        drive.ID = localDrive.Value.ID;
                        drive.Model = localDrive.Value.Model;
                        drive.Type = localDrive.Value.Type;
                        drive.Serial = localDrive.Value.Serial;
                        drive.Index = localDrive.Value.Index;
                        drive.IP = localDrive.Value.IP;
                        drive.AcctKey = localDrive.Value.AcctKey;
                        drive.CompName = localDrive.Value.CompName;
                        drive.Size = localDrive.Value.Size;
                        physicalDrives.Add(idx++, drive);
                    }

                    // Keys are hardware positions, values the serials matched there.
                    Hashtable deviceIndexMap = createMappingsList(physicalDrives);

                    foreach (DictionaryEntry deviceIndex in deviceIndexMap)
                    {
                        Int32 mapListIndex = -1;
                        // Keys are boxed ints, so the string round trip normally succeeds; the
                        // else branch only logs.
                        if (Int32.TryParse(deviceIndex.Key.ToString(), out mapListIndex))
                        {
                            if (mapListIndex >= 0)
                            {
                                foreach (KeyValuePair<int, HddData> physDrive in physicalDrives)
                                {
                                    // The serial in the map links a position back to its
                                    // configured drive; e.g. entry 2 → "ABC" puts the drive with
                                    // serial "ABC" at mappedDrives[2].
                                    if (physDrive.Value.Serial.Equals(deviceIndex.Value))
                                    {
                                        mappedDrives.Add(mapListIndex,
                                                         physDrive.Value);
                                    }
                                }
                            }
                        }
                        else
                        {
                            EventLog.WriteEntry("EvdeVik ran into an error parsing mapped drives keys: " + deviceIndex.Key.ToString()
                                                + System.Environment.NewLine + " parsed as: " + mapListIndex.ToString(),
                                                System.Diagnostics.EventLogEntryType.Warning);
                        }
                    }


                    ManagementObjectSearcher searcher;
                    // The searcher is reused for three root\wmi queries, each replacing the query
                    // set here before Get is called.
                    searcher = new ManagementObjectSearcher("SELECT * FROM Win32_DiskDrive");
                    searcher.Scope = new ManagementScope(@"\\.\root\wmi");

                    try
                    {
                        // Each pass counts instances from 0 and treats the nth one as the disk at
                        // position n from createMappingsList, so data reaches the right drive only
                        // when this enumeration order matches the Win32_PhysicalMedia order.
                        searcher.Query = new ObjectQuery("Select * from MSStorageDriver_FailurePredictStatus");
                        idx = 0;
                        foreach (ManagementObject queryObj in searcher.Get())
                        {
                            if (deviceIndexMap.Contains(idx))
                            {
                                // IsOK is the inverse of PredictFailure; drives not reached here
                                // keep IsOK null.
                                mappedDrives[idx].IsOK = !(bool)queryObj.Properties["PredictFailure"].Value;
                            }
                            idx++;
                        }
                    }
                    catch (ManagementException err)
                    {
                        EventLog.WriteEntry("EvdeVik ran into an error while querying WMI data: " + err.Message
                                            + System.Environment.NewLine + err.StackTrace,
                                            System.Diagnostics.EventLogEntryType.Warning);
                    }

                    try
                    {
                        searcher.Query = new ObjectQuery("Select * from MSStorageDriver_FailurePredictData");
                        idx = 0;
                        foreach (ManagementObject queryObj in searcher.Get())
                        {
                            if (deviceIndexMap.Contains(idx))
                            {
                                // Entry j of 30 starts at byte j × 12 + 2: id there, flags two
                                // bytes later, then current and worst, then four raw bytes read as
                                // Int32. For j = 1 that is id at byte 14, flags 16, current 17,
                                // worst 18, data 19–22.
                                Byte[] bytes = (Byte[])queryObj.Properties["VendorSpecific"].Value;
                                for (Int32 j = 0; j < 30; j++)
                                {
                                    try
                                    {
                                        Int32 id = bytes[j * 12 + 2];
                                        // Bit 0 of the flag byte is read as an invalid marker and
                                        // stored inverted in IsOK.
                                        Boolean invalid = ((bytes[j * 12 + 4] & 0x01) == 0x01);
                                        int current = bytes[j * 12 + 5];
                                        int worst = bytes[j * 12 + 6];
                                        // BitConverter uses the machine's byte order; the last
                                        // entry reads bytes 355–358.
                                        Int32 data = BitConverter.ToInt32(bytes, j * 12 + 7);
                                        // Id 0 marks an empty slot.
                                        if (id != 0)
                                        {
                                            // An id missing from the HddData attribute table
                                            // throws KeyNotFoundException, which the per-entry
                                            // catch swallows, so unlisted attributes are dropped.
                                            mappedDrives[idx].Attributes[id].Current = current;
                                            mappedDrives[idx].Attributes[id].Worst = worst;
                                            mappedDrives[idx].Attributes[id].Data = data;
                                            mappedDrives[idx].Attributes[id].IsOK = !invalid;
                                        }
                                    }
                                    catch
                                    {
                                        // the current j value is messing up somehow, ignore it
                                    }
                                }
                            }
                            idx++;
                        }
                    }
                    catch (ManagementException err)
                    {
                        EventLog.WriteEntry("EvdeVik ran into an error while querying WMI data: " + err.Message
                                            + System.Environment.NewLine + err.StackTrace,
                                            System.Diagnostics.EventLogEntryType.Warning);
                    }

                    try
                    {
                        searcher.Query = new ObjectQuery("Select * from MSStorageDriver_FailurePredictThresholds");
                        idx = 0;
                        foreach (ManagementObject queryObj in searcher.Get())
                        {
                            if (deviceIndexMap.Contains(idx))
                            {
                                // Same 12-byte entry layout as the data table, but here the byte
                                // after the id is the threshold; e.g. j = 0 gives id at byte 2 and
                                // threshold at byte 3.
                                Byte[] bytes = (Byte[])queryObj.Properties["VendorSpecific"].Value;

                                for (Int32 j = 0; j < 30; j++)
                                {
                                    try
                                    {
                                        Int32 id = bytes[j * 12 + 2];
                                        Int32 threshold = bytes[j * 12 + 3];
                                        if (id != 0)
                                        {
                                            // Matched by attribute id rather than slot, so the
                                            // threshold lands on the same SmartInfo as the values
                                            // read in the previous pass.
                                            mappedDrives[idx].Attributes[id].Threshold = threshold;
                                        }
                                    }
                                    catch
                                    {
                                        // the current j value is messing up somehow, ignore it
                                    }
                                }
                            }
                            idx++;
                        }
                    }
                    catch (ManagementException err)
                    {
                        EventLog.WriteEntry("EvdeVik ran into an error while querying WMI data: " + err.Message
                                            + System.Environment.NewLine + err.StackTrace,
                                            System.Diagnostics.EventLogEntryType.Warning);
                    }
                }

                // Nothing is posted when no configured drive was found in the hardware; the target
                // URL comes from the ReportURL app setting.
                if (mappedDrives != null && mappedDrives.Count > 0)
                    postJSON(mappedDrives, System.Configuration.ConfigurationManager.AppSettings["ReportURL"]);

                EventLog.WriteEntry("EvdeVik finished checking the disks and submitting the data",
                                    System.Diagnostics.EventLogEntryType.Information,
                                    100);
            }
            catch (System.Exception ex)
            {
                // Any other failure in a pass, including one thrown by postJSON, is logged here so
                // the timer is still restarted below.
                EventLog.WriteEntry("EvdeVik ran into an error while trying to check the disks: "
                                    + ex.Message + System.Environment.NewLine + ex.StackTrace, System.Diagnostics.EventLogEntryType.Error);
            }
            _timer.Start();
        }

        /// <summary>
        /// Maps hardware enumeration position to configured serial. A null SerialNumber reads as
        /// "None", as the window lists it.
        /// </summary>
        internal System.Collections.Hashtable createMappingsList(System.Collections.Generic.Dictionary<int, HddData> drives)
        {
            // Keys are positions in Win32_PhysicalMedia enumeration order; a position is added
            // only when its serial matches a configured drive.
            Hashtable indexMap = new Hashtable();
            ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT * FROM Win32_PhysicalMedia");
            try
            {
                int idx = 0;
                foreach (ManagementObject queryObj in searcher.Get())
                {
                    foreach (KeyValuePair<int, HddData> drive in drives)
                    {
                        // The hardware serial is trimmed before comparing, so padded serials still
                        // match; the first configured drive with that serial wins.
                        if (drive.Value.Serial.Equals(queryObj["SerialNumber"] == null ? "None" : queryObj["SerialNumber"].ToString().Trim()))
                        {
                            indexMap.Add(idx, drive.Value.Serial);
                            break;
                        }
                    }
                    // Stops early once every configured drive has a position; e.g. two drives
                    // found at positions 0 and 3 end the scan at 3.
                    if (indexMap != null && drives != null &&
                        indexMap.Count.Equals(drives.Count)) { break; }
                    idx++;
                }
            }
            catch (ManagementException e)
            {
                // The error is logged and the map built so far is returned.
                EventLog.WriteEntry("An error occurred while querying for WMI data: " + e.Message
                                    + System.Environment.NewLine + e.StackTrace, System.Diagnostics.EventLogEntryType.Warning);
            }
            return indexMap;
        }

        private void postJSON(Dictionary<Int32, HddData> Data, String URL)
        {
            // Sets TLS 1.2 for the whole process, since ServicePointManager is global.
            ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
            String response = string.Empty;
            // Create runs outside the try, so a null or malformed URL throws to Run_Check's
            // general catch rather than being logged here.
            var httpWebRequest = (HttpWebRequest)WebRequest.Create(URL);
            httpWebRequest.ContentType = "application/json";
            httpWebRequest.Method = "POST";
            try
            {
                using (var streamWriter = new StreamWriter(httpWebRequest.GetRequestStream()))
                {
                    // The dictionary serializes as a JSON object keyed by hardware position, e.g.
                    // {"0":{...},"2":{...}}, with each drive's AcctKey included.
                    string DataJson = JsonConvert.SerializeObject(Data, new KeyValuePairConverter());
                    streamWriter.Write(DataJson);
                }


                // Reading the response completes the request; on WebException response stays empty
                // and the log below still records the submission.
                using (var streamReader = new StreamReader(httpWebRequest.GetResponse().GetResponseStream()))
                {
                    response = streamReader.ReadToEnd();
                }
            }
            catch (WebException ex)
            {
                EventLog.WriteEntry("EvdeVik ran into an error while submitting the data to the server: " +
                                    ex.Message + System.Environment.NewLine + ex.StackTrace,
                                    System.Diagnostics.EventLogEntryType.Warning);
            }

            try
            {
                // The log is opened three times in append mode, each writer closed before the next
                // opens, giving header, masked payload, then response.
                StreamWriter log = new StreamWriter(AppDomain.CurrentDomain.BaseDirectory + "SubmissionLog.log", true);
                StringBuilder sb = new StringBuilder();
                sb.Append(System.Environment.NewLine + DateTime.Now.ToLongDateString() + System.Environment.NewLine);
                sb.Append("Submission Request:" + System.Environment.NewLine);
                log.Write(sb.ToString()); log.Close();
                using (StreamWriter writer = new StreamWriter(AppDomain.CurrentDomain.BaseDirectory + "SubmissionLog.log", true))
                {
                    // The payload is serialized again and parsed so AcctKey can be replaced with
                    // *** in the logged copy only; the posted body carried the real value.
                    string DataJson = JsonConvert.SerializeObject(Data, new KeyValuePairConverter());
                    Newtonsoft.Json.Linq.JObject loggedData = Newtonsoft.Json.Linq.JObject.Parse(DataJson);
                    foreach (Newtonsoft.Json.Linq.JProperty loggedDrive in loggedData.Properties())
                    {
                        Newtonsoft.Json.Linq.JObject driveData = loggedDrive.Value as Newtonsoft.Json.Linq.JObject;
                        if (driveData != null && driveData["AcctKey"] != null) { driveData["AcctKey"] = "***"; }
                    }
                    // Written on a single line with no indentation.
                    writer.Write(loggedData.ToString(Formatting.None));
                    writer.Close();
                }
                StreamWriter log2 = new StreamWriter(AppDomain.CurrentDomain.BaseDirectory + "SubmissionLog.log", true);
                sb = new StringBuilder();
                sb.Append(System.Environment.NewLine + "Submission Response:" + System.Environment.NewLine);
                sb.Append(response);
                // Empty when the post failed.
                log2.Write(sb); log2.Close();
            }
            catch (IOException ex)
            {
                // Only IOException is caught; the post has already been sent by this point.
                EventLog.WriteEntry("EvdeVik ran into an error while logging the submited data: "
                                    + ex.Message + ex.Message + System.Environment.NewLine + ex.StackTrace,
                                    System.Diagnostics.EventLogEntryType.Error);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// ServiceName must match the name ProjectInstaller registers and starts.
        /// </summary>
        private void InitializeComponent()
        {
            // 
            // EvdeVik
            // 
            this.ServiceName = "EvdeVik";

        }
    }
}
