// Stand-in for the XSystem.Logging library's BugInfoHelper: the operating system's name and version for bug reports.
using System;
using System.IO;
using System.Linq;

namespace XSystem.Logging
{
    public static class BugInfoHelper
    {
        /// <summary>
        /// Environment.OSVersion's text, followed on Linux by PRETTY_NAME from /etc/os-release,
        /// e.g. "Unix 6.1.0.0 (Debian GNU/Linux 12 (bookworm))".
        /// </summary>
        public static string GetWindowsVersion()
        {
            string version = Environment.OSVersion.VersionString;
            const string prefix = "PRETTY_NAME=";
            if (File.Exists("/etc/os-release"))
            {
                string line = File.ReadAllLines("/etc/os-release").FirstOrDefault(l => l.StartsWith(prefix, StringComparison.Ordinal));
                if (line != null)
                {
                    version += " (" + line.Substring(prefix.Length).Trim('"') + ")";
                }
            }
            return version;
        }
    }
}
