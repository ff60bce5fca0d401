// Stand-in for the session host's "ICA Session" performance counters. Mono keeps a counter category
// inside the process that creates it, so this program creates the category (one instance per session)
// and runs the program given as its first argument (the Console) in a second AppDomain of this process.
// Once a second it sets this session's instance (HDX_SESSION_ID) from the session's state: the text
// file named by HDX_COUNTERS, of "counter name=value" lines, read again each time. A counter with no
// line keeps 0.
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;

static class Program
{
    // Every counter the Configuration library reads: the session's, then each channel's bandwidth.
    static readonly string[] Names = new[] { "Output Session Line Speed", "Latency - Session Average", "Output Session Bandwidth",
        "Input Session Bandwidth", "Output Session Compression" }.Concat(new[] { "Audio", "HDX MediaStream for Flash Data", "ThinWire",
        "SpeedScreen Data Channel", "Printer", "Smart Card" }.SelectMany(c => new[] { "Output " + c + " Bandwidth", "Input " + c + " Bandwidth" })).ToArray();

    [STAThread]
    static int Main(string[] args)
    {
        CounterCreationDataCollection data = new CounterCreationDataCollection();
        foreach (string name in Names)
            data.Add(new CounterCreationData(name, "", PerformanceCounterType.NumberOfItems64));
        PerformanceCounterCategory.Create("ICA Session", "The session host's counters", PerformanceCounterCategoryType.MultiInstance, data);
        PerformanceCounter[] counters = Names.Select(n => new PerformanceCounter("ICA Session", n, Environment.GetEnvironmentVariable("HDX_SESSION_ID"), false)).ToArray();
        Update(counters);
        new Thread(() =>
        {
            for (;;)
            {
                Thread.Sleep(1000);
                // A file being saved just then is read on the next round.
                try { Update(counters); }
                catch (IOException) { }
            }
        }) { IsBackground = true }.Start();

        string exe = Path.GetFullPath(args[0]);
        AppDomainSetup setup = new AppDomainSetup();
        setup.ApplicationBase = Path.GetDirectoryName(exe);
        setup.ConfigurationFile = exe + ".config";
        return AppDomain.CreateDomain(Path.GetFileName(exe), null, setup).ExecuteAssembly(exe, args.Skip(1).ToArray());
    }

    static void Update(PerformanceCounter[] counters)
    {
        string file = Environment.GetEnvironmentVariable("HDX_COUNTERS");
        string[] lines = File.Exists(file) ? File.ReadAllLines(file) : new string[0];
        foreach (PerformanceCounter counter in counters)
        {
            string line = lines.LastOrDefault(l => l.StartsWith(counter.CounterName + "="));
            long value;
            counter.RawValue = line != null && long.TryParse(line.Substring(counter.CounterName.Length + 1).Trim(), out value) ? value : 0;
        }
    }
}
