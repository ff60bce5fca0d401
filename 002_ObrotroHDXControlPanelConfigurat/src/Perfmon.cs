using System;
using System.Diagnostics;

namespace Obrotro.HDX.ControlPanel.Configuration
{
    /// <summary>
    /// Opens the session's counters of the "ICA Session" category.
    /// </summary>
    public class Perfmon
    {
        /// <summary>
        /// A read-only counter of this session's instance, named by the session id; null when the
        /// category or the instance is absent.
        /// </summary>
        public static PerformanceCounter GetICACounter(string counterName)
        {
            if (!PerformanceCounterCategory.Exists("ICA Session"))
                return null;

            try
            {
                PerformanceCounter counter = new PerformanceCounter("ICA Session", counterName, XenApp.SessionID.ToString(), true);
                // The first sample throws when the instance does not exist.
                counter.NextSample();
                return counter;
            }
            catch (InvalidOperationException ex)
            {
                Trace.WriteLine("Fail to open ICA counter " + counterName + ": " + ex.Message);
                return null;
            }
        }
    }
}
