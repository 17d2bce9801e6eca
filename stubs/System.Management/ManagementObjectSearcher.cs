// Stand-in for System.Management.ManagementObjectSearcher (WMI), which Mono lacks.
// Only the query the IQ program makes is answered: "select * from Win32_OperatingSystem",
// read from the running OS (Environment, the kernel's uname values under /proc, /etc/os-release).
using System;
using System.IO;

namespace System.Management
{
    public class ManagementObjectSearcher
    {
        string m_sClassName;

        public ManagementObjectSearcher(string sQuery)
        {
            // The class is the word after "from".
            string[] words = sQuery.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
            for (int i = 0; i < words.Length - 1; i++)
            {
                if (string.Equals(words[i], "from", StringComparison.OrdinalIgnoreCase))
                    m_sClassName = words[i + 1];
            }
        }

        public ManagementObjectCollection Get()
        {
            // Only Win32_OperatingSystem is answered in this stub, and any other class throws
            // NotSupportedException, whereas WMI answers queries on its other classes too.
            if (!string.Equals(m_sClassName, "Win32_OperatingSystem", StringComparison.OrdinalIgnoreCase))
                throw new NotSupportedException("WMI class not answered here: " + m_sClassName);

            ManagementObject oOS = new ManagementObject();
            oOS.m_Properties["OSArchitecture"] = Environment.Is64BitOperatingSystem ? "64-bit" : "32-bit";
            oOS.m_Properties["Caption"] = ReadOsRelease("PRETTY_NAME") ?? Environment.OSVersion.VersionString;
            // Version and BuildNumber hold Linux kernel values here, not the Windows numbers WMI
            // reports.
            oOS.m_Properties["Version"] = ReadFirstLine("/proc/sys/kernel/osrelease") ?? Environment.OSVersion.Version.ToString();
            oOS.m_Properties["BuildNumber"] = ReadFirstLine("/proc/sys/kernel/version") ?? Environment.OSVersion.Version.Build.ToString();
            oOS.m_Properties["SerialNumber"] = ReadFirstLine("/etc/machine-id");
            return new ManagementObjectCollection(new ManagementObject[] { oOS });
        }

        static string ReadFirstLine(string sPath)
        {
            if (!File.Exists(sPath))
                return null;
            string[] lines = File.ReadAllLines(sPath);
            return lines.Length > 0 ? lines[0].Trim() : null;
        }

        static string ReadOsRelease(string sKey)
        {
            if (!File.Exists("/etc/os-release"))
                return null;
            foreach (string sLine in File.ReadAllLines("/etc/os-release"))
            {
                if (sLine.StartsWith(sKey + "="))
                    return sLine.Substring(sKey.Length + 1).Trim('"');
            }
            return null;
        }
    }
}
