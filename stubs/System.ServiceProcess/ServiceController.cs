// Stand-in for the Windows service manager as System.ServiceProcess.ServiceController shows it, with
// the members the Configuration library calls (constructor by name, ServiceName, Status, Close). A service
// exists when HKLM\SYSTEM\CurrentControlSet\Services\<name> is recorded, and its status is that key's
// string value "Status" (a ServiceControllerStatus name); an unknown service throws
// InvalidOperationException, as on Windows.
using Microsoft.Win32;

namespace System.ServiceProcess
{
    public enum ServiceControllerStatus
    {
        Stopped = 1,
        StartPending = 2,
        StopPending = 3,
        Running = 4,
        ContinuePending = 5,
        PausePending = 6,
        Paused = 7
    }

    public class ServiceController
    {
        string name;

        public ServiceController(string name)
        {
            this.name = name;
        }

        public string ServiceName
        {
            get
            {
                using (RegistryKey key = OpenService())
                    return name;
            }
        }

        public ServiceControllerStatus Status
        {
            get
            {
                using (RegistryKey key = OpenService())
                    return (ServiceControllerStatus)Enum.Parse(typeof(ServiceControllerStatus), (string)key.GetValue("Status"));
            }
        }

        // Each read opens and closes the service's key, so there is no handle left to close.
        public void Close()
        {
        }

        RegistryKey OpenService()
        {
            RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\" + name);
            if (key == null)
                throw new InvalidOperationException(string.Format("Service {0} was not found on computer '.'.", name));
            return key;
        }
    }
}
