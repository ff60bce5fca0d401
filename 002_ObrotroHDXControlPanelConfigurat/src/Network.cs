/*
 * Samples four session performance counters (line speed, average latency, output and input
 * bandwidth) into fixed-length float histories that callers read as current values or as series.
 * The constructor gets the counters from Perfmon.GetICACounter, takes a first reading, seeds each
 * history with VirtualChannel.NumberOfPerformanceDataPoints entries, then scans active TCP
 * connections once to set UsingSessionReliability. Sampling happens in two steps under
 * networkLock: CollectData queues a new reading per counter, and MergeNewDataPoints moves the
 * queued readings into the histories. The current-value properties change only after a merge.
 * Close releases the counters, after which the getters return -1 and CollectData adds nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using System.Diagnostics;
using Obrotro.HDX.ControlPanel.Configuration.Helper;
using Obrotro.HDX.ControlPanel.Configuration.Properties;
using Obrotro.HDX.ControlPanel.Configuration.VC;
using System.Net.NetworkInformation;

namespace Obrotro.HDX.ControlPanel.Configuration
{
    public class Network
    {
        PerformanceCounter lineSpeed = null;
        PerformanceCounter averageLatency = null;
        PerformanceCounter outputSessionBandwidth = null;
        PerformanceCounter inputSessionBandwidth = null;
        /// <summary>
        /// Set only by DetectIfCGPActive during construction and never refreshed, so it reflects
        /// the TCP connections present when the object was built.
        /// </summary>
        private Boolean usingSessionReliability;

        /// <summary>
        /// Guards the counters, queues and histories between the sampling calls and the readers;
        /// EstimatedLatency reads without it.
        /// </summary>
        private object networkLock = new object();
        /// <summary>
        /// Histories read by the properties below; after construction each holds up to
        /// NumberOfPerformanceDataPoints entries, oldest first, so Last() is the newest sample.
        /// </summary>
        List<float> lineSpeedHistory = new List<float>();
        List<float> averageLatencyHistory = new List<float>();
        List<float> outputSessionBandwidthHistory = new List<float>();
        List<float> inputSessionBandwidthHistory = new List<float>();

        /// <summary>
        /// Samples taken by CollectData and not yet merged; each is capped at
        /// NumberOfPerformanceDataPoints, so the oldest pending sample is dropped if merges stop.
        /// </summary>
        Queue<float> newLineSpeedHistory = new Queue<float>();
        Queue<float> newAverageLatencyHistory = new Queue<float>();
        Queue<float> newOutputSessionBandwidthHistory = new Queue<float>();
        Queue<float> newInputSessionBandwidthHistory = new Queue<float>();

        public Network()
        {

            // If any step throws, later counters stay null and the histories stay empty; a null
            // counter makes its getter return -1, and an empty history makes Last() throw, so the
            // getter returns 0.
            try
            {
                lineSpeed = Perfmon.GetICACounter("Output Session Line Speed");
                averageLatency = Perfmon.GetICACounter("Latency - Session Average");
                outputSessionBandwidth = Perfmon.GetICACounter("Output Session Bandwidth");
                inputSessionBandwidth = Perfmon.GetICACounter("Input Session Bandwidth");

                //pre-populate the collected data so that the next query would get correct data point.
                float curLineSpeed = 0;

                if (lineSpeed != null)
                {
                    curLineSpeed = lineSpeed.NextValue();
                    Trace.WriteLine(" curLineSpeed " + curLineSpeed);
                }

                float curAverageLatency = 0;

                if (averageLatency != null)
                {
                    curAverageLatency = averageLatency.NextValue();
                    Trace.WriteLine(" curAverageLatency " + curAverageLatency);
                }

                // Only line speed and latency are seeded with a real reading; the two bandwidth
                // histories start at 0, and their counters get their first NextValue call in
                // CollectData.
                for (int y = 0; y < Obrotro.HDX.ControlPanel.Configuration.VC.VirtualChannel.NumberOfPerformanceDataPoints; y++)
                {
                    lineSpeedHistory.Add(curLineSpeed);
                    averageLatencyHistory.Add(curAverageLatency);
                    outputSessionBandwidthHistory.Add(0);
                    inputSessionBandwidthHistory.Add(0);
                }

                // Skipped when anything above throws, which leaves usingSessionReliability false.
                DetectIfCGPActive();
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Fail to intialize Network configuration reader module: " + ex.Message);
            }
        }

        /// <summary>
        /// Returns -1 when the counter is missing or closed and 0 when the history is empty; the
        /// cast truncates the float, so 1536.7 becomes 1536.
        /// </summary>
        public long EstimatedBandwidth
        {
            get
            {

                lock (networkLock)
                {
                    if (lineSpeed == null)
                        return -1;

                    try
                    {
                        return (long)lineSpeedHistory.Last();
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine("Fail to get current line speed " + ex.Message);
                        return 0;
                    }
                }
            }
        }

        /// <summary>
        /// Same -1 and 0 results as EstimatedBandwidth, but read without taking networkLock.
        /// </summary>
        public long EstimatedLatency
        {
            get
            {

                if (averageLatency == null)
                    return -1;

                try
                {
                    return (long)averageLatencyHistory.Last();
                }
                catch (Exception ex)
                {
                    Trace.WriteLine("Fail to get current average latency " + ex.Message);
                    return 0;
                }
            }
        }

        public long OutputBandwidthUsage
        {
            get
            {
                lock (networkLock)
                {
                    if (outputSessionBandwidth == null)
                        return -1;

                    try
                    {
                        return (long)outputSessionBandwidthHistory.Last();
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine("Fail to get current output session bandwidth " + ex.Message);
                        return 0;
                    }
                }
            }
        }

        public long InputBandwidthUsage
        {
            get
            {
                lock (networkLock)
                {
                    if (inputSessionBandwidth == null)
                        return -1;

                    try
                    {
                        return (long)inputSessionBandwidthHistory.Last();
                    }
                    catch (Exception ex)
                    {
                        Trace.WriteLine("Fail to get current input session bandwidth " + ex.Message);
                        return 0;
                    }
                }
            }
        }

        /// <summary>
        /// The lock covers only fetching the reference; callers get the same list that
        /// MergeNewDataPoints changes in place, not a copy.
        /// </summary>
        public List<float> EstimatedBandwidthHistory
        {
            get
            {
                lock (networkLock)
                {
                    return lineSpeedHistory;
                }
            }
        }

        public List<float> AverageLatencyHistory
        {
            get
            {
                lock (networkLock)
                {
                    return averageLatencyHistory;
                }
            }
        }

        public List<float> OutputSessionBandwidthHistory
        {
            get
            {
                lock (networkLock)
                {
                    return outputSessionBandwidthHistory;
                }
            }
        }

        public List<float> InputSessionBandwidthHistory
        {
            get
            {
                lock (networkLock)
                {
                    return inputSessionBandwidthHistory;
                }
            }
        }

        /// <summary>
        /// Intended to be followed by MergeNewDataPoints; until then the new samples sit in the
        /// queues and the properties still show older data.
        /// </summary>
        public void CollectData()
        {
            lock (networkLock)
            {
                Trace.WriteLine(" Network Collect data entry ");

                // One try covers all four counters, so if one NextValue call throws, the counters
                // after it get no sample this round.
                try
                {
                    if (lineSpeed != null)
                    {
                        Trace.WriteLine(" Network Collect data lineSpeed");
                        newLineSpeedHistory.Enqueue(lineSpeed.NextValue());

                        // Keeps at most NumberOfPerformanceDataPoints pending samples: with 120
                        // already queued, the 121st enqueue drops the oldest.
                        if (newLineSpeedHistory.Count > Obrotro.HDX.ControlPanel.Configuration.VC.VirtualChannel.NumberOfPerformanceDataPoints)
                            newLineSpeedHistory.Dequeue();

                    }

                    if (averageLatency != null)
                    {
                        Trace.WriteLine(" Network Collect data averageLatency");
                        newAverageLatencyHistory.Enqueue(averageLatency.NextValue());

                        if (newAverageLatencyHistory.Count > Obrotro.HDX.ControlPanel.Configuration.VC.VirtualChannel.NumberOfPerformanceDataPoints)
                            newAverageLatencyHistory.Dequeue();
                    }

                    if (outputSessionBandwidth != null)
                    {
                        Trace.WriteLine(" Network Collect data outputSessionBandwidth");
                        newOutputSessionBandwidthHistory.Enqueue(outputSessionBandwidth.NextValue());

                        if (newOutputSessionBandwidthHistory.Count > Obrotro.HDX.ControlPanel.Configuration.VC.VirtualChannel.NumberOfPerformanceDataPoints)
                            newOutputSessionBandwidthHistory.Dequeue();

                    }

                    if (inputSessionBandwidth != null)
                    {
                        Trace.WriteLine(" Network Collect data inputSessionBandwidth");
                        newInputSessionBandwidthHistory.Enqueue(inputSessionBandwidth.NextValue());

                        if (newInputSessionBandwidthHistory.Count > Obrotro.HDX.ControlPanel.Configuration.VC.VirtualChannel.NumberOfPerformanceDataPoints)
                            newInputSessionBandwidthHistory.Dequeue();

                    }
                }
                catch (Exception ex)
                {
                    Trace.WriteLine("Network.CollectData failed " + ex.Message);
                }
            }
        }

        /// <summary>
        /// Each pending sample replaces the oldest history point, so every list keeps the length
        /// set in the constructor; a list left short by a failed first reading grows until full.
        /// </summary>
        public void MergeNewDataPoints()
        {
            lock (networkLock)
            {
                while (newLineSpeedHistory.Count > 0)
                {
                    if (lineSpeedHistory.Count >= Obrotro.HDX.ControlPanel.Configuration.VC.VirtualChannel.NumberOfPerformanceDataPoints)
                        lineSpeedHistory.RemoveAt(0);
                    lineSpeedHistory.Add(newLineSpeedHistory.Dequeue());
                }

                while (newAverageLatencyHistory.Count > 0)
                {
                    if (averageLatencyHistory.Count >= Obrotro.HDX.ControlPanel.Configuration.VC.VirtualChannel.NumberOfPerformanceDataPoints)
                        averageLatencyHistory.RemoveAt(0);
                    averageLatencyHistory.Add(newAverageLatencyHistory.Dequeue());
                }

                while (newOutputSessionBandwidthHistory.Count > 0)
                {
                    if (outputSessionBandwidthHistory.Count >= Obrotro.HDX.ControlPanel.Configuration.VC.VirtualChannel.NumberOfPerformanceDataPoints)
                        outputSessionBandwidthHistory.RemoveAt(0);
                    outputSessionBandwidthHistory.Add(newOutputSessionBandwidthHistory.Dequeue());
                }

                while (newInputSessionBandwidthHistory.Count > 0)
                {
                    if (inputSessionBandwidthHistory.Count >= Obrotro.HDX.ControlPanel.Configuration.VC.VirtualChannel.NumberOfPerformanceDataPoints)
                        inputSessionBandwidthHistory.RemoveAt(0);
                    inputSessionBandwidthHistory.Add(newInputSessionBandwidthHistory.Dequeue());
                }
            }
        }

        /// <summary>
        /// Only the counters are released and set to null; histories and pending queues keep their
        /// data, and calling Close again does nothing.
        /// </summary>
        public void Close()
        {
            lock (networkLock)
            {
                if (outputSessionBandwidth != null)
                {
                    outputSessionBandwidth.Close();
                    outputSessionBandwidth = null;
                }

                if (inputSessionBandwidth != null)
                {
                    inputSessionBandwidth.Close();
                    inputSessionBandwidth = null;
                }

                if (averageLatency != null)
                {
                    averageLatency.Close();
                    averageLatency = null;
                }

                if (lineSpeed != null)
                {
                    lineSpeed.Close();
                    lineSpeed = null;
                }
            }
        }

        public bool UsingSessionReliability
        {
            get
            {
                return usingSessionReliability;
            }
        }

        /// <summary>
        /// Takes the first matching connection in the order GetActiveTcpConnections returns: local
        /// port 2598 sets the flag to true, while local port 1494 with a remote address different
        /// from the local one ends the scan with the flag still false.
        /// </summary>
        private void DetectIfCGPActive()
        {

            this.usingSessionReliability = false;
            IPGlobalProperties ipProperties = IPGlobalProperties.GetIPGlobalProperties();

            TcpConnectionInformation[] tcpinfo = ipProperties.GetActiveTcpConnections();

            foreach (TcpConnectionInformation item in tcpinfo)
            {
                if (item.LocalEndPoint.Port == 2598)
                {
                    Trace.WriteLine("DetectIfCGPActive " + item.LocalEndPoint.Port);

                    this.usingSessionReliability = true;

                    break;
                }
                else if (item.LocalEndPoint.Port == 1494 &&  !item.LocalEndPoint.Address.Equals(item.RemoteEndPoint.Address))
                {
                    Trace.WriteLine("DetectIfCGPActive " + item.LocalEndPoint.Port);

             
                    break;
                }

            }
        }

    }

}
