// Stand-in for WMI, built on Linux in place of the framework's System.Management. It answers
// "SELECT ... FROM Class" with the instances that the JSON file named by WMI_DATA lists for that
// class: {"Class": [{"Property": value, ...}, ...], ...}. An array of numbers reads as byte[].
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Newtonsoft.Json.Linq;

namespace System.Management
{
    public class ManagementException : SystemException
    {
        public ManagementException(string message) : base(message) { }
    }

    public class ManagementScope
    {
        public ManagementScope(string path) { Path = path; }
        internal string Path { get; private set; }
    }

    public class ObjectQuery
    {
        public ObjectQuery(string queryString) { QueryString = queryString; }
        public string QueryString { get; private set; }
    }

    public class ManagementObjectSearcher
    {
        public ManagementObjectSearcher(string queryString)
        {
            Query = new ObjectQuery(queryString);
        }

        public ManagementScope Scope { get; set; }
        public ObjectQuery Query { get; set; }

        public ManagementObjectCollection Get()
        {
            // A scope "\\server\namespace" connects to that machine; any but this one is out of reach.
            Match server = Regex.Match(Scope == null ? "" : Scope.Path, @"^\\\\([^\\]+)");
            if (server.Success && !new[] { ".", "localhost", Environment.MachineName }.Contains(server.Groups[1].Value, StringComparer.OrdinalIgnoreCase))
                throw new System.Runtime.InteropServices.COMException("The RPC server is unavailable.", unchecked((int)0x800706BA));
            // Only the class after FROM is read: the selected properties and any WHERE clause are
            // ignored here, whereas WMI returns only the instances that match the WHERE condition.
            Match from = Regex.Match(Query.QueryString, @"\bFROM\s+(\w+)", RegexOptions.IgnoreCase);
            string dataPath = Environment.GetEnvironmentVariable("WMI_DATA");
            if (string.IsNullOrEmpty(dataPath) || !File.Exists(dataPath))
                throw new ManagementException("No description of the disks: set WMI_DATA to a JSON file");
            JArray instances = JObject.Parse(File.ReadAllText(dataPath))[from.Groups[1].Value] as JArray;
            if (instances == null)
                throw new ManagementException("Invalid class");
            return new ManagementObjectCollection(instances.Select(i => new ManagementObject((JObject)i)).ToList());
        }
    }

    public class ManagementObjectCollection : IEnumerable
    {
        private readonly List<ManagementObject> objects;
        internal ManagementObjectCollection(List<ManagementObject> objects) { this.objects = objects; }
        public IEnumerator GetEnumerator() { return objects.GetEnumerator(); }
    }

    public class ManagementObject
    {
        internal ManagementObject(JObject instance) { Properties = new PropertyDataCollection(instance); }
        public PropertyDataCollection Properties { get; private set; }
        public object this[string propertyName] { get { return Properties[propertyName].Value; } }
    }

    public class PropertyDataCollection
    {
        private readonly JObject instance;
        internal PropertyDataCollection(JObject instance) { this.instance = instance; }
        /// <summary>
        /// A property the instance lacks gives a PropertyData whose Value is null in this stub; the
        /// indexer of System.Management throws ManagementException for an unknown property.
        /// </summary>
        public PropertyData this[string propertyName] { get { return new PropertyData(instance[propertyName]); } }
    }

    public class PropertyData
    {
        internal PropertyData(JToken token)
        {
            if (token is JArray)
                Value = token.Select(b => (byte)b).ToArray();
            else if (token is JValue)
                Value = ((JValue)token).Value;
        }
        public object Value { get; private set; }
    }
}
