// Stand-in for System.Management.ManagementObject: one WMI instance, either found by a
// ManagementObjectSearcher or named by a path such as win32_logicaldisk.deviceid="C:" and
// read by Get(). Its properties are read through the indexer; it holds nothing to release.
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace System.Management
{
    public class ManagementObject : IDisposable
    {
        string path;
        Dictionary<string, object> properties;

        internal ManagementObject(Dictionary<string, object> properties)
        {
            this.properties = properties;
        }

        public ManagementObject(string path)
        {
            this.path = path;
        }

        public void Get()
        {
            Match m = Regex.Match(path, "^(\\w+)\\.(\\w+)=\"(.*)\"$");
            foreach (Dictionary<string, object> instance in WmiClasses.Instances(m.Groups[1].Value))
            {
                object key;
                if (instance.TryGetValue(m.Groups[2].Value, out key) && string.Equals((string)key, m.Groups[3].Value, StringComparison.OrdinalIgnoreCase))
                {
                    properties = instance;
                    return;
                }
            }
            throw new InvalidOperationException("Not found");
        }

        public object this[string propertyName]
        {
            get { return properties[propertyName]; }
        }

        public void Dispose()
        {
        }
    }
}
