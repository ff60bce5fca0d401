/*
 * Gathers bandwidth data for individual virtual channels: per-channel input and output counters
 * feed fixed-length histories, peak values and an attribute dictionary. Subclass constructors call
 * Init with a counter channel name, an internal name used for the presence check, and a service
 * name, any of which may be null to skip that part. The same two-step cycle as Network runs under
 * vcLock: CollectData queues samples, raises the peaks and refreshes the service status attribute,
 * and MergeNewDataPoints moves the queued samples into the histories that Active and the usage
 * properties read. Printer adds policy-registry attributes and a one-time WMI driver check, and
 * MediaStream adds a fixed minimum-bandwidth attribute. NumberOfPerformanceDataPoints also sizes
 * Network's histories.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Management;
using Obrotro.HDX.ControlPanel.Configuration.Helper;

using System.Diagnostics;
using System.ServiceProcess;
using Microsoft.Win32;
using Obrotro.HDX.ControlPanel.Configuration.Properties;



namespace Obrotro.HDX.ControlPanel.Configuration.VC
{
    public class VirtualChannel : IVirtualChannel
    {
        /// <summary>
        /// Public and mutable; if it is raised after the histories exist they grow to the new
        /// length, while if it is lowered they stay at their current length, because each merge
        /// removes only one entry per added sample.
        /// </summary>
        static public int NumberOfPerformanceDataPoints = 120;

        protected object vcLock = new object();//this lock guards the performance collecting and merging of new data points and queries on all properties/fields.

        /// <summary>
        /// Defaults to true; in this code only MediaStream assigns it, and it assigns true.
        /// </summary>
        protected bool enabled = true;

        /// <summary>
        /// Starts true, so a channel built with no internal name reports Present; it turns false
        /// when IsVCPresent reports no channel or when Init throws.
        /// </summary>
        protected bool hasVirtualChannel = true;
        private Dictionary<string, object> attributes = new Dictionary<string, object>();

        /// <summary>
        /// Filled as the out argument of IsVCPresent; nothing else here reads it.
        /// </summary>
        private Byte[] vcInternalDetails;

        private List<float> inputCounterData = new List<float>();
        private List<float> outputCounterData = new List<float>();

        protected PerformanceCounter outputCounter = null;
        protected PerformanceCounter inputCounter = null;

        private Queue<float> inputCounterNewData = new Queue<float>();
        private Queue<float> outputCounterNewData = new Queue<float>();

        /// <summary>
        /// -1 means no counter; otherwise it starts at the first reading, only rises in CollectData
        /// and is never reset, so it holds the peak since construction.
        /// </summary>
        protected float inputCounterDataMax = -1;
        protected float outputCounterDataMax = -1;

        private ServiceController vcService = null;


        /// <summary>
        /// With a null virtualChannelName no counters are made: the histories stay empty, Active is
        /// false, the usage properties return -1 and the history properties return null.
        /// </summary>
        protected void Init(string virtualChannelName, string vcInternalName, string serviceName)
        {
            try
            {
                // If GetICACounter throws for the output counter, the input counter is never
                // requested and both stay null.
                if (virtualChannelName != null)
                {
                    outputCounter = Perfmon.GetICACounter(String.Format("Output {0} Bandwidth", virtualChannelName));
                    inputCounter = Perfmon.GetICACounter(String.Format("Input {0} Bandwidth", virtualChannelName));

                    if (inputCounter != null)
                        inputCounterDataMax = inputCounter.NextValue();
                    else
                        inputCounterDataMax = -1;

                    if (outputCounter != null)
                        outputCounterDataMax = outputCounter.NextValue();
                    else
                        outputCounterDataMax = -1;


                    // Histories start with NumberOfPerformanceDataPoints entries, because
                    // MergeNewDataPoints removes one entry for each one it adds to a full history
                    // and Last() needs at least one.
                    for (int y = 0; y < NumberOfPerformanceDataPoints; y++)
                    {
                        // Each history is filled with the first reading, not zeros; when a counter
                        // is missing the -1 fill is never shown, because the getters check the
                        // counter first.
                        inputCounterData.Add(inputCounterDataMax);
                        outputCounterData.Add(outputCounterDataMax);
                    }
                }

                if (vcInternalName != null)
                    hasVirtualChannel = CtxWsApiInterop.IsVCPresent(vcInternalName, out vcInternalDetails);

                if (serviceName != null)
                {
                    vcService = new ServiceController(serviceName);

                    if (vcService != null)
                    {
                        Trace.WriteLine("Get service controller for service " + vcService.ServiceName);
                    }
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Fail to initialize virtual channel " + virtualChannelName + ": " + ex.Message);
                // A failure at any step marks the channel as not present, even if the counters
                // were already obtained.
                hasVirtualChannel = false;
            }
        }

        public virtual bool Present { get { return this.hasVirtualChannel; } }

        /// <summary>
        /// True when the newest output sample is above 0, otherwise when the newest input sample
        /// is; for example output 0 and input 12.5 gives true. A missing or empty history gives
        /// false.
        /// </summary>
        public virtual bool Active
        {
            get
            {
                lock (vcLock)
                {
                    if (outputCounter == null && inputCounter == null)
                    {
                        return false;
                    }

                    try
                    {
                        if (outputCounter != null)
                        {
                            float val = outputCounterData.Last();

                            if (val > 0)
                                return true;
                        }

                        if (inputCounter != null)
                        {
                            float val = inputCounterData.Last();

                            if (val > 0)
                                return true;
                        }
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine("Fail to determine if virtual channel is active: " + ex.Message);
                    }

                    return false;
                }
            }
        }

        public virtual bool Enabled { get { return enabled; } }

        public virtual bool IsAlwaysActive { get { return false; } }

        public virtual string Name { get { return Properties.Resources.UNKNOWN; } }

        public virtual string Description { get { return Properties.Resources.UNKNOWN; } }

        /// <summary>
        /// Returns -1 when there is no output counter and 0 when its history is empty, which
        /// happens only when Init failed after obtaining the counter.
        /// </summary>
        public float OutputBandwidthUsage
        {
            get
            {
                lock (vcLock)
                {
                    if (outputCounter == null)
                        return -1;

                    try
                    {
                        float val = outputCounterData.Last();
                        return val;
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine("Fail to get OutputBandwidthUsage: " + ex.Message);
                        return 0;
                    }
                }
            }
        }

        public float InputBandwidthUsage
        {
            get
            {
                lock (vcLock)
                {
                    if (inputCounter == null)
                        return -1;

                    try
                    {
                        float val = inputCounterData.Last();
                        return val;
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine("Fail to get InputBandwidthUsage: " + ex.Message);
                        return 0;
                    }
                }
            }
        }

        public float InputBandwidthUsageMax
        {
            get
            {
                lock (vcLock)
                {
                    return inputCounterDataMax;
                }
            }
        }

        public float OutputBandwidthUsageMax
        {
            get
            {
                lock (vcLock)
                {
                    return outputCounterDataMax;
                }
            }
        }

        /// <summary>
        /// Returns null rather than an empty list when there is no input counter; otherwise it
        /// returns the live list that merges change.
        /// </summary>
        public List<float> InputBandwidthUsageHistory
        {
            get
            {
                lock (vcLock)
                {
                    if (inputCounter == null)
                        return null;

                    return inputCounterData;
                }
            }
        }

        public List<float> OutputBandwidthUsageHistory
        {
            get
            {
                lock (vcLock)
                {
                    if (outputCounter == null)
                        return null;

                    return outputCounterData;
                }
            }
        }

        /// <summary>
        /// The lock covers only fetching the reference; CollectData and the subclass constructors
        /// write to the same dictionary.
        /// </summary>
        public Dictionary<string, object> Attributes
        {
            get
            {
                lock (vcLock)
                {
                    return attributes;
                }
            }
        }


        /// <summary>
        /// Each counter has its own try, so a failing input counter does not stop the output sample
        /// or the service status update.
        /// </summary>
        public virtual void CollectData()
        {
            lock (vcLock)
            {
                if (inputCounter != null)
                {
                    try
                    {
                        float val = inputCounter.NextValue();

                        if (val > inputCounterDataMax)
                            inputCounterDataMax = val;

                        inputCounterNewData.Enqueue(val);

                        // The pending queue keeps at most NumberOfPerformanceDataPoints samples;
                        // older ones are dropped if merges stop.
                        if (inputCounterNewData.Count > NumberOfPerformanceDataPoints)
                            inputCounterNewData.Dequeue();
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine("Fail to collect inputcounter data: " + ex.Message);
                    }
                }

                if (outputCounter != null)
                {
                    try
                    {
                        float val = outputCounter.NextValue();

                        if (val > outputCounterDataMax)
                            outputCounterDataMax = val;

                        outputCounterNewData.Enqueue(val);

                        if (outputCounterNewData.Count > NumberOfPerformanceDataPoints)
                            outputCounterNewData.Dequeue();
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine("Fail to collect inputcounter data: " + ex.Message);
                    }
                }


                if (vcService != null)
                {
                    try
                    {
                        // Stores the current ServiceControllerStatus under SERVICE_STATUS on each
                        // call; when reading it fails, the previous value stays in the dictionary.
                        this.Attributes[Properties.Resources.SERVICE_STATUS] = vcService.Status;
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine("Fail to get service controller for : " + vcService.ServiceName + " " + ex.Message);
                    }
                }
            }
        }

        /// <summary>
        /// Shifts each history left by one for every pending sample, keeping its length fixed;
        /// merging 3 samples into 120 points drops the 3 oldest. A history left short by a failed
        /// first reading in Init grows until it is full.
        /// </summary>
        public virtual void MergeNewDataPoints()
        {
            lock (vcLock)
            {
                while (outputCounterNewData.Count > 0)
                {
                    if (outputCounterData.Count >= NumberOfPerformanceDataPoints)
                        outputCounterData.RemoveAt(0);
                    outputCounterData.Add(outputCounterNewData.Dequeue());
                }

                while (inputCounterNewData.Count > 0)
                {
                    if (inputCounterData.Count >= NumberOfPerformanceDataPoints)
                        inputCounterData.RemoveAt(0);
                    inputCounterData.Add(inputCounterNewData.Dequeue());
                }
            }
        }

        /// <summary>
        /// After Close, Active returns false, the usage properties return -1 and the history
        /// properties return null; the data lists themselves are kept.
        /// </summary>
        public virtual void Close()
        {
            lock (vcLock)
            {

                if (outputCounter != null)
                {
                    outputCounter.Close();
                    outputCounter = null;
                }

                if (inputCounter != null)
                {
                    inputCounter.Close();
                    inputCounter = null;
                }

                if (vcService != null)
                {
                    vcService.Close();
                    vcService = null;
                }
            }
        }
    }

    public class Printer : VirtualChannel
    {
        bool needToScanPrinters;

        public Printer()
        {
            // Reads counters for the "Printer" channel, checks the channel under the internal name
            // as given, trailing space included, and watches the "cpsvc" service.
            Init("Printer", "CTXCPM ", "cpsvc");

            // Printer mapping is assumed allowed unless the per-session policy key below holds
            // AllowPrinterRedir equal to 0.
            Attributes[Properties.Resources.PRINTER_MAPPING_AT_LOGON] = true;

            RegistryKey sPKey = Registry.LocalMachine.OpenSubKey(@"Software\Policies\Obrotro\" + XenApp.SessionID + @"\User\VCPolicies", false);

            if (sPKey != null)
            {
                Object val = sPKey.GetValue("AllowPrinterRedir");

                if (val != null)
                {
                    // The value must be a DWORD; any other registry type makes this cast throw,
                    // and the constructor does not catch it.
                    int printerEnabled = (int)val;

                    if (printerEnabled == 0)
                    {
                        Attributes[Properties.Resources.PRINTER_MAPPING_AT_LOGON] = false;
                    }
                }
            }

            if ((bool)Attributes[Properties.Resources.PRINTER_MAPPING_AT_LOGON] && sPKey != null)
            {
                Object val = sPKey.GetValue("LimitPrintBw");

                // The policy value is scaled by 1024 before being wrapped, for example 100 becomes
                // 102400; it is stored only when mapping is allowed and the key exists.
                if (val != null)
                    Attributes[Properties.Resources.BANDWIDTH_ALLOWED] = new BandwidthNumber((long)(((int)val) * 1024));
            }

            if (sPKey != null)
                sPKey.Close();

            // False means the driver query in CollectData is still pending; CollectData sets it to
            // true so the query runs once per instance.
            needToScanPrinters = false;
        }

        /// <summary>
        /// Runs a new WMI query on every access, without vcLock. Two printers with the same Caption
        /// make Dictionary.Add throw, and the returned ManagementObjects are not disposed here.
        /// </summary>
        public Dictionary<string, ManagementObject> MappedPrinters
        {
            get
            {
                Dictionary<string, ManagementObject> result = new Dictionary<string, ManagementObject>();
                ManagementObjectSearcher mos = new ManagementObjectSearcher("root\\CIMV2", "Select * from Win32_Printer where Comment like '%Client Printer%'");
                ManagementObjectCollection printers = mos.Get();

                foreach (ManagementObject mo in printers)
                {
                    result.Add((string)mo["Caption"], mo);
                }
                printers.Dispose();
                mos.Dispose();

                return result;
            }
        }

        public override void CollectData()
        {
            // The base call takes and releases vcLock before this method takes it again, so the
            // counter samples and the driver check are not one atomic step.
            base.CollectData();

            lock (vcLock)
            {
                if (!needToScanPrinters)
                {
                    ManagementObjectSearcher mos =
                        new ManagementObjectSearcher("root\\CIMV2", "Select * from Win32_PrinterDriver where Name like '%Obrotro%'");

                    // Starts at NOT_INSTALLED and is changed to INSTALLED by the first matching
                    // driver; the loop stops after one match.
                    Attributes[Properties.Resources.UNIVERSAL_PRINT_DRIVER] = Properties.Resources.NOT_INSTALLED;

                    ManagementObjectCollection drivers = mos.Get();
                    foreach (ManagementObject driver in drivers)
                    {
                        Attributes[Properties.Resources.UNIVERSAL_PRINT_DRIVER] = Properties.Resources.INSTALLED;
                        driver.Dispose();
                        break;
                    }
                    drivers.Dispose();
                    mos.Dispose();

                    needToScanPrinters = true;
                }
            }
        }
    }


    public class MediaStream : VirtualChannel
    {
        public MediaStream()
        {
            try
            {
                // Init catches its own exceptions, so the catch below only covers the attribute
                // step.
                Init("SpeedScreen Data Channel", "CTXMM  ", null);

                enabled = true;

                // 10 * 1024 gives 10240, which is stored as the channel's fixed minimum-bandwidth
                // attribute.
                float minBw = 10 * 1024;
                Attributes[Properties.Resources.MEDIASTREAM_MIN_BANDWIDTH] = new BandwidthNumber(minBw);
            }

            catch (Exception ex)
            {
                Trace.WriteLine("Fail to intialize MediaStream configuration reader module: " + ex.Message);
            }
        }

        public override string Name { get { return Properties.Resources.MEDIASTREAM_NAME; } }

        public override string Description { get { return Properties.Resources.MEDIASTREAM_DESCRIPTION; } }
    }


}
