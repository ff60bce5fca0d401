/*
 * Common contract for a monitored virtual channel: presence, activity and enablement flags, a
 * display name and description, current, peak and historical input and output bandwidth, a named
 * attribute bag, and calls to collect data, merge new data points and release resources.
 */
using System;
using System.Collections.Generic;
using System.ServiceProcess;

namespace Obrotro.HDX.ControlPanel.Configuration
{
    public interface IVirtualChannel
    {
        bool Present { get; }
        bool Active { get; }
        bool IsAlwaysActive { get; }
        bool Enabled { get; }
        String Name { get; }
        String Description { get; }

        float InputBandwidthUsage { get; }
        float OutputBandwidthUsage { get; }
        float InputBandwidthUsageMax { get; }
        float OutputBandwidthUsageMax { get; }

        List<float> InputBandwidthUsageHistory { get; }
        List<float> OutputBandwidthUsageHistory { get; }

        Dictionary<String, Object> Attributes { get; }

        void CollectData();
        void MergeNewDataPoints();
        void Close();
    }
}
