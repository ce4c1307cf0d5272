// Stand-in for WMI's System.Management searcher, a Windows service this machine lacks. A query
// "SELECT ... FROM Class" answers with the instances in wmi/<Class>.txt under the program's base
// directory: one Property=Value a line, a blank line between instances; no file, no instances.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;

namespace System.Management
{
    public class ManagementObjectSearcher : IDisposable
    {
        private readonly string _query;

        public ManagementObjectSearcher(string queryString)
        {
            _query = queryString;
        }

        /// <summary>The scope is not used: every namespace reads the same folder.</summary>
        public ManagementObjectSearcher(string scope, string queryString) : this(queryString)
        {
        }

        public ManagementObjectCollection Get()
        {
            var className = Regex.Match(_query, @"\bFROM\s+(\w+)", RegexOptions.IgnoreCase).Groups[1].Value;
            var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "wmi", className + ".txt");
            var instances = new List<ManagementBaseObject>();

            if (File.Exists(path))
            {
                var blocks = Regex.Split(File.ReadAllText(path).Trim(), @"\r?\n\s*\r?\n");
                foreach (var block in blocks.Where(b => b.Trim().Length > 0))
                {
                    var properties = block.Split('\n')
                        .Select(line => line.TrimEnd('\r').Split(new[] { '=' }, 2))
                        .Where(pair => pair.Length == 2)
                        .ToDictionary(pair => pair[0].Trim(), pair => (object)pair[1], StringComparer.OrdinalIgnoreCase);
                    instances.Add(new ManagementObject(properties));
                }
            }

            return new ManagementObjectCollection(instances);
        }

        /// <summary>Nothing is held between queries.</summary>
        public void Dispose()
        {
        }
    }

    public class ManagementObjectCollection : IEnumerable<ManagementBaseObject>, IDisposable
    {
        private readonly List<ManagementBaseObject> _instances;

        internal ManagementObjectCollection(List<ManagementBaseObject> instances)
        {
            _instances = instances;
        }

        public IEnumerator<ManagementBaseObject> GetEnumerator() => _instances.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();

        public void Dispose()
        {
        }
    }

    public class ManagementBaseObject
    {
        private readonly Dictionary<string, object> _properties;

        internal ManagementBaseObject(Dictionary<string, object> properties)
        {
            _properties = properties;
        }

        /// <summary>A property the file does not give reads as null.</summary>
        public object this[string propertyName] =>
            _properties.TryGetValue(propertyName, out var value) ? value : null;
    }

    public class ManagementObject : ManagementBaseObject
    {
        internal ManagementObject(Dictionary<string, object> properties) : base(properties)
        {
        }
    }
}
