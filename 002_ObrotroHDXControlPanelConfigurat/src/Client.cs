/*
 * Reads the current session's client connection details once, in the constructor, from a
 * per-session key under HKEY_LOCAL_MACHINE, and exposes them through read-only properties. A
 * missing key or value leaves its field at the default (null, 0 or false). Any exception is traced
 * and ends the reading, so values after the failing one also keep their defaults.
 */
using System;
using Microsoft.Win32;
using System.Diagnostics;

namespace Obrotro.HDX.ControlPanel.Configuration
{
	public class Client
	{
		string name;
		string address;
		int buildNumber;
		string version;
		int hardwareId;
        int productId;
		bool internetClient;

        string userName;
        string domainName;


		public Client()
		{
			try
			{
                // With a session ID of 3 the path is Software\Obrotro\Ica\Session\3\Connection.
                string keyPath = "Software\\Obrotro\\Ica\\Session\\" + XenApp.SessionID + "\\Connection";
                RegistryKey registry = Registry.LocalMachine.OpenSubKey(keyPath, false);
				Object value;

				if (registry != null)
				{
					value = registry.GetValue("ClientVersion");
					if (value != null)
					{
						version = value.ToString();
					}

					value = registry.GetValue("ClientName");
					if (value != null)
						name = value.ToString();

                    Trace.WriteLine("Client name : " + name);

					value = registry.GetValue("ClientAddress");
					if (value != null)
						address = value.ToString();

                    Trace.WriteLine("ClientAddress : " + address);

					value = registry.GetValue("ClientHardwareId");

					if (value != null)
					{
                        Trace.WriteLine("ClientHardwareId type: " + value.GetType());
						// Unboxing with (int) throws unless the value was stored as a DWORD; the
						// catch below then skips every value read after this one.
						hardwareId = (int)value;
					}

                    Trace.WriteLine("ClientHardwareId : " + hardwareId);

					value = registry.GetValue("ClientProductId");
					if (value != null)
                        productId = (int)value;

					Trace.WriteLine("Client product ID : " + productId);

					value = registry.GetValue("INetClient");
					if (value != null)
					{
						// Any nonzero value counts as an internet client.
						if ((int)value == 0)
							internetClient = false;
						else
							internetClient = true;
					}

					value = registry.GetValue("ClientBuildNumber");
					if (value != null)
						buildNumber = (int)value;

					value = registry.GetValue("UserName");
					if (value != null)
						userName = value.ToString();

					value = registry.GetValue("DomainName");
					if (value != null)
						domainName = value.ToString();

					registry.Close();
				}

                // Also runs when the key is missing, logging the defaults.
                Trace.WriteLine("Client version : " + version + "name: " + name + " productId : " +
                                           productId + "build num :" + buildNumber + "hardware id : " + hardwareId);
            }
			catch (Exception ex)
			{
				Trace.WriteLine("Fail to find client version: " + ex.Message);
			}
		}

		/// <summary>
		/// The properties only return what the constructor stored; nothing is read again later.
		/// </summary>
		public string Name
		{
			get
			{
				return name;
			}
		}
		
		public string Address
		{
			get
			{
				return address;
			}
		}

		public int BuildNumber
		{
			get
			{
				return buildNumber;
			}
		}

		public string Version
		{
			get
			{
				return version;
			}
		}

		public int HardwareId
		{
			get
			{
				return hardwareId;
			}
		}

		public bool InternetClient
		{
			get
			{
				return internetClient;
			}
		}

		public string UserName
		{
			get
			{
				return userName;
			}
		}

		public string DomainName
		{
			get
			{
				return domainName;
			}
		}
	}
}
