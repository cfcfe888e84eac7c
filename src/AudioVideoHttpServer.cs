/*
 * Serves files over HTTP only through URLs that this server has handed out, so each granted
 * directory is reachable only by the client addresses it was issued for. GetUrl and GetDirUrl
 * assign a random ID to a directory and record the requesting address, both under one lock.
 * HandleGETRequest parses URLs of the form /stream/{id}/{file}, checks the ID and the caller's
 * address against those records, and then streams the file. The stream honours the start offset of
 * a Range header. A transfer that actually starts raises BeforeStartWritingFile first and
 * WritingFileCompleted last, and both events carry the same Guid.
 */
using System;
using System.Net;

namespace RenroVik
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Net;
    using System.Net.Sockets;
    using System.Threading;

    using NetHelper;
    using System.Web;
    using XSystem.IO;

    public class AudioVideoHttpServer : HttpServer
    {
        private const string FILE_STREAM_ID = "stream";

        /// <summary>
        /// One granted directory and the set of client addresses allowed to read from it.
        /// </summary>
        public class ServerDirectoryInfo
        {
            public string DirectoryPath { get; set; }

            /// <summary>
            /// Only the keys matter here, since AddIP stores true each time and HasIP tests for the
            /// key alone.
            /// </summary>
            public Dictionary<IPAddress, bool> AllowedIPs { get; private set; }

            public ServerDirectoryInfo()
            {
                this.AllowedIPs = new Dictionary<IPAddress, bool>();
            }

            internal void AddIP(IPAddress address)
            {
                this.AllowedIPs[address] = true;
            }

            internal bool HasIP(IPAddress ipAddress)
            {
                return this.AllowedIPs.ContainsKey(ipAddress);
            }
        }

        private BeforeStartWritingFileHandler BeforeStartWritingFileHandler;
        private WritingFileCompletedEventHandler WritingFileCompletedHandler;

        /// <summary>
        /// The two maps resolve in both directions: a directory path finds its ID so that repeated
        /// grants reuse it, and an ID finds the path and its allowed addresses. Both maps compare
        /// keys case-insensitively.
        /// </summary>
        private Dictionary<string, string> PathToID;
        private Dictionary<string, ServerDirectoryInfo> IDToPath;

        /// <summary>
        /// Guards both maps, both in GetGeneratedDirID and in the lookup inside HandleGETRequest.
        /// </summary>
        private object lockable;

        public event BeforeStartWritingFileHandler BeforeStartWritingFile { add { this.BeforeStartWritingFileHandler += value; } remove { this.BeforeStartWritingFileHandler -= value; } }
        public event WritingFileCompletedEventHandler WritingFileCompleted { add { this.WritingFileCompletedHandler += value; } remove { this.WritingFileCompletedHandler -= value; } }

        public AudioVideoHttpServer(string ipAddress, int port)
            : base(ipAddress, port)
        {
            this.PathToID = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            this.IDToPath = new Dictionary<string, ServerDirectoryInfo>(StringComparer.OrdinalIgnoreCase);
            this.lockable = string.Empty;

            this.StreamingFilesCount = 0;
        }

        /// <summary>
        /// The file name is URL-encoded here and decoded again in HandleGETRequest. The ip and port
        /// are written into the URL as given and are not checked against the server's own binding.
        /// </summary>
        public string GetUrl(string ip, int port, string filePath, IPAddress address)
        {
            return string.Format(
                "http://{0}:{1}/{2}/{3}/{4}",
                ip,
                port,
                FILE_STREAM_ID,
                this.GetGeneratedDirID(Path.GetDirectoryName(filePath), address),
                HttpUtility.UrlEncode(Path.GetFileName(filePath)));
        }

        public string GetDirUrl(string ip, int port, string dirPath, IPAddress address)
        {
            return string.Format(
                "http://{0}:{1}/{2}/{3}", 
                ip, 
                port, 
                FILE_STREAM_ID, 
                this.GetGeneratedDirID(dirPath, address));
        }

        /// <summary>
        /// Returns the ID for the directory, creating it on first use, and adds the address to that
        /// directory's allowed set. Each call adds a grant and none is ever taken back in this
        /// class.
        /// </summary>
        private string GetGeneratedDirID(string dirPath, IPAddress address)
        {
            lock (this.lockable)
            {
                // Stripping trailing backslashes lets "C:\Media\" and "C:\Media" share one ID.
                dirPath = dirPath.TrimEnd(new[] { '\\' });
                string dirID = null;
                bool wasFound = this.PathToID.TryGetValue(dirPath, out dirID);
                if (!wasFound)
                {
                    // The "N" format gives 32 hex digits with no dashes, so the ID fits in a
                    // single URL segment.
                    dirID = Guid.NewGuid().ToString("N");
                    this.PathToID[dirPath] = dirID;
                }

                ServerDirectoryInfo serverDirectoryInfo = null;
                wasFound = this.IDToPath.TryGetValue(dirID, out serverDirectoryInfo);
                if (!wasFound)
                {
                    serverDirectoryInfo = new ServerDirectoryInfo()
                    {
                        DirectoryPath = dirPath,
                    };

                    this.IDToPath[dirID] = serverDirectoryInfo;
                }

                serverDirectoryInfo.AddIP(address);

                return dirID;
            }
        }

        /// <summary>
        /// Counts transfers that are in progress, meaning those between the two events.
        /// </summary>
        public int StreamingFilesCount { get; private set; }

        #region Overrides

        public override void HandleGETRequest(HttpProcessor p)
        {
            try
            {
                if (!this.IsRunning())
                    return;

                // Builds an absolute Uri around the raw request path only so that its Segments can
                // be used.
                Uri uri = new Uri(
                        string.Format(
                            "http://{0}:{1}{2}",
                            this.ipAddress,
                            this.port,
                            p.http_url));

                string dirID = string.Empty;
                string filename;

                // For "/stream/abc/x.mp4" the Segments are "/", "stream/", "abc/" and "x.mp4",
                // which is four, so the ID is "abc". Any other shape is refused.
                if (uri.Segments.Length == 4 &&
                    uri.Segments[1].Trim(Url_Delim).Equals(FILE_STREAM_ID, StringComparison.OrdinalIgnoreCase))
                {
                    dirID = uri.Segments[2].Trim(Url_Delim);
                    filename = HttpUtility.UrlDecode(uri.Segments[3]);
                }
                else
                {
                    p.WriteFailure();
                    return;
                }

                // This runs after decoding, so characters that were percent-encoded in the URL are
                // checked as well.
                if (filename.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                {
                    p.WriteFailure();
                    return;
                }

                IPEndPoint endPoint;
                IPAddress clientAddress;
                int clientPort;

                try
                {
                    endPoint = (IPEndPoint)p.socket.Client.RemoteEndPoint;
                    clientAddress = endPoint.Address;
                    clientPort = endPoint.Port;
                }
                catch (Exception ex)
                {
                    p.WriteFailure();
                    return;
                }

                if (!Utils.CanStream(filename))
                {
                    p.WriteFailure();
                    return;
                }

                // Each IsRunning check lets a stopped server drop the request between steps
                // without writing any response.
                if (!this.IsRunning())
                    return;

                string fullFilePath;



                // The ID lookup and the address check share the lock with GetGeneratedDirID, so a
                // grant being added at the same moment is seen either whole or not at all.
                lock (this.lockable)
                {
                    ServerDirectoryInfo serverDirectoryInfo = null;
                    if (!this.IDToPath.TryGetValue(dirID, out serverDirectoryInfo))
                    {
                        p.WriteFailure();
                        return;
                    }

                    if (!serverDirectoryInfo.HasIP(clientAddress))
                    {
                        p.WriteFailure();
                        return;
                    }

                    fullFilePath = XPath.CombinePath(serverDirectoryInfo.DirectoryPath, filename);
                }

                if (!this.IsRunning())
                    return;

                if (File.Exists(fullFilePath))
                {
                    long startFromPos = 0;
                    int resultCode = 200;

                    // Only the start offset is read. For "bytes=500-999" the value 500 is used,
                    // the end is ignored, and the body runs to the end of the file. A value that
                    // does not parse leaves the offset at 0.
                    if (p.httpHeaders.ContainsKey("Range"))
                    {
                        // bytes=0-
                        var rangeParts = p.httpHeaders["Range"].Split('=');
                        if (rangeParts.Length > 1)
                        {
                            long value;
                            if (long.TryParse(rangeParts[1].Split('-')[0], out value))
                            {
                                startFromPos = value;
                            }
                        }

                    }

                    FileStream fileStream = null;
                    try
                    {
                        fileStream = File.Open(fullFilePath, FileMode.Open, FileAccess.Read, FileShare.Read);
                    }
                    catch (Exception ex)
                    {
                        p.WriteFailure();
                        return;
                    }

                    bool wasResponseOK = false;
                    Guid randomValueGenerated = Guid.NewGuid();
                    bool requestStarted = false;

                    try
                    {
                        byte[] writeData = new byte[1024 * 8];

                        // For a 1000-byte file, offset 0 gives 200 with the whole file, and offset
                        // 400 gives 206 with 600 bytes from position 400. An offset of 1000 or
                        // more gives 416.
                        if (startFromPos == 0)
                        {
                            resultCode = 200;
                        }
                        else if (startFromPos < fileStream.Length)
                        {
                            fileStream.Position = startFromPos;
                            resultCode = 206; // partial content
                        }
                        else
                        {
                            resultCode = 416; // required range is beyond octet count
                            // Nothing is sent, so the transfer is neither counted nor announced.
                            p.WriteSuccess(XFile.GetMimeType(Path.GetExtension(filename)), resultCode, 0);
                            return;
                        }

                        if (!this.IsRunning())
                            return;

                        // The flag is set only after every early return, so the finally block
                        // raises the completion event and decrements the counter only for
                        // transfers that also raised the start event.
                        requestStarted = true;
                        this.StreamingFilesCount++;

                        this.OnBeforeStartWritingFile(
                                new BeforeStartWritingFileHandlerEventArgs(
                                    randomValueGenerated,
                                    clientAddress,
                                    clientPort,
                                    fullFilePath));

                        // The MIME type comes from the requested name's extension. The length is
                        // that of the body, from the offset on, and a 206 names its range.
                        p.WriteSuccess(XFile.GetMimeType(Path.GetExtension(filename)), resultCode, fileStream.Length - startFromPos,
                            resultCode == 206 ? string.Format("bytes {0}-{1}/{2}", startFromPos, fileStream.Length - 1, fileStream.Length) : null);

                        long count = 0;
                        int readCount;
                        while ((readCount = fileStream.Read(writeData, 0, writeData.Length)) > 0)
                        {
                            // The loop sleeps two seconds before the first chunk and again
                            // whenever the bytes sent so far reach an exact multiple of 5 MiB.
                            // With full 8 KiB reads, that happens every 640 chunks.
                            if ((count % (1024 * 1024 * 5)) == 0)
                                Thread.Sleep(2000);

                            p.outputStream.BaseStream.Write(writeData, 0, readCount);
                            count += readCount;

                            // A stop in the middle of the transfer returns at once, so the
                            // completion event reports WasFinished as false.
                            if (!this.IsRunning())
                                return;
                        }

                        p.outputStream.BaseStream.Flush();
                        // This is reached only after every byte has been written and flushed.
                        wasResponseOK = true;
                    }
                    finally
                    {
                        if (requestStarted)
                        {
                            this.StreamingFilesCount--;
                            this.OnWritingFileCompleted(
                                new WritingFileCompletedEventArgs(
                                    randomValueGenerated, wasResponseOK));
                        }

                        // The stream is closed on every path once it has been opened, including
                        // the 416 return and any exception.
                        fileStream.Close();
                    }

                    return;
                }

                // This point is reached when the granted directory holds no file with that name.
                p.WriteFailure();
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// Reads the field once and calls it. Subscribers run on the request's thread before the
        /// stream is closed.
        /// </summary>
        protected virtual void OnWritingFileCompleted(WritingFileCompletedEventArgs e)
        {
            if (this.WritingFileCompletedHandler != null)
                this.WritingFileCompletedHandler(this, e);
        }

        protected virtual void OnBeforeStartWritingFile(BeforeStartWritingFileHandlerEventArgs e)
        {
            if (this.BeforeStartWritingFileHandler != null)
                this.BeforeStartWritingFileHandler(this, e);
        }

        /// <summary>
        /// The body is read and discarded, and no response is written.
        /// </summary>
        public override void HandlePOSTRequest(HttpProcessor p, StreamReader inputData)
        {
            inputData.ReadToEnd(); // just consume
        }

        #endregion
        /// <summary>
        /// Used to trim the trailing slash that Uri.Segments leaves on every segment except the
        /// last.
        /// </summary>
        private static char[] Url_Delim = "/".ToCharArray();
    }
}

/// <summary>
/// The sender is the server. The event fires after the response status is chosen but before any
/// headers are written.
/// </summary>
public delegate void BeforeStartWritingFileHandler(object sender, BeforeStartWritingFileHandlerEventArgs e);

public delegate void WritingFileCompletedEventHandler(object sender, WritingFileCompletedEventArgs e);

/// <summary>
/// WasFinished is true only when the whole body was written and flushed. RandomUniqueID matches the
/// one from the earlier start event.
/// </summary>
public class WritingFileCompletedEventArgs : EventArgs
{
    public bool WasFinished { get; set; }
    public Guid RandomUniqueID { get; set; }

    public WritingFileCompletedEventArgs(Guid randomUniqueId, bool wasFinished)
    {
        this.RandomUniqueID = randomUniqueId;
        this.WasFinished = wasFinished;
    }
}

/// <summary>
/// Holds the resolved full path on disk together with the client's endpoint, and a Guid that links
/// this event to its completion event.
/// </summary>
public class BeforeStartWritingFileHandlerEventArgs : EventArgs
{
    public string FilePath { get; set; }
    public Guid RandomUniqueID { get; set; }
    public int ClientPort { get; set; }
    public IPAddress ClientIPAddress { get; set; }

    public BeforeStartWritingFileHandlerEventArgs(Guid randomUniqueId, IPAddress clientIpAddress, int clientPort, string filePath)
    {
        this.RandomUniqueID = randomUniqueId;
        this.ClientIPAddress = clientIpAddress;
        this.ClientPort = clientPort;
        this.FilePath = filePath;
    }
}
