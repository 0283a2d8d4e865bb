// Stand-in for the framework's System.Management (WMI) off Windows, where Mono's throws. It answers
// the Win32_PnPEntity query from the plug-and-play devices that Windows records in the registry:
// each instance key HKLM\SYSTEM\CurrentControlSet\Enum\<enumerator>\<device>\<instance> with a
// HardwareID value. Only the members that src/ calls.
using System;
using System.Collections;
using System.Collections.Generic;
using Microsoft.Win32;

namespace System.Management
{
    public class ManagementObjectSearcher
    {
        private readonly string query;

        public ManagementObjectSearcher(string queryString)
        {
            query = queryString;
        }

        public ManagementObjectCollection Get()
        {
            // Only a query ending in Win32_PnPEntity is answered, and the rest of it is ignored;
            // System.Management runs any WQL query.
            if (!query.EndsWith("Win32_PnPEntity", StringComparison.OrdinalIgnoreCase))
            {
                throw new NotSupportedException(query);
            }
            List<ManagementObject> devices = new List<ManagementObject>();
            using (RegistryKey root = Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Enum"))
            {
                foreach (string enumerator in root?.GetSubKeyNames() ?? new string[0])
                {
                    foreach (string device in root.OpenSubKey(enumerator).GetSubKeyNames())
                    {
                        string path = enumerator + "\\" + device;
                        foreach (string instance in root.OpenSubKey(path).GetSubKeyNames())
                        {
                            RegistryKey key = root.OpenSubKey(path + "\\" + instance);
                            if (key.GetValue("HardwareID") != null)
                            {
                                devices.Add(new ManagementObject(key));
                            }
                        }
                    }
                }
            }
            return new ManagementObjectCollection(devices);
        }
    }

    public class ManagementObjectCollection : IEnumerable
    {
        private readonly List<ManagementObject> objects;

        internal ManagementObjectCollection(List<ManagementObject> objects)
        {
            this.objects = objects;
        }

        public IEnumerator GetEnumerator()
        {
            return objects.GetEnumerator();
        }
    }

    public class ManagementObject
    {
        private readonly RegistryKey key;

        internal ManagementObject(RegistryKey key)
        {
            this.key = key;
        }

        /// <summary>
        /// An unknown property name gives null here, where System.Management throws
        /// ManagementException.
        /// </summary>
        public object GetPropertyValue(string propertyName)
        {
            return key.GetValue(propertyName);
        }
    }
}
