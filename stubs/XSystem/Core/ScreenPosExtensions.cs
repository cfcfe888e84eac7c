// Stand-in for the XSystem.Core library's GetScreenPos extensions: screen rectangles of controls and list items.
using System.Drawing;
using System.Windows.Forms;

namespace XSystem.Core
{
    public static class ScreenPosExtensions
    {
        public static Rectangle GetScreenPos(this Control control)
        {
            // A top-level control's Bounds are already in screen coordinates.
            return control.Parent != null ? control.Parent.RectangleToScreen(control.Bounds) : control.Bounds;
        }

        public static Rectangle GetScreenPos(this ListViewItem item)
        {
            return item.ListView.RectangleToScreen(item.Bounds);
        }
    }
}
