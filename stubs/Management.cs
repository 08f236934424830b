// Stand-in for WMI (System.Management; Mono's throws NotImplementedException): only the members that
// orange calls. It answers Win32_BIOS, Win32_Processor, Win32_DiskDrive and
// Win32_NetworkAdapterConfiguration from this machine's /proc/cpuinfo and /sys; a source that is
// absent answers no object.
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace System.Management {
    public class ManagementObject {
        internal Dictionary<string, object> properties = new();
        /// <summary>
        /// A property the object lacks gives null in this stub, while WMI's indexer throws for a
        /// name that is not a property.
        /// </summary>
        public object this[string propertyName] => properties.TryGetValue(propertyName, out object value) ? value : null;
    }

    public class ManagementObjectCollection : List<ManagementObject> { }

    public class ManagementObjectSearcher {
        string queryString;
        public ManagementObjectSearcher(string queryString) { this.queryString = queryString; }

        public ManagementObjectCollection Get() {
            ManagementObjectCollection objects = new();
            // Only the class after FROM is read; the selected properties and any WHERE clause are
            // ignored, and an unknown class gives an empty collection where WMI raises a
            // ManagementException.
            string wmiClass = queryString.Substring(queryString.IndexOf(" FROM ", StringComparison.OrdinalIgnoreCase) + 6).Trim().Split(' ')[0];
            switch (wmiClass) {
                case "Win32_BIOS":
                    Add(objects, "SerialNumber", ReadFile("/sys/class/dmi/id/product_serial"));
                    break;
                case "Win32_Processor":
                    Add(objects, "ProcessorId", ProcessorId());
                    break;
                case "Win32_DiskDrive":
                    foreach (string disk in Directory.GetDirectories("/sys/block")) {
                        Add(objects, "SerialNumber", ReadFile(Path.Combine(disk, "device/serial")) ?? ReadFile(Path.Combine(disk, "serial")));
                    }
                    break;
                case "Win32_NetworkAdapterConfiguration":
                    foreach (string adapter in Directory.GetDirectories("/sys/class/net").Where(d => Path.GetFileName(d) != "lo")) {
                        ManagementObject mo = Add(objects, "MACAddress", ReadFile(Path.Combine(adapter, "address"))?.ToUpperInvariant());
                        // IPEnabled is true here when the link is up, not when TCP/IP is bound to
                        // the adapter as in WMI.
                        if (mo != null) mo.properties["IPEnabled"] = ReadFile(Path.Combine(adapter, "operstate")) == "up";
                    }
                    break;
            }
            return objects;
        }

        static ManagementObject Add(ManagementObjectCollection objects, string property, string value) {
            if (string.IsNullOrEmpty(value)) return null;
            ManagementObject mo = new();
            mo.properties[property] = value;
            objects.Add(mo);
            return mo;
        }

        static string ReadFile(string path) {
            try {
                return File.ReadAllText(path).Trim();
            } catch (Exception) {
                return null;
            }
        }

        // CPUID leaf 1 as Windows shows it: the feature flags in EDX, then the signature in EAX.
        static string ProcessorId() {
            Dictionary<string, string> cpu = (ReadFile("/proc/cpuinfo") ?? "").Split('\n').TakeWhile(l => l.Trim() != "")
                .Select(l => l.Split(new[] { ':' }, 2)).Where(p => p.Length == 2).ToDictionary(p => p[0].Trim(), p => p[1].Trim());
            if (!cpu.ContainsKey("cpu family") || !cpu.ContainsKey("flags")) return null;
            int family = int.Parse(cpu["cpu family"]), model = int.Parse(cpu["model"]), stepping = int.Parse(cpu["stepping"]);
            int eax = stepping | (model & 0xF) << 4 | Math.Min(family, 15) << 8 | (model >> 4) << 16 | Math.Max(family - 15, 0) << 20;
            string[] edxFlags = { "fpu", "vme", "de", "pse", "tsc", "msr", "pae", "mce", "cx8", "apic", "", "sep", "mtrr", "pge", "mca", "cmov",
                "pat", "pse36", "pn", "clflush", "", "dts", "acpi", "mmx", "fxsr", "sse", "sse2", "ss", "ht", "tm", "ia64", "pbe" };
            string[] flags = cpu["flags"].Split(' ');
            uint edx = 0;
            for (int bit = 0; bit < 32; bit++) {
                if (edxFlags[bit] != "" && flags.Contains(edxFlags[bit])) edx |= 1u << bit;
            }
            return edx.ToString("X8") + eax.ToString("X8");
        }
    }
}
