using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.VisualBasic.ApplicationServices;
using RenroVik.Properties;
using XSystem.WinControls.ListViews;
using Xunit;

namespace RenroVik.Tests
{
    /// <summary>
    /// Each test starts from reset settings with a free stream port and closes every open form
    /// afterwards.
    /// </summary>
    public class StartupTests : IDisposable
    {
        /// <summary>
        /// Exposes the protected startup steps of SingleInstanceController so a test can run them
        /// without starting the application.
        /// </summary>
        private class Controller : SingleInstanceController
        {
            public Form Create()
            {
                // The EULA and connection dialogs open inside this call and block it, so every
                // test queues its answers with Ui.WhenShown before calling Create.
                this.OnCreateMainForm();
                return this.MainForm;
            }

            public void NextInstance()
            {
                // The handler is reached by name through reflection. An empty argument list with
                // bringToForeground true stands for a plain second launch.
                Ui.Call(this, "this_StartupNextInstance", this, new StartupNextInstanceEventArgs(new ReadOnlyCollection<string>(new string[0]), true));
            }
        }

        public StartupTests()
        {
            // Settings are global, so they are reset here and in Dispose to keep one test's values
            // out of the next.
            Settings.Default.Reset();
            Settings.Default.LastIP = "127.0.0.1";
            // A free port keeps the server started by Main from colliding with one that is already
            // listening.
            Settings.Default.VideoStreamPort = FreePort();
        }

        public void Dispose()
        {
            // Snapshot first, because closing a form removes it from OpenForms while the loop
            // would still be enumerating it.
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                form.Close();
            Settings.Default.Reset();
        }

        /// <summary>
        /// Port 0 lets the system pick an unused port. The listener is stopped again, so the port
        /// is only likely, not certain, to stay free.
        /// </summary>
        private static int FreePort()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        private static bool IsListening(string ip, int port)
        {
            try
            {
                using (TcpClient client = new TcpClient())
                {
                    // Connect throws SocketException when nothing is listening, which is the false
                    // case.
                    client.Connect(IPAddress.Parse(ip), port);
                    return true;
                }
            }
            catch (SocketException)
            {
                return false;
            }
        }

        [Fact]
        public void DeclineEndsTheStartWithoutAWindow()
        {
            Ui.WhenShown<EulaDialog>(eula => Ui.Click(eula, "decline_BTN"));
            Form form = new Controller().Create();
            Assert.IsNotType<Main>(form);
            Assert.False(form.Visible);
            Assert.False(Settings.Default.HasAcceptedEula);
        }

        [Fact]
        public void AcceptThenConnectionOkShowsTheServerAndTheFirstTimeNoteOnce()
        {
            int port = FreePort();
            // Cleared, so the address asserted below can only have been written during this start.
            Settings.Default.LastIP = "";
            Ui.WhenShown<EulaDialog>(eula => Ui.Click(eula, "accept_BTN"));
            Ui.WhenShown<ConnectionMain>(connection =>
            {
                Ui.Get<NumericUpDown>(connection, "numericUpDown3").Value = port;
                Ui.Click(connection, "button1");
            });
            Main main;
            // Any CoreTools message box is answered with OK instead of blocking the start.
            using (new Messages())
                main = Assert.IsType<Main>(new Controller().Create());
            Assert.True(Settings.Default.HasAcceptedEula);
            Assert.Equal("10.200.0.1", Settings.Default.LastIP);
            Assert.True(IsListening("10.200.0.1", port));

            bool noteShown = false;
            Ui.WhenShown<FirstTimeMessage>(note =>
            {
                noteShown = true;
                note.Close();
            });
            main.Show();
            // The note appears only after Show, once the message loop runs. This waits at most 100
            // × 20 ms, about 2 s.
            for (int i = 0; i < 100 && !noteShown; i++)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
            Assert.True(noteShown);
            Assert.True(Settings.Default.HasShownFirstTimeMessage);
            main.Close();
            // Closing Main must also stop its server.
            Assert.False(IsListening("10.200.0.1", port));

            // HasShownFirstTimeMessage is now true, so a second window must not show the note.
            Main again = new Main();
            again.Show();
            Application.DoEvents();
            Assert.Empty(Application.OpenForms.OfType<FirstTimeMessage>());
            again.Close();
        }

        [Fact]
        public void MinimizedStartSkipsTheConnectionAndANextLaunchBringsTheWindowBack()
        {
            Settings.Default.HasAcceptedEula = true;
            Settings.Default.HasShownFirstTimeMessage = true;
            Settings.Default.StartupType = (int)StartupTypes.Minimized;
            Controller controller = new Controller();
            Main main = Assert.IsType<Main>(controller.Create());
            Assert.Equal(FormWindowState.Minimized, main.WindowState);
            // The server still starts on the saved address and port even though the connection
            // dialog was skipped.
            Assert.True(IsListening("127.0.0.1", Settings.Default.VideoStreamPort));

            main.Show();
            Ui.Click(main, "hide_BTN");
            Assert.False(main.Visible);
            // A second launch must bring a hidden, minimized window back as visible and Normal.
            controller.NextInstance();
            Assert.True(main.Visible);
            Assert.Equal(FormWindowState.Normal, main.WindowState);
            main.Close();
        }

        [Fact]
        public void TypingInTheFilterNarrowsTheLogAsEntriesArriveFromAnyThread()
        {
            Settings.Default.HasShownFirstTimeMessage = true;
            Main main = new Main();
            main.Show();
            FastObjectListView log = Ui.Get<FastObjectListView>(main, "log_LV");
            Task.Run(() =>
            {
                Main.LoggingList.AppendLog("alpha stream started");
                Main.LoggingList.AppendLogAndSet(new InvalidOperationException("beta failed"));
            }).Wait();
            int all = Main.LoggingList.ToArray().Length;
            for (int i = 0; i < 100 && log.VirtualListSize < all; i++)
                Application.DoEvents();
            Assert.Equal(all, log.VirtualListSize);

            FilterListViewControl filter = Ui.Get<FilterListViewControl>(main, "filterListViewControl1");
            // "BETA" matches "beta failed", so the plain filter ignores case.
            filter.FilterText = "BETA";
            Assert.Equal(1, log.VirtualListSize);
            Ui.Get<CheckBox>(filter, "useRegex_cb").Checked = true;
            // Two entries are expected, so the exception's entry has to match through the type
            // name at its start.
            filter.FilterText = "^(alpha|InvalidOperation)";
            Assert.Equal(2, log.VirtualListSize);
            Ui.Get<CheckBox>(filter, "highlightFilter_cb").Checked = true;
            Assert.NotNull(log.DefaultRenderer);
            filter.FilterText = "";
            Assert.Equal(all, log.VirtualListSize);
            // Clearing the filter removes the highlight renderer as well as the narrowing.
            Assert.Null(log.DefaultRenderer);
            main.Close();
        }
    }
}
