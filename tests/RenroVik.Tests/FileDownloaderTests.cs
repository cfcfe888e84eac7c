using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace RenroVik.Tests
{
    public class FileDownloaderTests : IDisposable
    {
        private readonly byte[] data = new byte[600000];
        private readonly HttpListener listener = new HttpListener();
        private readonly string url;

        /// <summary>
        /// Serves the data as "my song.mp3" at /song and 404 elsewhere.
        /// </summary>
        public FileDownloaderTests()
        {
            new Random(3).NextBytes(this.data);
            TcpListener free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            this.url = "http://127.0.0.1:" + ((IPEndPoint)free.LocalEndpoint).Port + "/";
            free.Stop();
            this.listener.Prefixes.Add(this.url);
            this.listener.Start();
            new Thread(() =>
            {
                try
                {
                    while (true)
                    {
                        HttpListenerContext context = this.listener.GetContext();
                        HttpListenerResponse response = context.Response;
                        try
                        {
                            if (context.Request.Url.AbsolutePath != "/song")
                                response.StatusCode = 404;
                            else
                            {
                                response.Headers["Content-Disposition"] = "attachment; filename=\"my song.mp3\"; size=" + this.data.Length;
                                response.ContentLength64 = this.data.Length;
                                response.OutputStream.Write(this.data, 0, this.data.Length);
                            }
                        }
                        catch (Exception) { }
                        response.Close();
                    }
                }
                catch (Exception) { }
            }) { IsBackground = true }.Start();
        }

        public void Dispose()
        {
            this.listener.Close();
        }

        [Fact]
        public void FileArrivesWholeWithItsNameLengthAndTotal()
        {
            List<ProgressChangedEventArgs> reports = new List<ProgressChangedEventArgs>();
            BackgroundWorker bw = new BackgroundWorker { WorkerReportsProgress = true };
            bw.ProgressChanged += (s, e) => { lock (reports) reports.Add(e); };
            string name = null;
            long length = 0;
            MemoryStream output = new MemoryStream();

            Assert.True(new FileDownloader().ConnectAndDownloadURL(this.url + "song", (n, l) => { name = n; length = l; return output; }, bw));

            Assert.Equal("my song.mp3", name);
            Assert.Equal(this.data.Length, length);
            Assert.Equal(this.data, output.ToArray());
            Assert.False(output.CanWrite);
            Assert.True(SpinWait.SpinUntil(() => { lock (reports) return reports.Count >= 2 && (long)reports[reports.Count - 1].UserState == this.data.Length; }, 5000));
            Assert.Equal(FileDownloader.ID_CONTENT_LENGTH, reports[0].ProgressPercentage);
            Assert.Equal((long)this.data.Length, reports[0].UserState);
            Assert.Equal(FileDownloader.ID_TOTAL_DOWNLOADED_LENGTH, reports[reports.Count - 1].ProgressPercentage);
        }

        [Fact]
        public void CancelReturnsFalseAndClosesTheOutput()
        {
            BackgroundWorker bw = new BackgroundWorker { WorkerReportsProgress = true, WorkerSupportsCancellation = true };
            bw.CancelAsync();
            MemoryStream output = new MemoryStream();
            Assert.False(new FileDownloader().ConnectAndDownloadURL(this.url + "song", (n, l) => output, bw));
            Assert.False(output.CanWrite);
        }

        [Fact]
        public void NotFoundCreatesNoOutput()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Assert.Throws<WebException>(() => new FileDownloader().ConnectAndDownloadURL(this.url + "missing", path, null));
            Assert.False(File.Exists(path));
        }
    }
}
