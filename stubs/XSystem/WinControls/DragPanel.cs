// Stand-in for the XSystem.WinControls library's DragPanel: a handle that moves its TargetControl
// (typically its borderless form) while it is dragged with the left mouse button.
using System.Drawing;
using System.Windows.Forms;

namespace XSystem.WinControls
{
    public class DragPanel : Panel
    {
        private Point startCursor;
        private Point startLocation;

        public Control TargetControl { get; set; }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            base.OnMouseDown(e);
            this.startCursor = Cursor.Position;
            this.startLocation = this.TargetControl?.Location ?? Point.Empty;
        }

        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            if (e.Button == MouseButtons.Left && this.TargetControl != null)
            {
                Point cursor = Cursor.Position;
                this.TargetControl.Location = new Point(this.startLocation.X + cursor.X - this.startCursor.X, this.startLocation.Y + cursor.Y - this.startCursor.Y);
            }
        }
    }
}
