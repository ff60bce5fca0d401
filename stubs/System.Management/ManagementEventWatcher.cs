// Stand-in for the WMI registry events of System.Management (WqlEventQuery, ManagementEventWatcher,
// EventArrivedEventHandler, EventArrivedEventArgs) for "SELECT * FROM RegistryTreeChangeEvent WHERE
// Hive = '...' AND RootPath = '...'": once started, the watcher polls the key tree under Hive\RootPath
// (its subkeys and values) and raises EventArrived on a worker thread whenever it has changed.
// Disposing it stops the polling.
using System;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.Win32;

namespace System.Management
{
    public class WqlEventQuery
    {
        internal string Hive;
        internal string RootPath;

        public WqlEventQuery(string query)
        {
            // WQL string literals escape a backslash by doubling it.
            Hive = Regex.Match(query, @"Hive\s*=\s*'([^']*)'", RegexOptions.IgnoreCase).Groups[1].Value;
            RootPath = Regex.Match(query, @"RootPath\s*=\s*'([^']*)'", RegexOptions.IgnoreCase).Groups[1].Value.Replace(@"\\", @"\");
        }
    }

    /// <summary>
    /// This stub's event args carry nothing, whereas in System.Management EventArrivedEventArgs
    /// exposes the arriving event through NewEvent.
    /// </summary>
    public class EventArrivedEventArgs : EventArgs
    {
    }

    public delegate void EventArrivedEventHandler(object sender, EventArrivedEventArgs e);

    public class ManagementEventWatcher : IDisposable
    {
        WqlEventQuery query;
        ManualResetEvent stopped;

        public event EventArrivedEventHandler EventArrived;

        public ManagementEventWatcher(WqlEventQuery query)
        {
            this.query = query;
        }

        public void Start()
        {
            Stop();
            ManualResetEvent stop = new ManualResetEvent(false);
            stopped = stop;
            string last = Snapshot();
            Thread thread = new Thread(delegate()
            {
                // This stub compares snapshots every 250 ms. Several changes within one interval
                // therefore raise a single event, and a change undone within the interval raises
                // none. WMI, by contrast, reports registry tree changes as they occur.
                while (!stop.WaitOne(250))
                {
                    string now = Snapshot();
                    if (now != last)
                    {
                        last = now;
                        EventArrivedEventHandler handler = EventArrived;
                        if (handler != null)
                        {
                            handler(this, new EventArrivedEventArgs());
                        }
                    }
                }
            });
            thread.IsBackground = true;
            thread.Start();
        }

        public void Stop()
        {
            if (stopped != null)
            {
                stopped.Set();
                stopped = null;
            }
        }

        public void Dispose()
        {
            Stop();
        }

        string Snapshot()
        {
            RegistryKey hive = query.Hive == "HKEY_USERS" ? Registry.Users : Registry.LocalMachine;
            StringBuilder text = new StringBuilder();
            Append(text, hive.OpenSubKey(query.RootPath));
            return text.ToString();
        }

        static void Append(StringBuilder text, RegistryKey key)
        {
            if (key == null)
            {
                return;
            }
            text.Append('[').Append(key.Name).Append(']');
            foreach (string name in key.GetValueNames())
            {
                object value = key.GetValue(name);
                text.Append(name).Append('=').Append(value is string[] ? string.Join("|", (string[])value) : value).Append(';');
            }
            foreach (string name in key.GetSubKeyNames())
            {
                Append(text, key.OpenSubKey(name));
            }
            key.Close();
        }
    }
}
