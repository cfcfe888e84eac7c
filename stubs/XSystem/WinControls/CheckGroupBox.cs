// Stand-in for the XSystem.WinControls library's CheckGroupBox: a group box whose caption is a
// check box showing the group's Text.
using System;
using System.Drawing;
using System.Windows.Forms;

namespace XSystem.WinControls
{
    public class CheckGroupBox : GroupBox
    {
        private readonly CheckBox checkBox = new CheckBox { AutoSize = true, Location = new Point(6, 0) };

        public CheckGroupBox()
        {
            this.checkBox.CheckedChanged += (sender, e) => this.CheckedChanged?.Invoke(this, e);
            this.Controls.Add(this.checkBox);
        }

        public event EventHandler CheckedChanged;

        public bool Checked
        {
            get { return this.checkBox.Checked; }
            set { this.checkBox.Checked = value; }
        }

        // The group box draws no caption of its own: the check box, over its top line, shows it.
        public override string Text
        {
            get { return this.checkBox.Text; }
            set { this.checkBox.Text = value; }
        }
    }
}
