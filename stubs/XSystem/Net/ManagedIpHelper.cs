// Stand-in for the XSystem.Net library's ManagedIpHelper, which wraps Windows' GetExtendedTcpTable. Here the
// table comes from Linux: /proc/net/tcp and /proc/net/tcp6 list the sockets with their inodes, and the
// links under /proc/<pid>/fd ("socket:[inode]") name the owning processes. Without /proc the table is empty.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.InteropServices;
using System.Text;

namespace XSystem.Net
{
    public static class ManagedIpHelper
    {
        public static IEnumerable<TcpRow> GetExtendedTcpTable(bool sorted)
        {
            Dictionary<string, int> owners = GetSocketOwners();
            List<TcpRow> rows = new List<TcpRow>();
            foreach (string table in new[] { "/proc/net/tcp", "/proc/net/tcp6" })
            {
                if (!File.Exists(table))
                {
                    continue;
                }
                // Columns: sl local_address rem_address st tx:rx tr:when retrnsmt uid timeout inode ...
                foreach (string line in File.ReadAllLines(table).Skip(1))
                {
                    string[] fields = line.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
                    if (fields.Length < 10)
                    {
                        continue;
                    }
                    int processId;
                    owners.TryGetValue(fields[9], out processId);
                    rows.Add(new TcpRow(ParseEndPoint(fields[1]), processId));
                }
            }
            return sorted ? rows.OrderBy(row => row.LocalEndPoint.Port).ToList() : rows;
        }

        /// <summary>
        /// "0100007F:1F90" is 127.0.0.1:8080: the address is printed as 32-bit words in host byte
        /// order, the port as a plain number.
        /// </summary>
        private static IPEndPoint ParseEndPoint(string text)
        {
            string[] parts = text.Split(':');
            string hex = parts[0];
            byte[] address = new byte[hex.Length / 2];
            for (int i = 0; i < address.Length; i++)
            {
                address[i] = byte.Parse(hex.Substring(2 * i, 2), NumberStyles.HexNumber);
            }
            if (BitConverter.IsLittleEndian)
            {
                for (int word = 0; word < address.Length; word += 4)
                {
                    Array.Reverse(address, word, 4);
                }
            }
            return new IPEndPoint(new IPAddress(address), int.Parse(parts[1], NumberStyles.HexNumber));
        }

        /// <summary>
        /// Maps socket inode (as text) to the id of a process holding it. Processes that exit or
        /// cannot be read meanwhile are skipped.
        /// </summary>
        private static Dictionary<string, int> GetSocketOwners()
        {
            Dictionary<string, int> owners = new Dictionary<string, int>();
            if (!Directory.Exists("/proc"))
            {
                return owners;
            }
            byte[] buffer = new byte[256];
            foreach (string processDir in Directory.GetDirectories("/proc"))
            {
                int processId;
                if (!int.TryParse(Path.GetFileName(processDir), out processId))
                {
                    continue;
                }
                try
                {
                    foreach (string link in Directory.EnumerateFileSystemEntries(Path.Combine(processDir, "fd")))
                    {
                        long length = readlink(link, buffer, (IntPtr)buffer.Length).ToInt64();
                        if (length <= 0)
                        {
                            continue;
                        }
                        string target = Encoding.UTF8.GetString(buffer, 0, (int)length);
                        if (target.StartsWith("socket:[", StringComparison.Ordinal) && target.EndsWith("]", StringComparison.Ordinal))
                        {
                            owners[target.Substring(8, target.Length - 9)] = processId;
                        }
                    }
                }
                catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException)
                {
                }
            }
            return owners;
        }

        [DllImport("libc", SetLastError = true)]
        private static extern IntPtr readlink(string path, byte[] buffer, IntPtr size);
    }
}
