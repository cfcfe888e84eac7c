// Stand-in for the NetHelper library's HttpProcessor: reads one HTTP request from a client, hands it to the
// server's GET or POST handler, and writes the response status and headers for the handler.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;

namespace NetHelper
{
    public class HttpProcessor
    {
        /// <summary>
        /// The request target, e.g. "/stream/abc/x.mp4".
        /// </summary>
        public string http_url;

        /// <summary>
        /// Request headers; names ignore case.
        /// </summary>
        public Dictionary<string, string> httpHeaders = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

        public TcpClient socket;

        /// <summary>
        /// Writes to the client. Handlers write the body to outputStream.BaseStream after
        /// WriteSuccess, which flushes the headers.
        /// </summary>
        public StreamWriter outputStream;

        private readonly HttpServer server;

        internal HttpProcessor(TcpClient socket, HttpServer server)
        {
            this.socket = socket;
            this.server = server;
        }

        /// <summary>
        /// Writes the status line and headers: length is the body's, and contentRange, when given,
        /// is written as the Content-Range header.
        /// </summary>
        public void WriteSuccess(string contentType, int code, long length, string contentRange = null)
        {
            this.outputStream.WriteLine("HTTP/1.0 " + code + " " + GetReasonPhrase(code));
            this.outputStream.WriteLine("Content-Type: " + contentType);
            this.outputStream.WriteLine("Content-Length: " + length);
            if (contentRange != null)
            {
                this.outputStream.WriteLine("Content-Range: " + contentRange);
            }
            this.outputStream.WriteLine("Connection: close");
            this.outputStream.WriteLine();
            this.outputStream.Flush();
        }

        public void WriteFailure()
        {
            this.outputStream.WriteLine("HTTP/1.0 404 File not found");
            this.outputStream.WriteLine("Connection: close");
            this.outputStream.WriteLine();
            this.outputStream.Flush();
        }

        internal void Process()
        {
            try
            {
                NetworkStream stream = this.socket.GetStream();
                this.outputStream = new StreamWriter(stream, new UTF8Encoding(false));
                this.outputStream.NewLine = "\r\n";

                string[] requestLine = (ReadLine(stream) ?? string.Empty).Split(' ');
                string line;
                while (!string.IsNullOrEmpty(line = ReadLine(stream)))
                {
                    int colon = line.IndexOf(':');
                    if (colon > 0)
                    {
                        this.httpHeaders[line.Substring(0, colon).Trim()] = line.Substring(colon + 1).Trim();
                    }
                }

                if (requestLine.Length < 2)
                {
                    this.WriteFailure();
                }
                else if (requestLine[0].Equals("GET", StringComparison.OrdinalIgnoreCase))
                {
                    this.http_url = requestLine[1];
                    this.server.HandleGETRequest(this);
                }
                else if (requestLine[0].Equals("POST", StringComparison.OrdinalIgnoreCase))
                {
                    this.http_url = requestLine[1];
                    this.server.HandlePOSTRequest(this, new StreamReader(new MemoryStream(this.ReadBody(stream))));
                }
                else
                {
                    this.WriteFailure();
                }
                this.outputStream.Flush();
            }
            catch (Exception)
            {
                // The client went away or sent something unreadable; nothing more can be said to it.
            }
            finally
            {
                this.socket.Close();
            }
        }

        private byte[] ReadBody(NetworkStream stream)
        {
            string value;
            int length;
            if (!this.httpHeaders.TryGetValue("Content-Length", out value) || !int.TryParse(value, out length) || length < 0)
            {
                length = 0;
            }
            byte[] body = new byte[length];
            int offset = 0;
            while (offset < length)
            {
                int read = stream.Read(body, offset, length - offset);
                if (read <= 0)
                {
                    throw new EndOfStreamException();
                }
                offset += read;
            }
            return body;
        }

        /// <summary>
        /// Reads one header line byte by byte, so nothing after the headers is consumed. Returns
        /// null at the end of the stream.
        /// </summary>
        private static string ReadLine(NetworkStream stream)
        {
            List<byte> bytes = new List<byte>();
            int b;
            while ((b = stream.ReadByte()) != '\n')
            {
                if (b < 0)
                {
                    return bytes.Count > 0 ? Encoding.UTF8.GetString(bytes.ToArray()) : null;
                }
                if (b != '\r')
                {
                    bytes.Add((byte)b);
                }
            }
            return Encoding.UTF8.GetString(bytes.ToArray());
        }

        private static string GetReasonPhrase(int code)
        {
            switch (code)
            {
                case 200:
                    return "OK";
                case 206:
                    return "Partial Content";
                case 416:
                    return "Requested Range Not Satisfiable";
                default:
                    return ((HttpStatusCode)code).ToString();
            }
        }
    }
}
