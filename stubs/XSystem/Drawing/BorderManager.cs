// Stand-in for the XSystem.Drawing library's BorderManager: a component that draws a border round a
// control, on the control's parent, outside the control's padding.
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace XSystem.Drawing
{
    public enum BorderStyle
    {
        None,
        Solid
    }

    public class BorderManager : Component
    {
        private Control control;
        private Control parent;

        public Color BorderColor1 { get; set; } = Color.Black;

        public BorderStyle BorderStyle { get; set; } = BorderStyle.Solid;

        public byte BorderThickness { get; set; } = 1;

        public Padding ControlPadding { get; set; }

        // Thickness of a second frame drawn right round the control, inside ControlPadding.
        public byte InnerBorderThickness { get; set; }

        // Fills the padding round the control with the control's BackColor.
        public bool SetBackground { get; set; }

        public Control Control
        {
            get { return this.control; }
            set
            {
                if (this.control != null)
                {
                    this.control.ParentChanged -= this.OnControlChanged;
                    this.control.LocationChanged -= this.OnControlChanged;
                    this.control.SizeChanged -= this.OnControlChanged;
                    this.control.VisibleChanged -= this.OnControlChanged;
                }
                this.control = value;
                if (value != null)
                {
                    value.ParentChanged += this.OnControlChanged;
                    value.LocationChanged += this.OnControlChanged;
                    value.SizeChanged += this.OnControlChanged;
                    value.VisibleChanged += this.OnControlChanged;
                }
                this.OnControlChanged(this, EventArgs.Empty);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                this.Control = null;
            }
            base.Dispose(disposing);
        }

        private void OnControlChanged(object sender, EventArgs e)
        {
            Control newParent = this.control?.Parent;
            if (newParent != this.parent)
            {
                if (this.parent != null)
                {
                    this.parent.Paint -= this.OnParentPaint;
                    this.parent.Invalidate();
                }
                this.parent = newParent;
                if (newParent != null)
                {
                    newParent.Paint += this.OnParentPaint;
                }
            }
            this.parent?.Invalidate();
        }

        private void OnParentPaint(object sender, PaintEventArgs e)
        {
            if (this.BorderStyle == BorderStyle.None || !this.control.Visible)
            {
                return;
            }
            Rectangle bounds = this.control.Bounds;
            Padding p = this.ControlPadding;
            Rectangle padded = Rectangle.FromLTRB(bounds.Left - p.Left, bounds.Top - p.Top, bounds.Right + p.Right, bounds.Bottom + p.Bottom);
            if (this.SetBackground)
            {
                using (var brush = new SolidBrush(this.control.BackColor))
                {
                    e.Graphics.FillRectangle(brush, padded);
                }
            }
            using (var pen = new Pen(this.BorderColor1))
            {
                DrawFrame(e.Graphics, pen, bounds, this.InnerBorderThickness);
                DrawFrame(e.Graphics, pen, padded, this.BorderThickness);
            }
        }

        // Draws a frame of the given thickness just outside the rectangle.
        private static void DrawFrame(Graphics g, Pen pen, Rectangle r, int thickness)
        {
            for (int i = 1; i <= thickness; i++)
            {
                g.DrawRectangle(pen, r.X - i, r.Y - i, r.Width + 2 * i - 1, r.Height + 2 * i - 1);
            }
        }
    }
}
