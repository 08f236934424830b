/*
 * Reads hardware identifiers through WMI: the BIOS serial, the processor ID, a disk serial and a
 * network adapter's MAC address. Each lookup gives an empty string, not null, when no object
 * qualifies.
 */
using System.Management;

namespace orange {
    partial class SystemManagement {
        //主板序列号
        string GetBIOSSerialNumber() {
            return Query("Win32_BIOS", "SerialNumber");
        }
        //CPU序列号
        string GetCPUSerialNumber() {
            return Query("Win32_Processor", "ProcessorId");
        }
        //硬盘序列号
        string GetHardDiskSerialNumber() {
            return Query("Win32_DiskDrive", "SerialNumber");
        }
        //Mac地址，取第一块启用了IP的网卡
        string GetNetCardMACAddress() {
            ManagementObjectSearcher searcher = new("SELECT MACAddress, IPEnabled FROM Win32_NetworkAdapterConfiguration");
            // Adapters are taken in the order WMI returns them, and with no IP-enabled one the
            // result is "".
            foreach (ManagementObject mo in searcher.Get()) {
                if ((bool)mo["IPEnabled"]) {
                    return mo["MACAddress"].ToString();
                }
            }
            return "";
        }

        /// <summary>
        /// The first non-empty value of the property among the WMI class's objects, or "".
        /// </summary>
        static string Query(string wmiClass, string property) {
            // For example, Query("Win32_BIOS", "SerialNumber") runs SELECT SerialNumber FROM
            // Win32_BIOS.
            ManagementObjectSearcher searcher = new("SELECT " + property + " FROM " + wmiClass);
            foreach (ManagementObject mo in searcher.Get()) {
                // After trimming, a value of only spaces counts as empty, so the next object is
                // tried.
                string value = mo[property]?.ToString().Trim();
                if (!string.IsNullOrEmpty(value)) {
                    return value;
                }
            }
            return "";
        }
    }
}
