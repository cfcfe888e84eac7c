using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using RenroVik.Properties;
using Xunit;

namespace RenroVik.Tests
{
    public class StreamingServerTests : IDisposable
    {
        private static readonly IPAddress Local = IPAddress.Loopback;
        /// <summary>
        /// A unique folder per test instance, deleted in Dispose.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        private readonly string clip;
        private readonly byte[] data = new byte[100000];
        private readonly int port;

        public StreamingServerTests()
        {
            Directory.CreateDirectory(Path.Combine(this.dir, "media"));
            Directory.CreateDirectory(Path.Combine(this.dir, "other"));
            // Seed 7 gives the same 100000 bytes on every run.
            new Random(7).NextBytes(this.data);
            // The space in the name has to be percent-encoded in the URL, as in "my%20clip.mp4"
            // below.
            this.clip = Path.Combine(this.dir, "media", "my clip.mp4");
            File.WriteAllBytes(this.clip, this.data);
            TcpListener free = new TcpListener(Local, 0);
            free.Start();
            this.port = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
        }

        public void Dispose()
        {
            Directory.Delete(this.dir, true);
        }

        /// <summary>
        /// Sends a GET from 127.0.0.1; returns the head and the body.
        /// </summary>
        private static Tuple<string, byte[]> Get(string url, string range = null)
        {
            Uri uri = new Uri(url);
            using (TcpClient client = new TcpClient())
            {
                client.Connect(Local, uri.Port);
                NetworkStream stream = client.GetStream();
                // HTTP/1.0 makes the server close after one response, so CopyTo below ends at that
                // close.
                byte[] request = Encoding.ASCII.GetBytes("GET " + uri.PathAndQuery + " HTTP/1.0\r\n" + (range == null ? "" : "Range: " + range + "\r\n") + "\r\n");
                stream.Write(request, 0, request.Length);
                MemoryStream all = new MemoryStream();
                stream.CopyTo(all);
                byte[] bytes = all.ToArray();
                // The head ends at the first blank line, and +4 skips the "\r\n\r\n". Everything
                // after it is the body.
                int end = Encoding.ASCII.GetString(bytes).IndexOf("\r\n\r\n") + 4;
                return Tuple.Create(Encoding.ASCII.GetString(bytes, 0, end), bytes.Skip(end).ToArray());
            }
        }

        [Fact]
        public void GrantedFileStreamsWithItsMimeTypeAndMainLogsTheTransfer()
        {
            Settings.Default.LastIP = "127.0.0.1";
            Settings.Default.VideoStreamPort = this.port;
            Settings.Default.HasShownFirstTimeMessage = true;
            Main main = new Main();
            try
            {
                main.Show();
                AudioVideoHttpServer server = Ui.Get<AudioVideoHttpServer>(main, "server");
                List<Guid> started = new List<Guid>(), completed = new List<Guid>();
                int countWhileStreaming = -1;
                // The count is taken while the one transfer is in progress, so 1 is expected here
                // and 0 after it.
                server.BeforeStartWritingFile += (s, e) => { started.Add(e.RandomUniqueID); countWhileStreaming = server.StreamingFilesCount; };
                // Only transfers that ran to the end are counted.
                server.WritingFileCompleted += (s, e) => { if (e.WasFinished) completed.Add(e.RandomUniqueID); };

                Tuple<string, byte[]> response = Get(server.GetUrl("127.0.0.1", this.port, this.clip, Local));

                Assert.StartsWith("HTTP/1.0 200 ", response.Item1);
                Assert.Contains("Content-Type: video/mp4\r\n", response.Item1);
                Assert.Equal(this.data, response.Item2);
                Guid id = Assert.Single(started);
                Assert.Equal(id, Assert.Single(completed));
                Assert.Equal(1, countWhileStreaming);
                Assert.Equal(0, server.StreamingFilesCount);
                string[] log = Main.LoggingList.ToArray().Select(entry => entry.Message).ToArray();
                Assert.Contains(log, line => line.Contains(this.clip) && line.Contains(id.ToString()));
                Assert.Contains("Stream " + id + " completed", log);
            }
            finally
            {
                main.Close();
                // Drops the setting changes made above by reloading the stored values.
                Settings.Default.Reload();
            }
        }

        [Fact]
        public void RangeStartsAtItsOffsetAndPastTheEndGetsNoBody()
        {
            AudioVideoHttpServer server = new AudioVideoHttpServer("127.0.0.1", this.port);
            int events = 0;
            server.BeforeStartWritingFile += (s, e) => events++;
            server.WritingFileCompleted += (s, e) => events++;
            server.Start();
            try
            {
                // The range starts at byte 100000, one past the last byte 99999. That gives 416
                // with an empty body and fires no events.
                Tuple<string, byte[]> past = Get(server.GetUrl("127.0.0.1", this.port, this.clip, Local), "bytes=" + this.data.Length + "-");
                Assert.StartsWith("HTTP/1.0 416 ", past.Item1);
                Assert.Contains("Content-Length: 0\r\n", past.Item1);
                Assert.Empty(past.Item2);
                Assert.Equal(0, events);
                // Opening with FileShare.None fails if the server still holds the file, so the
                // refused request must have left it closed.
                File.Open(this.clip, FileMode.Open, FileAccess.ReadWrite, FileShare.None).Close();

                // "bytes=100-" gives 206 with 99900 bytes and "Content-Range: bytes
                // 100-99999/100000".
                Tuple<string, byte[]> response = Get(server.GetUrl("127.0.0.1", this.port, this.clip, Local), "bytes=100-");
                Assert.StartsWith("HTTP/1.0 206 ", response.Item1);
                Assert.Contains("Content-Length: " + (this.data.Length - 100) + "\r\n", response.Item1);
                Assert.Contains("Content-Range: bytes 100-" + (this.data.Length - 1) + "/" + this.data.Length + "\r\n", response.Item1);
                Assert.Equal(this.data.Skip(100).ToArray(), response.Item2);
            }
            finally
            {
                server.Stop();
            }
        }

        [Fact]
        public void EveryRefusalGetsTheFailureResponse()
        {
            File.WriteAllBytes(Path.Combine(this.dir, "media", "notes.doc"), this.data);
            File.WriteAllBytes(Path.Combine(this.dir, "other", "b.mp4"), this.data);
            AudioVideoHttpServer server = new AudioVideoHttpServer("127.0.0.1", this.port);
            int starts = 0;
            server.BeforeStartWritingFile += (s, e) => starts++;
            server.Start();
            try
            {
                string media = server.GetDirUrl("127.0.0.1", this.port, Path.Combine(this.dir, "media"), Local);
                string other = server.GetUrl("127.0.0.1", this.port, Path.Combine(this.dir, "other", "b.mp4"), IPAddress.Parse("10.200.0.1"));
                foreach (string url in new[]
                {
                    media.Substring(0, media.LastIndexOf('/') + 1) + Guid.NewGuid().ToString("N") + "/my%20clip.mp4",
                    other,
                    media + "/notes.doc",
                    media + "/..%2Fother%2Fb.mp4",
                    media + "/missing.mp4",
                })
                {
                    Tuple<string, byte[]> response = Get(url);
                    // Every refusal gets byte-for-byte the same response, so the head does not
                    // tell the causes apart.
                    Assert.Equal("HTTP/1.0 404 File not found\r\nConnection: close\r\n\r\n", response.Item1);
                    Assert.Empty(response.Item2);
                }
                Assert.Equal(0, starts);
                Assert.Equal(0, server.StreamingFilesCount);
            }
            finally
            {
                server.Stop();
            }
        }
    }
}
