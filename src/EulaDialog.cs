using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace RenroVik
{
    /// <summary>
    /// Shows the licence agreement. Accept closes with OK, Decline with Cancel.
    /// </summary>
    public class EulaDialog : Form
    {
        #region ' Designer-Code '

        private IContainer components;
        private RichTextBox richTextBox1;
        private Panel panel1;
        private Button accept_BTN;
        private Button decline_BTN;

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
            this.richTextBox1 = new RichTextBox();
            this.panel1 = new Panel();
            this.accept_BTN = new Button();
            this.decline_BTN = new Button();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            this.richTextBox1.BackColor = Color.White;
            this.richTextBox1.Dock = DockStyle.Fill;
            this.richTextBox1.Location = new Point(10, 10);
            this.richTextBox1.Name = "richTextBox1";
            this.richTextBox1.ReadOnly = true;
            this.richTextBox1.Size = new Size(524, 346);
            this.richTextBox1.TabIndex = 0;
            this.panel1.Controls.Add(this.accept_BTN);
            this.panel1.Controls.Add(this.decline_BTN);
            this.panel1.Dock = DockStyle.Bottom;
            this.panel1.Location = new Point(10, 356);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(524, 30);
            this.panel1.TabIndex = 1;
            this.accept_BTN.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.accept_BTN.DialogResult = DialogResult.OK;
            this.accept_BTN.Location = new Point(368, 5);
            this.accept_BTN.Name = "accept_BTN";
            this.accept_BTN.Size = new Size(75, 23);
            this.accept_BTN.TabIndex = 0;
            this.accept_BTN.Text = "Accept";
            this.accept_BTN.UseVisualStyleBackColor = true;
            this.decline_BTN.Anchor = AnchorStyles.Bottom | AnchorStyles.Right;
            this.decline_BTN.DialogResult = DialogResult.Cancel;
            this.decline_BTN.Location = new Point(449, 5);
            this.decline_BTN.Name = "decline_BTN";
            this.decline_BTN.Size = new Size(75, 23);
            this.decline_BTN.TabIndex = 1;
            this.decline_BTN.Text = "Decline";
            this.decline_BTN.UseVisualStyleBackColor = true;
            this.AcceptButton = this.accept_BTN;
            this.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = Color.White;
            this.CancelButton = this.decline_BTN;
            this.ClientSize = new Size(544, 396);
            this.Controls.Add(this.richTextBox1);
            this.Controls.Add(this.panel1);
            this.ForeColor = Color.Black;
            this.Name = "EulaDialog";
            this.Padding = new Padding(10);
            this.StartPosition = FormStartPosition.CenterScreen;
            this.Text = "License Agreement";
            this.panel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }

        #endregion

        /// <summary>
        /// Callers read the choice from DialogResult. Enter accepts, while Escape and the close box
        /// decline.
        /// </summary>
        public EulaDialog()
        {
            this.InitializeComponent();
            this.Icon = Properties.Resources.renrovikforms;
            // The Rtf setter throws if the resource is not valid RTF.
            this.richTextBox1.Rtf = Properties.Resources.eulartf;
        }
    }
}
