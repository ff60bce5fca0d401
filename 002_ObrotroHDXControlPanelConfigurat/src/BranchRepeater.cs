/*
 * Decides once whether a branch repeater is in the path by sampling the ICA "Output Session
 * Compression" performance counter over repeated DetectBranchRepeater calls. The constructor opens
 * the counter, and each call takes one sample under vcLock until a verdict is reached. The counter
 * is then closed and dropped. Active and DetectingBranchRepeater read the verdict under the same
 * lock, so one thread can poll them while another samples.
 */
using System;
using System.Diagnostics;
using System.Management;
using System.ServiceProcess;
using Microsoft.Win32;
using Obrotro.HDX.ControlPanel.Configuration;
using Obrotro.HDX.ControlPanel.Configuration.Helper;

namespace Obrotro.HDX.ControlPanel.Configuration
{
    public class BranchRepeater
    {
        /// <summary>
        /// Null when the constructor could not open it or once detection has finished;
        /// DetectBranchRepeater treats null as the end of detection.
        /// </summary>
        PerformanceCounter compressionCounter;
        object vcLock = new object();
        bool compressionDisabled = false;
        bool active = false;
        bool detectingBranchRepeater = true;
        /// <summary>
        /// Counts samples taken; it only keeps growing while every sample so far was above 90.
        /// </summary>
        int detrectingCounter = 0;
        bool printerCompressionDisabled = false;
        bool flowControlEnabled = true;

        public BranchRepeater()
        {
            try
            {
                // A failure here is only traced; the counter stays null, so the first
                // DetectBranchRepeater call reports not active.
                compressionCounter = Perfmon.GetICACounter("Output Session Compression");
            }
            catch (Exception ex)
            {
                Trace.WriteLine("Fail to intialize Branch Repeater configuration reader module: " + ex.Message);
            }
        }

        public bool Enabled
        {
            get
            {
                return compressionDisabled;
            }
        }

        public bool Active
        {
            get
            {
                lock (vcLock)
                {
                    return active;
                }
            }
        }

        public bool PrinterCompression
        {
            get
            {
                return !printerCompressionDisabled;
            }
        }

        public bool FlowControl
        {
            get
            {
                return flowControlEnabled;
            }
        }

        public bool DetectingBranchRepeater
        {
            get
            {
                lock (vcLock)
                {
                    return detectingBranchRepeater;
                }
            }
        }

        /// <summary>
        /// After detection has finished the counter is already closed and null, so this does
        /// nothing then.
        /// </summary>
        public void Close()
        {
            if (compressionCounter != null)
            {
                compressionCounter.Close();
            }
        }

        /// <summary>
        /// Meant to be called again and again; one sample at or below 90 decides not active, and
        /// 11 samples all above 90 decide active.
        /// </summary>
        public void DetectBranchRepeater()
        {
            Trace.WriteLine("DetectBranchRepeater entry");
            float compressionLevel;

            lock (vcLock)
            {
                // With no counter to sample, detection ends and no branch repeater is active.
                if (compressionCounter == null)
                    detectingBranchRepeater = false;

                if (detectingBranchRepeater)
                {
                    compressionLevel = compressionCounter.NextValue();
                    if (compressionLevel <= 90)
                    {
                        active = false;
                        detectingBranchRepeater = false;
                        // Closing and nulling the counter ends sampling; later calls stop at the
                        // null check above.
                        compressionCounter.Close();
                        compressionCounter = null;
                    }
                    detrectingCounter++;
                    // The null check keeps a low sample on this same call from being turned into
                    // active, because the branch above has already dropped the counter. Example:
                    // ten samples of 95 leave the count at 10, and an eleventh makes it 11 and
                    // decides active.
                    if (detrectingCounter > 10 && compressionCounter != null)
                    {
                        active = true;
                        detectingBranchRepeater = false;
                        compressionCounter.Close();
                        compressionCounter = null;
                    }
                }
            }
        }
    }
}
