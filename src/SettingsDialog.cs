using XSystem.WinControls;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace RenroVik
{
    
    public class SettingsDialog : Form
    {

        #region ' Designer-Code '
        
        private IContainer components;
        private CheckGroupBox checkGroupBox1;
        private EnumEditor enumEditor1;
        private CheckBox checkBox1;
        private Panel panel1;
        private Label label1;
        private GroupBox groupBox1;
        private RadioButton radioButton3;
        private RadioButton radioButton2;
        private RadioButton radioButton1;

        protected override void Dispose(bool disposing)
        {
            if(disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            checkGroupBox1 = new global::XSystem.WinControls.CheckGroupBox();
            enumEditor1 = new global::XSystem.WinControls.EnumEditor();
            panel1 = new global::System.Windows.Forms.Panel();
            checkBox1 = new global::System.Windows.Forms.CheckBox();
            label1 = new global::System.Windows.Forms.Label();
            groupBox1 = new global::System.Windows.Forms.GroupBox();
            radioButton3 = new global::System.Windows.Forms.RadioButton();
            radioButton2 = new global::System.Windows.Forms.RadioButton();
            radioButton1 = new global::System.Windows.Forms.RadioButton();
            checkGroupBox1.SuspendLayout();
            groupBox1.SuspendLayout();
            SuspendLayout();
            checkGroupBox1.Anchor = global::System.Windows.Forms.AnchorStyles.Top | global::System.Windows.Forms.AnchorStyles.Left | global::System.Windows.Forms.AnchorStyles.Right;
            checkGroupBox1.Controls.Add(enumEditor1);
            checkGroupBox1.Controls.Add(panel1);
            checkGroupBox1.Location = new global::System.Drawing.Point(12, 12);
            checkGroupBox1.Name = "checkGroupBox1";
            checkGroupBox1.Padding = new global::System.Windows.Forms.Padding(5, 3, 5, 3);
            checkGroupBox1.Size = new global::System.Drawing.Size(290, 80);
            checkGroupBox1.TabIndex = 0;
            checkGroupBox1.TabStop = false;
            checkGroupBox1.Text = "Run On Startup";
            checkGroupBox1.CheckedChanged += new global::System.EventHandler(checkGroupBox1_CheckedChanged);
            enumEditor1.AutoScroll = true;
            enumEditor1.Dock = global::System.Windows.Forms.DockStyle.Fill;
            enumEditor1.Enums = null;
            enumEditor1.EnumType = null;
            enumEditor1.EnumValue = 0;
            enumEditor1.ExcludeEnum = null;
            enumEditor1.FlowDirection = global::System.Windows.Forms.FlowDirection.TopDown;
            enumEditor1.LableFormat = "  {0}";
            enumEditor1.Location = new global::System.Drawing.Point(5, 21);
            enumEditor1.Name = "enumEditor1";
            enumEditor1.Size = new global::System.Drawing.Size(280, 56);
            enumEditor1.TabIndex = 0;
            enumEditor1.WrapContents = false;
            panel1.Dock = global::System.Windows.Forms.DockStyle.Top;
            panel1.Location = new global::System.Drawing.Point(5, 16);
            panel1.Name = "panel1";
            panel1.Size = new global::System.Drawing.Size(280, 5);
            panel1.TabIndex = 0;
            checkBox1.AutoSize = true;
            checkBox1.Location = new global::System.Drawing.Point(18, 121);
            checkBox1.Name = "checkBox1";
            checkBox1.Size = new global::System.Drawing.Size(209, 17);
            checkBox1.TabIndex = 2;
            checkBox1.Text = "Search for updates every 1st Sunday";
            checkBox1.UseVisualStyleBackColor = true;
            label1.Anchor = global::System.Windows.Forms.AnchorStyles.Top | global::System.Windows.Forms.AnchorStyles.Right;
            label1.AutoSize = true;
            label1.ForeColor = global::System.Drawing.Color.Gray;
            label1.Location = new global::System.Drawing.Point(137, 101);
            label1.Name = "label1";
            label1.Size = new global::System.Drawing.Size(160, 13);
            label1.TabIndex = 1;
            label1.Text = "* Some options need reboot";
            groupBox1.Anchor = global::System.Windows.Forms.AnchorStyles.Top | global::System.Windows.Forms.AnchorStyles.Left | global::System.Windows.Forms.AnchorStyles.Right;
            groupBox1.Controls.Add(radioButton3);
            groupBox1.Controls.Add(radioButton2);
            groupBox1.Controls.Add(radioButton1);
            groupBox1.Location = new global::System.Drawing.Point(12, 154);
            groupBox1.Name = "groupBox1";
            groupBox1.Size = new global::System.Drawing.Size(290, 91);
            groupBox1.TabIndex = 4;
            groupBox1.TabStop = false;
            groupBox1.Text = "Auto search every {0} days";
            radioButton3.AutoSize = true;
            radioButton3.Location = new global::System.Drawing.Point(6, 65);
            radioButton3.Name = "radioButton3";
            radioButton3.Size = new global::System.Drawing.Size(97, 17);
            radioButton3.TabIndex = 2;
            radioButton3.TabStop = true;
            radioButton3.Text = "Disable updates";
            radioButton3.UseVisualStyleBackColor = true;
            radioButton2.AutoSize = true;
            radioButton2.Location = new global::System.Drawing.Point(6, 42);
            radioButton2.Name = "radioButton2";
            radioButton2.Size = new global::System.Drawing.Size(158, 17);
            radioButton2.TabIndex = 1;
            radioButton2.TabStop = true;
            radioButton2.Text = "Disable updates with exit if yes";
            radioButton2.UseVisualStyleBackColor = true;
            radioButton1.AutoSize = true;
            radioButton1.Location = new global::System.Drawing.Point(6, 19);
            radioButton1.Name = "radioButton1";
            radioButton1.Size = new global::System.Drawing.Size(93, 17);
            radioButton1.TabIndex = 0;
            radioButton1.TabStop = true;
            radioButton1.Text = "Always search";
            radioButton1.UseVisualStyleBackColor = true;
            AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.None;
            BackColor = global::System.Drawing.Color.White;
            ClientSize = new global::System.Drawing.Size(314, 264);
            Controls.Add(groupBox1);
            Controls.Add(label1);
            Controls.Add(checkBox1);
            Controls.Add(checkGroupBox1);
            ForeColor = global::System.Drawing.Color.Black;
            FormBorderStyle = global::System.Windows.Forms.FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            Name = "SettingsDialog";
            StartPosition = global::System.Windows.Forms.FormStartPosition.CenterScreen;
            Text = "Settings";
            FormClosing += new global::System.Windows.Forms.FormClosingEventHandler(SettingsDialog_FormClosing);
            checkGroupBox1.ResumeLayout(false);
            checkGroupBox1.PerformLayout();
            groupBox1.ResumeLayout(false);
            groupBox1.PerformLayout();
            ResumeLayout(false);
            this.PerformLayout();
        }
        #endregion


        public SettingsDialog()
        {
            InitializeComponent();
            this.Icon = Properties.Resources.renrovikforms;

            this.enumEditor1.EnumType = typeof(StartupTypes);
            // None is excluded so only a real start mode can be picked.
            this.enumEditor1.ExcludeEnum = StartupTypes.None;

            if(GetRunsOnStartup()) {
                this.enumEditor1.Enabled = this.checkGroupBox1.Checked = true;
                // Set after Checked so the stored type is what the editor ends up showing.
                this.enumEditor1.EnumValue = Properties.Settings.Default.StartupType;
            }
            else {
                this.enumEditor1.Enabled = this.checkGroupBox1.Checked = false;
            }

            this.groupBox1.Text = this.groupBox1.Text.Replace("{0}", 4.ToString());
            this.checkBox1.Checked = Properties.Settings.Default.AutoCheckForNewVersion;

            // Any other stored result leaves no button checked, and closing then saves None.
            switch(Properties.Settings.Default.Confirm2WeekUpdateResult) {
                case DialogResult.None:
                    this.radioButton1.Checked = true;
                    break;
                case DialogResult.Yes:
                    this.radioButton2.Checked = true;
                    break;
                case DialogResult.No:
                    this.radioButton3.Checked = true;
                    break;
            }
        }

        private bool GetRunsOnStartup()
        {
            try {
                // CreateSubKey opens the key read-only, creating it if absent, and the key is closed
                // on return. Any failure is shown and the method reports false.
                using Microsoft.Win32.RegistryKey key = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(
                @"Software\Microsoft\Windows\CurrentVersion\Run", false);
                string name = System.IO.Path.GetFileNameWithoutExtension(Application.ExecutablePath);

                // Now determine whether the reg entry is already there
                object oValue = key.GetValue(name);
                if(oValue != null) {
                    // See if the value data contains everything we're expecting
                    // since if it doesn't, chances are we're not dealing with our app
                    string sValue = oValue.ToString();
                    // An entry counts only if its data equals this executable's path, ignoring
                    // case. A same-named entry pointing elsewhere, or a quoted path, reads as not
                    // running on startup.
                    if(sValue.Equals(Application.ExecutablePath, StringComparison.OrdinalIgnoreCase)) {
                        return true;
                    }
                }
            }
            catch(Exception ex) {
                XSystem.Core.CoreTools.ShowError(ex);
            }
            return false;
        }

        private void SetRunOnStartup(bool delete)
        {
            using Microsoft.Win32.RegistryKey key =
            Microsoft.Win32.Registry.LocalMachine.CreateSubKey
            (@"Software\Microsoft\Windows\CurrentVersion\Run");
            // The value name is the executable's file name without extension, so copies with the
            // same name share one entry.
            string name = System.IO.Path.GetFileNameWithoutExtension(Application.ExecutablePath);
            if(delete) {
                // DeleteValue throws when the value is missing, so it is only called for an
                // existing entry.
                if(key.GetValue(name) != null) {
                    key.DeleteValue(name);
                }
            }
            else {
                key.SetValue(name, Application.ExecutablePath);
            }
        }

        private void SettingsDialog_FormClosing(object sender, FormClosingEventArgs e)
        {
            Properties.Settings.Default.AutoCheckForNewVersion = this.checkBox1.Checked;
            try {
                DialogResult result = DialogResult.None;

                if(this.radioButton2.Checked) {
                    result = DialogResult.Yes;
                }
                else if(this.radioButton3.Checked) {
                    result = DialogResult.No;
                }
                Properties.Settings.Default.Confirm2WeekUpdateResult = result;

                // If a registry step throws, StartupType keeps its earlier value while the other
                // settings are still saved below.
                if(this.checkGroupBox1.Checked) {
                    SetRunOnStartup(false);
                    Properties.Settings.Default.StartupType = (int)this.enumEditor1.EnumValue;
                }
                else {
                    //- Remove startup
                    SetRunOnStartup(true);
                    Properties.Settings.Default.StartupType = (int)StartupTypes.None;
                }
            }
            catch(Exception ex) {
                XSystem.Core.CoreTools.ShowError(ex);
            }
            Properties.Settings.Default.Save();
        }

        private void checkGroupBox1_CheckedChanged(object sender, EventArgs e)
        {
            this.enumEditor1.Enabled = this.checkGroupBox1.Checked;
            // None is what closing stores when startup is off, so an enabled editor is moved to
            // Normal.
            if(this.enumEditor1.Enabled && this.enumEditor1.EnumValue == (int)StartupTypes.None) {
                this.enumEditor1.EnumValue = (int)StartupTypes.Normal;
            }
        }
    }
}
