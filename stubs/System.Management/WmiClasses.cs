// Stand-in for the WMI providers behind the classes the tool set asks for: each class's instances,
// as property name -> value tables, read from the host state where Windows keeps it (the registry,
// /proc/meminfo, the root file system). Property names match without regard to case, as in WMI.
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Win32;

namespace System.Management
{
    internal static class WmiClasses
    {
        public static List<Dictionary<string, object>> Instances(string className)
        {
            List<Dictionary<string, object>> result = new List<Dictionary<string, object>>();
            // A class name not matched below gives an empty list in this stub, whereas WMI rejects
            // a query for a class it does not know with an invalid-class error.
            switch (className.ToLowerInvariant())
            {
                case "win32_printer":
                    foreach (KeyValuePair<string, RegistryKey> printer in SubKeys(@"SYSTEM\CurrentControlSet\Control\Print\Printers"))
                    {
                        // Each printer carries only these four properties here, while a WMI
                        // Win32_Printer instance carries many more, so any other property is
                        // simply absent from the table.
                        result.Add(Instance("Name", printer.Key, "Caption", printer.Key,
                            "Comment", printer.Value.GetValue("Description"), "DriverName", printer.Value.GetValue("Printer Driver")));
                    }
                    break;
                case "win32_printerdriver":
                    foreach (KeyValuePair<string, RegistryKey> driver in SubKeys(@"SYSTEM\CurrentControlSet\Control\Print\Environments\Windows x64\Drivers\Version-3"))
                    {
                        result.Add(Instance("Name", driver.Key + ",3,Windows x64"));
                    }
                    break;
                case "win32_pnpentity":
                    foreach (KeyValuePair<string, RegistryKey> device in SubKeys(@"SYSTEM\CurrentControlSet\Enum\USB"))
                    {
                        foreach (KeyValuePair<string, RegistryKey> instance in SubKeys(@"SYSTEM\CurrentControlSet\Enum\USB\" + device.Key))
                        {
                            object desc = instance.Value.GetValue("DeviceDesc");
                            result.Add(Instance("DeviceID", @"USB\" + device.Key + @"\" + instance.Key, "Caption", desc, "Name", desc, "Description", desc));
                        }
                    }
                    break;
                case "win32_computersystem":
                    // MemTotal is given in kB; WMI gives bytes.
                    foreach (string line in File.ReadAllLines("/proc/meminfo"))
                    {
                        if (line.StartsWith("MemTotal:"))
                        {
                            ulong kb = ulong.Parse(line.Substring(9).Trim().Split(' ')[0]);
                            result.Add(Instance("TotalPhysicalMemory", kb * 1024));
                        }
                    }
                    break;
                case "win32_logicaldisk":
                    // The root file system stands for the system drive C:.
                    DriveInfo root = new DriveInfo("/");
                    result.Add(Instance("DeviceID", "C:", "FreeSpace", (ulong)root.TotalFreeSpace));
                    break;
            }
            return result;
        }

        static Dictionary<string, object> Instance(params object[] namesAndValues)
        {
            Dictionary<string, object> instance = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
            for (int i = 0; i < namesAndValues.Length; i += 2)
            {
                instance[(string)namesAndValues[i]] = namesAndValues[i + 1];
            }
            return instance;
        }

        static List<KeyValuePair<string, RegistryKey>> SubKeys(string path)
        {
            List<KeyValuePair<string, RegistryKey>> result = new List<KeyValuePair<string, RegistryKey>>();
            RegistryKey key = Registry.LocalMachine.OpenSubKey(path);
            if (key != null)
            {
                foreach (string name in key.GetSubKeyNames())
                {
                    result.Add(new KeyValuePair<string, RegistryKey>(name, key.OpenSubKey(name)));
                }
            }
            return result;
        }
    }
}
