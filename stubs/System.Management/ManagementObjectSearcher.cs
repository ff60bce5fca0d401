// Stand-in for the WMI query classes of System.Management (ManagementScope, ObjectQuery,
// ManagementObjectSearcher, ManagementObjectCollection). A query "SELECT * FROM <class>
// [WHERE ...]" returns the class's instances from WmiClasses that meet its WHERE clause:
// conditions "prop like 'pattern'" (% and _ wildcards) or "prop = 'x'", joined by AND,
// compared without regard to case as WMI does. Searchers and collections hold nothing to release.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;

namespace System.Management
{
    /// <summary>
    /// This class is empty here. System.Management's ManagementScope carries a namespace path and
    /// can connect to it.
    /// </summary>
    public class ManagementScope
    {
    }

    public class ObjectQuery
    {
        internal string QueryString;

        public ObjectQuery(string query)
        {
            QueryString = query;
        }
    }

    public class ManagementObjectSearcher : IDisposable
    {
        string query;

        /// <summary>
        /// This stub ignores the scope string, so every query reads WmiClasses. System.Management's
        /// searcher instead queries the WMI namespace that the scope names.
        /// </summary>
        public ManagementObjectSearcher(string scope, string queryString)
        {
            query = queryString;
        }

        public ManagementObjectSearcher(ManagementScope scope, ObjectQuery query)
        {
            this.query = query.QueryString;
        }

        public ManagementObjectCollection Get()
        {
            Match select = Regex.Match(query, @"^\s*select\s+\*\s+from\s+(\w+)(?:\s+where\s+(.*))?$", RegexOptions.IgnoreCase);
            List<ManagementObject> found = new List<ManagementObject>();
            foreach (Dictionary<string, object> instance in WmiClasses.Instances(select.Groups[1].Value))
            {
                if (Meets(instance, select.Groups[2].Value))
                {
                    found.Add(new ManagementObject(instance));
                }
            }
            return new ManagementObjectCollection(found);
        }

        public void Dispose()
        {
        }

        static bool Meets(Dictionary<string, object> instance, string where)
        {
            if (where.Trim().Length == 0)
            {
                return true;
            }
            foreach (string condition in Regex.Split(where, @"\s+and\s+", RegexOptions.IgnoreCase))
            {
                Match m = Regex.Match(condition, @"^\s*(\w+)\s*(like|=)\s*'(.*)'\s*$", RegexOptions.IgnoreCase);
                object value;
                if (!m.Success || !instance.TryGetValue(m.Groups[1].Value, out value) || value == null)
                {
                    return false;
                }
                string pattern = m.Groups[2].Value == "=" ? Regex.Escape(m.Groups[3].Value)
                    : Regex.Escape(m.Groups[3].Value).Replace("%", ".*").Replace("_", ".");
                if (!Regex.IsMatch(value.ToString(), "^" + pattern + "$", RegexOptions.IgnoreCase | RegexOptions.Singleline))
                {
                    return false;
                }
            }
            return true;
        }
    }

    public class ManagementObjectCollection : IEnumerable, IDisposable
    {
        List<ManagementObject> objects;

        internal ManagementObjectCollection(List<ManagementObject> objects)
        {
            this.objects = objects;
        }

        public IEnumerator GetEnumerator()
        {
            return objects.GetEnumerator();
        }

        public void Dispose()
        {
        }
    }
}
