#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Windows.Forms;
using RenroVik.Properties;
using XSystem.Core;
using XSystem.Net;

#endregion

namespace RenroVik
{
public class ConnectionMain : Form
{
	protected override void Dispose(bool disposing)
	{
		if (disposing && components != null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	private void InitializeComponent()
	{
		components = new Container();
		button1 = new Button();
		label1 = new Label();
		label2 = new Label();
		numericUpDown1 = new NumericUpDown();
		numericUpDown2 = new NumericUpDown();
		comboBox1 = new ComboBox();
		label3 = new Label();
		relistIPs_ll = new LinkLabel();
		timer1 = new Timer(components);
		numericUpDown3 = new NumericUpDown();
		label4 = new Label();
		((ISupportInitialize)numericUpDown1).BeginInit();
		((ISupportInitialize)numericUpDown2).BeginInit();
		((ISupportInitialize)numericUpDown3).BeginInit();
		SuspendLayout();
		button1.Anchor = AnchorStyles.None;
		button1.Location = new Point(105, 230);
		button1.Name = "button1";
		button1.Size = new Size(75, 23);
		button1.TabIndex = 4;
		button1.Text = "OK";
		button1.UseVisualStyleBackColor = true;
		button1.Click += button1_Click;
		label1.AutoSize = true;
		label1.Location = new Point(13, 69);
		label1.Name = "label1";
		label1.Size = new Size(26, 13);
		label1.TabIndex = 0;
		label1.Text = "Port";
		label2.AutoSize = true;
		label2.Location = new Point(13, 119);
		label2.Name = "label2";
		label2.Size = new Size(87, 13);
		label2.TabIndex = 2;
		label2.Text = "File Trans. Port";
		numericUpDown1.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
		numericUpDown1.BackColor = Color.White;
		numericUpDown1.Font = new Font("Microsoft Sans Serif", 15.75f, FontStyle.Bold);
		numericUpDown1.ForeColor = Color.Black;
		numericUpDown1.Location = new Point(16, 85);
		numericUpDown1.Maximum = new decimal(new int[] { 65535, 0, 0, 0 });
		numericUpDown1.Name = "numericUpDown1";
		numericUpDown1.Size = new Size(256, 31);
		numericUpDown1.TabIndex = 1;
		this.numericUpDown2.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
		this.numericUpDown2.BackColor = Color.White;
		this.numericUpDown2.Font = new Font("Microsoft Sans Serif", 15.75f, FontStyle.Bold);
		this.numericUpDown2.ForeColor = Color.Black;
		this.numericUpDown2.Location = new Point(16, 136);
		this.numericUpDown2.Maximum = new decimal(new int[] { 65535, 0, 0, 0 });
		this.numericUpDown2.Name = "numericUpDown2";
		this.numericUpDown2.Size = new Size(256, 31);
		this.numericUpDown2.TabIndex = 3;
		comboBox1.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
		comboBox1.BackColor = Color.White;
		comboBox1.DropDownStyle = ComboBoxStyle.DropDownList;
		comboBox1.Font = new Font("Microsoft Sans Serif", 15.75f, FontStyle.Bold);
		comboBox1.ForeColor = Color.Black;
		comboBox1.FormattingEnabled = true;
		comboBox1.Location = new Point(16, 33);
		comboBox1.Name = "comboBox1";
		comboBox1.Size = new Size(256, 33);
		comboBox1.TabIndex = 5;
		label3.AutoSize = true;
		label3.Location = new Point(13, 17);
		label3.Name = "label3";
		label3.Size = new Size(58, 13);
		label3.TabIndex = 6;
		label3.Text = "IP Address";
		relistIPs_ll.Anchor = (AnchorStyles.Top | AnchorStyles.Right);
		relistIPs_ll.Image = Resources.refresh_16_16;
		relistIPs_ll.ImageAlign = ContentAlignment.MiddleLeft;
		relistIPs_ll.LinkBehavior = LinkBehavior.HoverUnderline;
		relistIPs_ll.LinkColor = Color.DarkOliveGreen;
		relistIPs_ll.Location = new Point(178, 15);
		relistIPs_ll.Name = "relistIPs_ll";
		relistIPs_ll.Size = new Size(94, 16);
		relistIPs_ll.TabIndex = 8;
		relistIPs_ll.TabStop = true;
		relistIPs_ll.Text = "Refresh IP List";
		relistIPs_ll.TextAlign = ContentAlignment.MiddleRight;
		relistIPs_ll.LinkClicked += relistIPs_ll_LinkClicked;
		timer1.Interval = 2000;
		timer1.Tick += timer1_Tick;
		this.numericUpDown3.Anchor = (AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right);
		this.numericUpDown3.BackColor = Color.White;
		this.numericUpDown3.Font = new Font("Microsoft Sans Serif", 15.75f, FontStyle.Bold);
		this.numericUpDown3.ForeColor = Color.Black;
		this.numericUpDown3.Location = new Point(16, 187);
		this.numericUpDown3.Maximum = new decimal(new int[] { 65535, 0, 0, 0 });
		this.numericUpDown3.Name = "numericUpDown3";
		this.numericUpDown3.Size = new Size(256, 31);
		this.numericUpDown3.TabIndex = 10;
		label4.AutoSize = true;
		label4.Location = new Point(13, 170);
		label4.Name = "label4";
		label4.Size = new Size(145, 13);
		label4.TabIndex = 9;
		label4.Text = "Video Streaming Port";
		AcceptButton = button1;
		AutoScaleMode = AutoScaleMode.None;
		BackColor = Color.White;
		ClientSize = new Size(284, 263);
		Controls.Add(numericUpDown3);
		Controls.Add(label4);
		Controls.Add(relistIPs_ll);
		Controls.Add(label3);
		Controls.Add(comboBox1);
		Controls.Add(this.numericUpDown2);
        Controls.Add(numericUpDown1);
		Controls.Add(label2);
		Controls.Add(label1);
		Controls.Add(button1);
		ForeColor = Color.Black;
		FormBorderStyle = FormBorderStyle.FixedSingle;
		MaximizeBox = false;
		Name = "ConnectionMain";
		StartPosition = FormStartPosition.CenterScreen;
		Text = "Connection";
		((ISupportInitialize)numericUpDown1).EndInit();
		((ISupportInitialize)numericUpDown2).EndInit();
		((ISupportInitialize)numericUpDown3).EndInit();
		ResumeLayout(false);
		PerformLayout();
	}

	private int FillIPs()
	{
		int result;
		try
		{
			button1.Enabled = false;
			comboBox1.DataSource = null;
			// A DropDownList shows only text that matches an item, so the style is switched to
			// allow the placeholder text and restored once the list is bound.
			comboBox1.DropDownStyle = ComboBoxStyle.DropDown;
			if (!NetworkInterface.GetIsNetworkAvailable())
			{
				CoreTools.ShowInfo("This computer is not connected to network, thus no IP information can be retrieved. Please connect network and refresh.");
				result = 0;
			}
			else
			{
				comboBox1.Text = "(Refreshing...)";
				IPHostEntry hostEntry = Dns.GetHostEntry(Dns.GetHostName());
				List<string> list = new List<string>();
				// Only IPv4, non-loopback addresses are offered.
				foreach (IPAddress item in from ip in hostEntry.AddressList
					where ip.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(ip)
					select ip)
				{
					list.Add(item.ToString());
				}
				comboBox1.DataSource = list;
				comboBox1.DropDownStyle = ComboBoxStyle.DropDownList;
				if (!string.IsNullOrEmpty(Settings.Default.LastIP))
				{
					comboBox1.SelectedItem = Settings.Default.LastIP;
				}
				result = list.Count;
			}
		}
		catch (Exception e)
		{
			CoreTools.ShowError(e);
			result = 0;
		}
		finally
		{
			// Re-enabled even when the lookup throws.
			button1.Enabled = true;
		}
		return result;
	}

	public ConnectionMain()
	{
		CanRefresh = true;
		InitializeComponent();
		try
		{
			// Kept so the timer can restore the link text.
			refreshListText = relistIPs_ll.Text;
			Icon = Resources.renrovikforms;
			FillIPs();
			// Value throws if a saved port lies outside 0..65535; the catch below then shows the
			// error and exits.
			numericUpDown1.Value = Settings.Default.Port;
			numericUpDown2.Value = Settings.Default.FileTransferPort;
			numericUpDown3.Value = Settings.Default.VideoStreamPort;
		}
		catch (Exception ex)
		{
			CoreTools.ShowError(ex);
			Application.Exit();
			base.DialogResult = DialogResult.Cancel;
		}
	}

	private void button1_Click(object sender, EventArgs e)
	{
		if (comboBox1.SelectedIndex == -1)
		{
			CoreTools.ShowInfo("Please select a valid IP Address");
		}
		else
		{
			int port = (int)numericUpDown1.Value;
			int fileTransferPort = (int)numericUpDown2.Value;
			int videoStreamPort = (int)numericUpDown3.Value;
			// The three ports must be pairwise distinct before the system-wide check runs.
			if (port == fileTransferPort || port == videoStreamPort || fileTransferPort == videoStreamPort)
			{
				CoreTools.ShowInfo("You have selected ports that overlap. Please select a different set of ports.");
			}
			else
			{
				try
				{
					Dictionary<int, string> acquiredPorts = GetAcquiredPorts();
					if (!CanContinue(acquiredPorts, port))
					{
						return;
                    }
                    if (!CanContinue(acquiredPorts, fileTransferPort))
                    {
                        return;
                    }
					if (!CanContinue(acquiredPorts, videoStreamPort))
					{
						return;
					}
				}
				catch (Exception e2)
				{
					CoreTools.ShowError(e2);
				}
				Settings.Default.Port = port;
				Settings.Default.FileTransferPort = fileTransferPort;
				Settings.Default.VideoStreamPort = videoStreamPort;
				Settings.Default.LastIP = comboBox1.SelectedItem.ToString();
				Settings.Default.Save();
				base.DialogResult = DialogResult.OK;
			}
		}
	}

	private static bool CanContinue(Dictionary<int, string> ports, int checkPort)
	{
		if (ports.ContainsKey(checkPort))
		{
			CoreTools.ShowInfo(string.Format("It seems like the port {1} is already in use by {0}. Please select a different port.", ports[checkPort], checkPort));
			return false;
		}
		return true;
	}

	private static Dictionary<int, string> GetAcquiredPorts()
	{
		Dictionary<int, string> dictionary = new Dictionary<int, string>();
		foreach (TcpRow tcpRow in ManagedIpHelper.GetExtendedTcpTable(true))
		{
			try
			{
				string processName = Process.GetProcessById(tcpRow.ProcessId).ProcessName;
				// Rows whose owning process has exited or can't be opened throw here and are
				// skipped. Ports owned by "System" never count as taken.
				if (!processName.Equals("System", StringComparison.OrdinalIgnoreCase))
				{
					// If several rows share a local port, the last process name read wins.
					dictionary[tcpRow.LocalEndPoint.Port] = processName;
				}
			}
			catch (Exception)
			{
			}
		}
		return dictionary;
	}

	private void relistIPs_ll_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
	{
		if (!CanRefresh)
		{
			return;
		}
		int count = FillIPs();
		// Blocks refreshes until the 2000 ms timer fires; for example, 3 results read "Refreshed 3
		// IP addresses found."
		CanRefresh = false;
		relistIPs_ll.Text = string.Format("Refreshed {0} IP address{1} found.", count, (count > 1) ? "es" : "");
		relistIPs_ll.Image = null;
		timer1.Start();
	}

	private void timer1_Tick(object sender, EventArgs e)
	{
		timer1.Stop();
		CanRefresh = true;
		relistIPs_ll.Text = refreshListText;
		relistIPs_ll.Image = Resources.refresh_16_16;
	}

	private IContainer components;

	private Button button1;

	private Label label1;

	private Label label2;

	private NumericUpDown numericUpDown1;

    private NumericUpDown numericUpDown2;

	private ComboBox comboBox1;

	private Label label3;

	private LinkLabel relistIPs_ll;

	private Timer timer1;

	private string refreshListText;

	private bool CanRefresh;

	private NumericUpDown numericUpDown3;

	private Label label4;
}
}
