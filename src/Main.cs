using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using RenroVik.Localization.Logger;
using RenroVik.Properties;
using XSystem.WinControls.ListViews;

namespace RenroVik
{
    /// <summary>
    /// The server's main window: runs the streaming server and shows its log.
    /// </summary>
    public class Main : Form
    {
        /// <summary>
        /// Static and shared, so any part of the program can log before or without this window.
        /// </summary>
        public static LoggingList LoggingList = new LoggingList();

        private AudioVideoHttpServer server;

        #region ' Designer-Code '

        private IContainer components;
        private Panel panel1;
        private Button users_BTN;
        private Button settings_BTN;
        private Button hide_BTN;
        private FilterListViewControl filterListViewControl1;
        private FastObjectListView log_LV;
        private OLVColumn time_col;
        private OLVColumn message_col;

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
            this.panel1 = new Panel();
            this.users_BTN = new Button();
            this.settings_BTN = new Button();
            this.hide_BTN = new Button();
            this.filterListViewControl1 = new FilterListViewControl();
            this.log_LV = new FastObjectListView();
            this.time_col = new OLVColumn();
            this.message_col = new OLVColumn();
            ((ISupportInitialize)this.log_LV).BeginInit();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            this.panel1.Controls.Add(this.hide_BTN);
            this.panel1.Controls.Add(this.settings_BTN);
            this.panel1.Controls.Add(this.users_BTN);
            this.panel1.Dock = DockStyle.Top;
            this.panel1.Location = new Point(10, 10);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(464, 25);
            this.panel1.TabIndex = 0;
            this.users_BTN.Location = new Point(0, 0);
            this.users_BTN.Name = "users_BTN";
            this.users_BTN.Size = new Size(75, 23);
            this.users_BTN.TabIndex = 0;
            this.users_BTN.Text = "Users";
            this.users_BTN.UseVisualStyleBackColor = true;
            this.users_BTN.Click += new EventHandler(this.users_BTN_Click);
            this.settings_BTN.Location = new Point(81, 0);
            this.settings_BTN.Name = "settings_BTN";
            this.settings_BTN.Size = new Size(75, 23);
            this.settings_BTN.TabIndex = 1;
            this.settings_BTN.Text = "Settings";
            this.settings_BTN.UseVisualStyleBackColor = true;
            this.settings_BTN.Click += new EventHandler(this.settings_BTN_Click);
            this.hide_BTN.Anchor = AnchorStyles.Top | AnchorStyles.Right;
            this.hide_BTN.Image = Resources.hide_16_16;
            this.hide_BTN.ImageAlign = ContentAlignment.MiddleLeft;
            this.hide_BTN.Location = new Point(389, 0);
            this.hide_BTN.Name = "hide_BTN";
            this.hide_BTN.Size = new Size(75, 23);
            this.hide_BTN.TabIndex = 2;
            this.hide_BTN.Text = "Hide";
            this.hide_BTN.TextAlign = ContentAlignment.MiddleRight;
            this.hide_BTN.UseVisualStyleBackColor = true;
            this.hide_BTN.Click += new EventHandler(this.hide_BTN_Click);
            this.filterListViewControl1.Dock = DockStyle.Top;
            this.filterListViewControl1.Location = new Point(10, 35);
            this.filterListViewControl1.Name = "filterListViewControl1";
            this.filterListViewControl1.Size = new Size(464, 58);
            this.filterListViewControl1.TabIndex = 1;
            this.log_LV.AllColumns.Add(this.time_col);
            this.log_LV.AllColumns.Add(this.message_col);
            this.log_LV.BackColor = Color.White;
            this.log_LV.Columns.AddRange(new ColumnHeader[] { this.time_col, this.message_col });
            this.log_LV.Dock = DockStyle.Fill;
            this.log_LV.ForeColor = Color.Black;
            this.log_LV.FullRowSelect = true;
            this.log_LV.Location = new Point(10, 93);
            this.log_LV.Name = "log_LV";
            this.log_LV.OwnerDraw = true;
            this.log_LV.ShowGroups = false;
            this.log_LV.Size = new Size(464, 258);
            this.log_LV.TabIndex = 2;
            this.log_LV.UseCompatibleStateImageBehavior = false;
            this.log_LV.View = View.Details;
            this.log_LV.VirtualMode = true;
            this.time_col.Text = "Time";
            this.time_col.Width = 130;
            this.message_col.FillsFreeSpace = true;
            this.message_col.Text = "Message";
            this.message_col.Width = 300;
            this.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = Color.White;
            this.ClientSize = new Size(484, 361);
            this.Controls.Add(this.log_LV);
            this.Controls.Add(this.filterListViewControl1);
            this.Controls.Add(this.panel1);
            this.ForeColor = Color.Black;
            this.Name = "Main";
            this.Padding = new Padding(10);
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "RenroVik Server";
            this.FormClosed += new FormClosedEventHandler(this.Main_FormClosed);
            this.Shown += new EventHandler(this.Main_Shown);
            ((ISupportInitialize)this.log_LV).EndInit();
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        /// <summary>
        /// Throws when the streaming server cannot start, so that the start-up reports it.
        /// </summary>
        public Main()
        {
            this.InitializeComponent();
            this.Icon = Resources.renrovikforms;
            // Both getters cast, so log_LV must hold only LogEntry objects.
            this.time_col.AspectGetter = (object obj) => ((LoggingList.LogEntry)obj).Time.ToString("G");
            this.message_col.AspectGetter = (object obj) => ((LoggingList.LogEntry)obj).Message;
            this.filterListViewControl1.ListView = this.log_LV;
            // No handle exists yet, so LoggingList_Changed ignores entries from here on and
            // Main_Shown loads them instead.
            LoggingList.Changed += new EventHandler(this.LoggingList_Changed);

            if (Utils.GetStartupType() == StartupTypes.Minimized)
                this.WindowState = FormWindowState.Minimized;

            this.server = new AudioVideoHttpServer(Settings.Default.LastIP, Settings.Default.VideoStreamPort);
            this.server.BeforeStartWritingFile += new BeforeStartWritingFileHandler(this.server_BeforeStartWritingFile);
            this.server.WritingFileCompleted += new WritingFileCompletedEventHandler(this.server_WritingFileCompleted);
            // If Start throws, the constructor throws and the start message is never logged.
            this.server.Start();
            LoggingList.AppendLog(string.Format("Streaming server started on {0}:{1}", Settings.Default.LastIP, Settings.Default.VideoStreamPort));
        }

