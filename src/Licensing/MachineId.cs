/*
 * Builds a machine fingerprint by joining a system serial, two device identifiers read through WMI
 * and a volume serial from the native GetVolumeInformation call, then hashing the joined text into
 * a string. Every WMI lookup goes through GetWmiProperty, which turns any failure into an empty
 * string, so a missing part shortens the input instead of throwing. The system serial and the
 * final id are kept in static fields shared by all instances and filled on first request.
 */
namespace Licensing
{
    using System;
    using System.Management;
    using System.Runtime.InteropServices;
    using System.Security.Cryptography;
    using System.Text;

    public class MachineId
    {
        /// <summary>
        /// Both start as empty strings from the static constructor so the Length checks work; empty
        /// means not yet found.
        /// </summary>
        private static string systemSerial;
        private static string machineId;

        [DllImport("kernel32.dll", EntryPoint = "GetVolumeInformation")]
        private static extern long GetVolumeInformation(string p0, StringBuilder p1, uint p2, ref uint p3, ref uint p4, ref uint p5, StringBuilder p6, uint p7);
        public string GetMachineId()
        {
            // The volume part is at least "0", so the hash input is never empty and a single
            // computation fills the cache.
            if (machineId.Length == 0)
            {
                machineId = ComputeHash(GetSystemSerial() + GetFirstDeviceId() + GetVolumeSerial() + GetSecondDeviceId());
            }
            return machineId;
        }

        /// <summary>
        /// Returns the trimmed value of the first instance whose property reads without throwing
        /// and is not empty; for example, a null value on the first instance throws in ToString and
        /// is skipped, and a second instance holding " X1 " yields "X1". A failure while
        /// enumerating returns "".
        /// </summary>
        private string GetWmiProperty(string className, string propertyName)
        {
            string value = "";
            try
            {
                ManagementClass managementClass = new ManagementClass(className);
                using (ManagementObjectCollection.ManagementObjectEnumerator enumerator = managementClass.GetInstances().GetEnumerator())
                {
                    while (enumerator.MoveNext())
                    {
                        ManagementObject managementObject = (ManagementObject)enumerator.Current;
                        if (value == "")
                        {
                            try
                            {
                                value = managementObject[propertyName].ToString();
                                break;
                            }
                            catch
                            {
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return value.Trim();
        }

        public string GetSystemSerial()
        {
            // Tries three properties of one class in order, moving on while the result is empty;
            // if all are empty, "" is cached and the next call queries again.
            if (systemSerial.Length == 0)
            {
                string text = this.GetWmiProperty(Resources2.StringTable.Get(56344), Resources2.StringTable.Get(56378));
                if (text == "")
                {
                    text = this.GetWmiProperty(Resources2.StringTable.Get(56344), Resources2.StringTable.Get(56404));
                    if (text == "")
                    {
                        text = this.GetWmiProperty(Resources2.StringTable.Get(56344), Resources2.StringTable.Get(56416));
                    }
                }
                systemSerial = text;
            }
            return systemSerial;
        }

        private string GetFirstDeviceId()
        {
            return this.GetWmiProperty(Resources2.StringTable.Get(56444), Resources2.StringTable.Get(56468));
        }

        private string GetVolumeSerial()
        {
            // Stays 0 if the call fails or throws, so the method then returns "0".
            uint serialNumber = 0u;
            uint maxComponentLength = 0u;
            StringBuilder volumeName = new StringBuilder(256);
            uint fileSystemFlags = 0u;
            StringBuilder fileSystemName = new StringBuilder(256);
            try
            {
                GetVolumeInformation(Resources2.StringTable.Get(56496), volumeName, (uint)volumeName.Capacity, ref serialNumber, ref maxComponentLength, ref fileSystemFlags, fileSystemName, (uint)fileSystemName.Capacity);
            }
            catch (Exception)
            {
                // Where the native call is missing, as off Windows, this is a failure like any other.
            }
            // Written as an unsigned decimal, for example 305419896.
            return Convert.ToString(serialNumber);
        }

        private string GetSecondDeviceId()
        {
            return this.GetWmiProperty(Resources2.StringTable.Get(56506), Resources2.StringTable.Get(56468));
        }

        /// <summary>
        /// Empty input is returned unchanged; otherwise the ASCII bytes, where non-ASCII characters
        /// become '?', are hashed with the runtime's default hash algorithm and each byte is
        /// appended through a format taken from the string table.
        /// </summary>
        private string ComputeHash(string value)
        {
            if (value == "")
            {
                return value;
            }
            byte[] bytes = Encoding.ASCII.GetBytes(value);
            byte[] array = HashAlgorithm.Create().ComputeHash(bytes);
            StringBuilder stringBuilder = new StringBuilder();
            byte[] array2 = array;
            for (int i = 0; i < array2.Length; i++)
            {
                byte b = array2[i];
                stringBuilder.AppendFormat(Resources2.StringTable.Get(49318), b);
            }
            return stringBuilder.ToString();
        }

        static MachineId()
        {
            systemSerial = "";
            machineId = "";
        }
    }
}
