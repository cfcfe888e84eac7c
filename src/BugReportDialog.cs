using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using XSystem.Core;

namespace RenroVik
{
    /// <summary>
    /// Shows a bug report, and sends it to the bug-report service or saves it as XML.
    /// </summary>
    public class BugReportDialog : Form
    {
        /// <summary>
        /// The program's number at the bug-report service.
        /// </summary>
        private const int APP_ID = 1;

        /// <summary>
        /// Set once by the constructor; both the shown text and the sent report are taken from it.
        /// </summary>
        private BugInfo info;

        #region ' Designer-Code '

        private IContainer components;
        private TextBox report_TB;
        private Label label1;
        private TextBox email_TB;
        private Label label2;
        private TextBox moreInfo_TB;
        private Button send_BTN;
        private Button save_BTN;
        private Button close_BTN;
        private SaveFileDialog saveFileDialog1;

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
            this.report_TB = new TextBox();
            this.label1 = new Label();
            this.email_TB = new TextBox();
            this.label2 = new Label();
            this.moreInfo_TB = new TextBox();
            this.send_BTN = new Button();
            this.save_BTN = new Button();
            this.close_BTN = new Button();
            this.saveFileDialog1 = new SaveFileDialog();
            this.SuspendLayout();
            this.report_TB.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.report_TB.BackColor = Color.White;
            this.report_TB.Location = new Point(12, 12);
            this.report_TB.Multiline = true;
            this.report_TB.Name = "report_TB";
            this.report_TB.ReadOnly = true;
            this.report_TB.ScrollBars = ScrollBars.Both;
            this.report_TB.Size = new Size(460, 170);
            this.report_TB.TabIndex = 0;
            this.report_TB.WordWrap = false;
            this.label1.AutoSize = true;
            this.label1.Location = new Point(12, 192);
            this.label1.Name = "label1";
            this.label1.Size = new Size(35, 13);
            this.label1.TabIndex = 1;
            this.label1.Text = "E-mail";
            this.email_TB.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.email_TB.Location = new Point(12, 208);
            this.email_TB.Name = "email_TB";
            this.email_TB.Size = new Size(460, 20);
            this.email_TB.TabIndex = 2;
            this.label2.AutoSize = true;
            this.label2.Location = new Point(12, 236);
            this.label2.Name = "label2";
            this.label2.Size = new Size(200, 13);
            this.label2.TabIndex = 3;
            this.label2.Text = "What were you doing when it happened?";
            this.moreInfo_TB.Anchor = AnchorStyles.Top | AnchorStyles.Left | AnchorStyles.Right;
            this.moreInfo_TB.Location = new Point(12, 252);
            this.moreInfo_TB.Multiline = true;
            this.moreInfo_TB.Name = "moreInfo_TB";
            this.moreInfo_TB.ScrollBars = ScrollBars.Vertical;
            this.moreInfo_TB.Size = new Size(460, 70);
            this.moreInfo_TB.TabIndex = 4;
            this.send_BTN.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.send_BTN.Location = new Point(235, 332);
            this.send_BTN.Name = "send_BTN";
            this.send_BTN.Size = new Size(75, 23);
            this.send_BTN.TabIndex = 5;
            this.send_BTN.Text = "Send";
            this.send_BTN.UseVisualStyleBackColor = true;
            this.send_BTN.Click += new EventHandler(this.send_BTN_Click);
            this.save_BTN.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.save_BTN.Location = new Point(316, 332);
            this.save_BTN.Name = "save_BTN";
            this.save_BTN.Size = new Size(75, 23);
            this.save_BTN.TabIndex = 6;
            this.save_BTN.Text = "Save...";
            this.save_BTN.UseVisualStyleBackColor = true;
            this.save_BTN.Click += new EventHandler(this.save_BTN_Click);
            this.close_BTN.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.close_BTN.DialogResult = DialogResult.Cancel;
            this.close_BTN.Location = new Point(397, 332);
            this.close_BTN.Name = "close_BTN";
            this.close_BTN.Size = new Size(75, 23);
            this.close_BTN.TabIndex = 7;
            this.close_BTN.Text = "Close";
            this.close_BTN.UseVisualStyleBackColor = true;
            this.saveFileDialog1.DefaultExt = "xml";
            this.saveFileDialog1.FileName = "BugReport.xml";
            this.saveFileDialog1.Filter = "XML files (*.xml)|*.xml";
            this.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = Color.White;
            this.CancelButton = this.close_BTN;
            this.ClientSize = new Size(484, 365);
            this.Controls.Add(this.close_BTN);
            this.Controls.Add(this.save_BTN);
            this.Controls.Add(this.send_BTN);
            this.Controls.Add(this.moreInfo_TB);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.email_TB);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.report_TB);
            this.ForeColor = Color.Black;
            this.FormBorderStyle = FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.Name = "BugReportDialog";
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "Bug Report";
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        public BugReportDialog(Icon icon, BugInfo info)
        {
            this.InitializeComponent();
            this.Icon = icon;
            this.info = info;
            // A multiline TextBox breaks lines only at "\r\n". The order is name and version,
            // system, .NET, time, developer message, a blank line, then the exception details.
            this.report_TB.Text = string.Format(
                "{0} {1}\r\nOperating system: {2}\r\n.NET: {3}\r\nOccured at: {4}\r\n{5}\r\n\r\n{6}",
                info.ApplicationName, info.ApplicationVersion, info.OperatingSystem, info.EnvironmentVersion,
                info.OccuredAtLocalDate, info.DeveloperMessage, info.ExceptionDetails);
        }

        private void send_BTN_Click(object sender, EventArgs e)
        {
            try
            {
                // The e-mail and extra text are read when Send is clicked, so edits made up to
                // then are sent. Any failure is shown and the dialog stays open, so the report can
                // still be saved.
                string result = new localhost.BugReport9866().Reportnet(
                    APP_ID, this.info.OperatingSystem, this.info.ApplicationVersion,
                    this.info.OccuredAtLocalDate, this.info.OccuredAtUtcDate, this.info.ExceptionDetails,
                    this.info.EnvironmentVersion, this.info.DeveloperMessage, this.email_TB.Text, this.moreInfo_TB.Text);
                CoreTools.ShowInfo(result);
            }
            catch (Exception ex)
            {
                CoreTools.ShowError(ex);
            }
        }

        private void save_BTN_Click(object sender, EventArgs e)
        {
            if (this.saveFileDialog1.ShowDialog(this) == DialogResult.OK)
                this.info.SaveToFile(this.saveFileDialog1.FileName);
        }
    }
}
