// Stand-in for the XSystem.Net library's TcpRow: one TCP socket of the machine and the process that owns it.
using System.Net;

namespace XSystem.Net
{
    public class TcpRow
    {
        internal TcpRow(IPEndPoint localEndPoint, int processId)
        {
            this.LocalEndPoint = localEndPoint;
            this.ProcessId = processId;
        }

        public IPEndPoint LocalEndPoint { get; private set; }

        /// <summary>
        /// 0 when no readable process holds the socket (as Windows reports sockets in TIME_WAIT).
        /// </summary>
        public int ProcessId { get; private set; }
    }
}
