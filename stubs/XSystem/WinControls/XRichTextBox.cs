// Stand-in for the XSystem.WinControls library's XRichTextBox: a panel holding a borderless
// RichTextBox that fills it (inside the panel's Padding).
using System.Windows.Forms;

namespace XSystem.WinControls
{
    public class XRichTextBox : Panel
    {
        public XRichTextBox()
        {
            this.Controls.Add(this.RichTextBox);
        }

        public RichTextBox RichTextBox { get; } = new RichTextBox { Dock = DockStyle.Fill, BorderStyle = BorderStyle.None };
    }
}
