/*
 * Defines the drive records the service reads and reports. LocalHddData holds one configured drive
 * from the config file, HddData adds a failure-prediction flag and a table of SMART attributes
 * keyed by attribute id, and SmartInfo holds one attribute's values. Run_Check copies each
 * LocalHddData into an HddData and fills the table from WMI, and postJSON serializes those HddData
 * objects, so their public properties and fields appear in the posted JSON.
 */
using System;
using System.Collections.Generic;

namespace EvdeVik_Service
{
    /// <summary>
    /// One configured drive entry as read from EvdeVik.cfg.
    /// </summary>
    public class LocalHddData
    {
        /// <summary>
        /// Sent with the report but replaced by *** in the local submission log.
        /// </summary>
        public String AcctKey { get; set; }
        public int Index { get; set; }
        public String ID { get; set; }
        public String Model { get; set; }
        public String Type { get; set; }
        /// <summary>
        /// Compared exactly against the trimmed hardware serial; "None" matches a disk that reports
        /// no serial.
        /// </summary>
        public String Serial { get; set; }
        public Double Size { get; set; }
        public String CompName { get; set; }
        public String IP { get; set; }
        /// <summary>
        /// Minutes between checks; only the first positive value in the config is used, and it is
        /// not copied to HddData.
        /// </summary>
        public Int32 UpdateInt { get; set; }
        public LocalHddData()
        { }
    }
    public class HddData : LocalHddData
    {
        /// <summary>
        /// Null until the failure-status query reaches this drive; then true when no failure is
        /// predicted.
        /// </summary>
        public bool? IsOK { get; set; }
        /// <summary>
        /// Each instance builds its own table, so drives never share SmartInfo objects. Only these
        /// ids can be filled, since an unlisted id throws when Run_Check indexes it and is skipped;
        /// entry 0 is never written because Run_Check ignores id 0.
        /// </summary>
        public Dictionary<Int32, SmartInfo> Attributes = new System.Collections.Generic.Dictionary<Int32, SmartInfo>()
            {
                { 0, new SmartInfo("Invalid") },
                { 1, new SmartInfo("Raw read error rate") },
                { 2, new SmartInfo("Throughput performance") },
                { 3, new SmartInfo("Spinup time") },
                { 4, new SmartInfo("Start/Stop count") },
                { 5, new SmartInfo("Reallocated sector count") },
                { 6, new SmartInfo("Read channel margin") },
                { 7, new SmartInfo("Seek error rate") },
                { 8, new SmartInfo("Seek timer performance") },
                { 9, new SmartInfo("Power-on hours count") },
                { 10, new SmartInfo("Spinup retry count") },
                { 11, new SmartInfo("Calibration retry count") },
                { 12, new SmartInfo("Power cycle count") },
                { 13, new SmartInfo("Soft read error rate") },
                { 173, new SmartInfo("SSD Wear Leveling Count") },
                { 181, new SmartInfo("Program Fail Count Total") },
                { 182, new SmartInfo("Erase Fail Count") },
                { 184, new SmartInfo("End-to-End error") },
                { 190, new SmartInfo("Airflow Temperature") },
                { 191, new SmartInfo("G-sense error rate") },
                { 192, new SmartInfo("Power-off retract count") },
                { 193, new SmartInfo("Load/Unload cycle count") },
                { 194, new SmartInfo("HDD temperature") },
                { 195, new SmartInfo("Hardware ECC recovered") },
                { 196, new SmartInfo("Reallocation count") },
                { 197, new SmartInfo("Current pending sector count") },
                { 198, new SmartInfo("Offline scan uncorrectable count") },
                { 199, new SmartInfo("UDMA CRC error rate") },
                { 200, new SmartInfo("Write error rate") },
                { 201, new SmartInfo("Soft read error rate") },
                { 202, new SmartInfo("Data Address Mark errors") },
                { 203, new SmartInfo("Run out cancel") },
                { 204, new SmartInfo("Soft ECC correction") },
                { 205, new SmartInfo("Thermal asperity rate (TAR)") },
                { 206, new SmartInfo("Flying height") },
                { 207, new SmartInfo("Spin high current") },
                { 208, new SmartInfo("Spin buzz") },
                { 209, new SmartInfo("Offline seek performance") },
                { 220, new SmartInfo("Disk shift") },
                { 221, new SmartInfo("G-sense error rate") },
                { 222, new SmartInfo("Loaded hours") },
                { 223, new SmartInfo("Load/unload retry count") },
                { 224, new SmartInfo("Load friction") },
                { 225, new SmartInfo("Load/Unload cycle count") },
                { 226, new SmartInfo("Load-in time") },
                { 227, new SmartInfo("Torque amplification count") },
                { 228, new SmartInfo("Power-off retract count") },
                { 230, new SmartInfo("GMR head amplitude") },
                { 231, new SmartInfo("Temperature") },
                { 240, new SmartInfo("Head flying hours") },
                { 250, new SmartInfo("Read error retry rate") },
            };
        public HddData() : base()
        { }
    }
    public class SmartInfo
    {
        public Boolean HasData
        {
            get
            {
                // An attribute none of whose four numbers was written reads as having no data; a
                // real reading of all zeros looks the same.
                if (Current == 0 && Worst == 0 && Threshold == 0 && Data == 0) { return false; }
                else { return true; }
            }
        }
        public String Attribute { get; set; }
        public int Current { get; set; }
        public int Worst { get; set; }
        /// <summary>
        /// Filled from the thresholds table, in a separate pass from Current, Worst and Data.
        /// </summary>
        public Int32 Threshold { get; set; }
        public Int32 Data { get; set; }
        /// <summary>
        /// False by default, so an attribute never read also reports not OK; check HasData first.
        /// </summary>
        public Boolean IsOK { get; set; }
        public SmartInfo() : base()
        { }
        public SmartInfo(String attributeName) : base()
        {
            Attribute = attributeName;
        }
    }
}
