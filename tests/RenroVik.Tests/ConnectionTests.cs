using System;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Windows.Forms;
using RenroVik.Properties;
using Xunit;

namespace RenroVik.Tests
{
    public class ConnectionTests : IDisposable
    {
        public ConnectionTests()
        {
            Settings.Default.Reset();
        }

        public void Dispose()
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                form.Close();
            Settings.Default.Reset();
        }

        private static int[] FreePorts()
        {
            TcpListener[] listeners = Enumerable.Range(0, 3).Select(i => new TcpListener(IPAddress.Loopback, 0)).ToArray();
            foreach (TcpListener listener in listeners)
                listener.Start();
            int[] ports = listeners.Select(l => ((IPEndPoint)l.LocalEndpoint).Port).ToArray();
            foreach (TcpListener listener in listeners)
                listener.Stop();
            return ports;
        }

        private static NumericUpDown[] Ports(ConnectionMain dialog)
        {
            return new[] { "numericUpDown1", "numericUpDown2", "numericUpDown3" }.Select(n => Ui.Get<NumericUpDown>(dialog, n)).ToArray();
        }

        private static void ClickOk(ConnectionMain dialog, params int[] ports)
        {
            for (int i = 0; i < 3; i++)
                Ports(dialog)[i].Value = ports[i];
            Ui.Click(dialog, "button1");
        }

        [Fact]
        public void OkStoresTheAddressAndPortsAndTheNextOpeningShowsThem()
        {
            int[] ports = FreePorts();
            DialogResult result;
            using (Messages messages = new Messages())
            {
                Ui.WhenShown<ConnectionMain>(dialog =>
                {
                    ClickOk(dialog, ports);
                    if (dialog.DialogResult != DialogResult.OK)
                        dialog.Close();
                });
                using (ConnectionMain dialog = new ConnectionMain())
                {
                    Assert.Equal(new[] { "10.200.0.1" }, Ui.Get<ComboBox>(dialog, "comboBox1").Items.Cast<string>());
                    result = dialog.ShowDialog();
                }
                Assert.Empty(messages.Shown);
            }
            Assert.Equal(DialogResult.OK, result);
            Settings.Default.Reload();
            Assert.Equal("10.200.0.1", Settings.Default.LastIP);
            Assert.Equal(ports, new[] { Settings.Default.Port, Settings.Default.FileTransferPort, Settings.Default.VideoStreamPort });
            using (ConnectionMain again = new ConnectionMain())
            {
                Assert.Equal("10.200.0.1", Ui.Get<ComboBox>(again, "comboBox1").SelectedItem);
                Assert.Equal(ports, Ports(again).Select(p => (int)p.Value));
            }
        }

        [Fact]
        public void OkRefusesNoAddressOverlappingPortsAndPortsHeldByAnotherProgram()
        {
            int[] p = FreePorts();
            ProcessStartInfo start = new ProcessStartInfo("python3", "-c \"import socket,time; s=socket.socket(); s.bind(('127.0.0.1',0)); s.listen(); print(s.getsockname()[1], flush=True); time.sleep(60)\"")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            using (Process holder = Process.Start(start))
            using (Messages messages = new Messages())
            using (ConnectionMain dialog = new ConnectionMain())
            {
                int held = int.Parse(holder.StandardOutput.ReadLine());
                dialog.Show();
                ComboBox ips = Ui.Get<ComboBox>(dialog, "comboBox1");
                ips.SelectedIndex = -1;
                ClickOk(dialog, p);
                ips.SelectedIndex = 0;
                ClickOk(dialog, p[0], p[0], p[2]);
                ClickOk(dialog, p[0], p[1], p[0]);
                ClickOk(dialog, p[0], p[1], p[1]);
                ClickOk(dialog, held, p[1], p[2]);
                ClickOk(dialog, p[0], held, p[2]);
                ClickOk(dialog, p[0], p[1], held);
                holder.Kill();

                string overlap = "You have selected ports that overlap. Please select a different set of ports.";
                // Mono names its own child by its executable's full path (.../python3.11), other processes by file name.
                string inUse = "^It seems like the port " + held + @" is already in use by \S*python3\S*\. Please select";
                Assert.Equal(7, messages.Shown.Count);
                Assert.Equal(new[] { "Please select a valid IP Address", overlap, overlap, overlap }, messages.Shown.Take(4));
                Assert.All(messages.Shown.Skip(4), m => Assert.Matches(inUse, m));
                Assert.Equal(DialogResult.None, dialog.DialogResult);
            }
            Assert.Equal("", Settings.Default.LastIP);
        }

        [Fact]
        public void RefreshRelistsTheAddressesAndTheLinkIsBackAfterTwoSeconds()
        {
            using (new Messages())
            using (ConnectionMain dialog = new ConnectionMain())
            {
                dialog.Show();
                ComboBox ips = Ui.Get<ComboBox>(dialog, "comboBox1");
                LinkLabel link = Ui.Get<LinkLabel>(dialog, "relistIPs_ll");
                ips.DataSource = null;
                Ui.Call(dialog, "relistIPs_ll_LinkClicked", link, null);
                Assert.Equal("Refreshed 1 IP address found.", link.Text);
                Assert.Equal("10.200.0.1", ips.SelectedItem);

                ips.DataSource = null;
                Ui.Call(dialog, "relistIPs_ll_LinkClicked", link, null);
                Assert.Empty(ips.Items);
                Stopwatch watch = Stopwatch.StartNew();
                while (link.Text != "Refresh IP List" && watch.ElapsedMilliseconds < 5000)
                {
                    Application.DoEvents();
                    System.Threading.Thread.Sleep(10);
                }
                Assert.InRange(watch.ElapsedMilliseconds, 1500, 4500);
                Ui.Call(dialog, "relistIPs_ll_LinkClicked", link, null);
                Assert.Equal("10.200.0.1", ips.SelectedItem);
            }
        }
    }
}