        public void Reappear()
        {
            this.Show();
            if (this.WindowState == FormWindowState.Minimized)
                this.WindowState = FormWindowState.Normal;
            this.Activate();
        }

        private void LoggingList_Changed(object sender, EventArgs e)
        {
            // Changed may come from any thread. BeginInvoke needs a handle and must not run on a
            // disposed form.
            if (!this.IsHandleCreated || this.IsDisposed)
                return;
            // BeginInvoke does not wait, so the adding thread is not held up by the UI. The whole
            // list is reloaded each time.
            this.BeginInvoke(new MethodInvoker(() => this.log_LV.SetObjects(LoggingList.ToArray())));
        }

        private void server_BeforeStartWritingFile(object sender, BeforeStartWritingFileHandlerEventArgs e)
        {
            LoggingList.AppendLog(string.Format("Streaming {0} to {1}:{2} ({3})", e.FilePath, e.ClientIPAddress, e.ClientPort, e.RandomUniqueID));
        }

        private void server_WritingFileCompleted(object sender, WritingFileCompletedEventArgs e)
        {
            LoggingList.AppendLog(string.Format("Stream {0} {1}", e.RandomUniqueID, e.WasFinished ? "completed" : "ended before the end of the file"));
        }

        /// <summary>
        /// Entries added before the window had a handle are listed here.
        /// </summary>
        private void Main_Shown(object sender, EventArgs e)
        {
            this.log_LV.SetObjects(LoggingList.ToArray());
            // The flag is saved before the message opens, so the message appears at most once,
            // even if the program ends meanwhile.
            if (!Settings.Default.HasShownFirstTimeMessage)
            {
                Settings.Default.HasShownFirstTimeMessage = true;
                Settings.Default.Save();
                new FirstTimeMessage().ShowDialog(this);
            }
        }

        private void Main_FormClosed(object sender, FormClosedEventArgs e)
        {
            // LoggingList is static; without this the closed form stays referenced and keeps
            // receiving Changed.
            LoggingList.Changed -= new EventHandler(this.LoggingList_Changed);
            // Only closing stops the server; Hide leaves it running.
            this.server.Stop();
        }

        private void users_BTN_Click(object sender, EventArgs e)
        {
            // The accounts are read from file anew each time the editor opens.
            UserInfoDictionary userInfos = new UserInfoDictionary();
            userInfos.OpenDefaultFile();
            using (UserAccountsEditor editor = new UserAccountsEditor(userInfos))
            {
                editor.ShowDialog(this);
            }
        }

        private void settings_BTN_Click(object sender, EventArgs e)
        {
            using (SettingsDialog settings = new SettingsDialog())
            {
                settings.ShowDialog(this);
            }
        }

        private void hide_BTN_Click(object sender, EventArgs e)
        {
            this.Hide();
        }
    }
}
