/*
 * Shows a rich-text note from the resources in a read-only, word-wrapped box; the OK button is
 * also the form's cancel button, so Escape closes it too.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace RenroVik
{
    public partial class FirstTimeMessage : Form
    {
        public FirstTimeMessage()
        {
            InitializeComponent();
            this.Icon = Properties.Resources.renrovikforms;
            xRichTextBox1.RichTextBox.WordWrap = true;
            xRichTextBox1.RichTextBox.ReadOnly = true;
            xRichTextBox1.RichTextBox.Rtf = Properties.Resources.FirstTimeNote;
        }

        private void button1_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
