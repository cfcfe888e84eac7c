// Stand-in for the XSystem.WinControls library's XTextBox: a plain TextBox. The skinned caret
// (CaretColor, CaretWidth) and the side image (Image, ImageMargin) are kept as settings only: a
// portable TextBox cannot restyle its caret, and the callers set no image.
using System.Drawing;
using System.Windows.Forms;

namespace XSystem.WinControls
{
    public class XTextBox : TextBox
    {
        public Color CaretColor { get; set; }

        public int CaretWidth { get; set; }

        public Image Image { get; set; }

        public Padding ImageMargin { get; set; }
    }
}
