using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using BugReportService;
using RenroVik.Properties;
using Xunit;

namespace RenroVik.Tests
{
    public class BugReportTests
    {
        private static void EnsureServicePortFree()
        {
            TcpListener probe = new TcpListener(IPAddress.Loopback, new Uri(Settings.Default.WLServer_localhost_BugReport9866).Port);
            try
            {
                probe.Start();
            }
            catch (SocketException ex)
            {
                throw new InvalidOperationException("The bug-report service's port is in use; stop whatever holds it: " + ex.Message);
            }
            probe.Stop();
        }

        /// <summary>
        /// Acts on a form once it shows, then closes it if still shown. BCBugReport shows the report
        /// modally on a thread of its own, out of reach of a WinForms timer of the test thread.
        /// </summary>
        private static void On<T>(Action<T> act, Func<T, bool> match = null) where T : Form
        {
            new Thread(() =>
            {
                T form = null;
                for (int i = 0; form == null && i < 600; i++, Thread.Sleep(50))
                    try { form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible && (match == null || match(f))); }
                    catch (InvalidOperationException) { }
                form?.Invoke(new Action(() =>
                {
                    try { act(form); }
                    catch (Exception) { }
                    finally { if (form.Visible) form.Close(); }
                }));
            }) { IsBackground = true }.Start();
        }

        private static void Send(BugReportDialog dialog)
        {
            Ui.Get<TextBox>(dialog, "email_TB").Text = "user@example.org";
            Ui.Get<TextBox>(dialog, "moreInfo_TB").Text = "I had just started it";
            Ui.Click(dialog, "send_BTN");
        }

        [Fact]
        public void AFailedStartShowsTheErrorThenTheReportWhichIsSent()
        {
            EnsureServicePortFree();
            StringWriter output = new StringWriter();
            ReportServer service = ReportServer.Start(Settings.Default.WLServer_localhost_BugReport9866, output);
            TcpListener held = new TcpListener(IPAddress.Loopback, 0);
            held.Start();
            Settings s = Settings.Default;
            var old = (s.HasAcceptedEula, s.StartupType, s.LastIP, s.VideoStreamPort);
            (s.HasAcceptedEula, s.StartupType, s.LastIP, s.VideoStreamPort) = (true, (int)StartupTypes.Minimized, "127.0.0.1", ((IPEndPoint)held.LocalEndpoint).Port);
            try
            {
                using (Messages messages = new Messages())
                {
                    On<BugReportDialog>(Send);
                    Ui.Call(new SingleInstanceController(), "OnCreateMainForm");
                    Assert.Equal(new[] { new SocketException((int)SocketError.AddressAlreadyInUse).Message, "Report #1 received" }, messages.Shown);
                }
                string report = output.ToString();
                Assert.Contains("exceptionStackTrace: System.Net.Sockets.SocketException", report);
                Assert.Contains("email: user@example.org", report);
                Assert.Contains("moreInfo: I had just started it", report);
            }
            finally
            {
                (s.HasAcceptedEula, s.StartupType, s.LastIP, s.VideoStreamPort) = old;
                held.Stop();
                service.Stop();
            }
        }

        [Fact]
        public void SendingToAStoppedServiceShowsAnError()
        {
            EnsureServicePortFree();
            using (Messages messages = new Messages())
            {
                On<BugReportDialog>(Send);
                Program.ReportException(new InvalidOperationException("boom"));
                Assert.Single(messages.Shown);
                Assert.DoesNotContain("received", messages.Shown[0]);
            }
        }

        [Fact]
        public void SaveWritesTheChosenFileAsXmlWithTheExceptionDetails()
        {
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".xml");
            using (Messages messages = new Messages())
            {
                On<BugReportDialog>(dialog =>
                {
                    Ui.Get<SaveFileDialog>(dialog, "saveFileDialog1").FileName = path;
                    On<Form>(f => f.AcceptButton.PerformClick(), f => !(f is BugReportDialog));
                    Ui.Click(dialog, "save_BTN");
                });
                try
                {
                    throw new InvalidOperationException("disk on fire");
                }
                catch (Exception ex)
                {
                    Program.ReportException(ex);
                }
                Assert.Empty(messages.Shown);
            }
            XElement root = XDocument.Load(path).Root;
            File.Delete(path);
            Assert.StartsWith("System.InvalidOperationException: disk on fire", root.Element("ExceptionDetails").Value);
            Assert.Contains(nameof(SaveWritesTheChosenFileAsXmlWithTheExceptionDetails), root.Element("ExceptionDetails").Value);
            Assert.Equal("The server could not start its main window.", root.Element("DeveloperMessage").Value);

            using (Messages messages = new Messages())
            {
                new BugInfo(new Exception(), "").SaveToFile(Path.Combine(path, "missing", "x.xml"));
                Assert.Single(messages.Shown);
            }
        }
    }
}
