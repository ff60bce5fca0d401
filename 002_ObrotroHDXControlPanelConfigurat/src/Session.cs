/*
 * Reports the current session id and whether the current session is an ICA session through
 * CtxWsApiInterop. Any exception is logged and replaced with 0 or false, so callers cannot tell a
 * failed call from a real 0 id or a non-ICA session.
 */
using System;
using System.Diagnostics;
using Obrotro.HDX.ControlPanel.Configuration.Properties;
using System.Net.NetworkInformation;
using System.Management;

namespace Obrotro.HDX.ControlPanel.Configuration
{
    public class Session
    {
        public uint SessionId
        {
            get
            {
                try
                {

                    return CtxWsApiInterop.CtxWSGetCurrentSessionId();
                }
                catch (Exception ex)
                {
                    Trace.WriteLine("Fail to check session id: " + ex.Message);
                    return 0;
                }
            }
        }

        public bool SessionActive
        {
            get
            {
                try
                {
                    return CtxWsApiInterop.CtxWSIsIcaSession();
                }
                catch (Exception ex)
                {
                    Trace.WriteLine("Fail to check if session is active: " + ex.Message);
                    return false;
                }
            }
        }

    }
}
