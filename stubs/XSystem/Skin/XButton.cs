// Stand-in for the XSystem.Skin library's XButton: a button that shows one image for each state
// (normal, hover, pressed), an image on top of it, its text and a rounded border.
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using XSystem.Drawing;

namespace XSystem.Skin
{
    public class XButton : Button
    {
        private bool hover;
        private bool pressed;

        public Color BorderColor { get; set; } = Color.Black;

        public CornersInfo CornersInfo { get; set; } = new CornersInfo(0f);

        public Image ImageNormal { get; set; }

        public Image ImageHover { get; set; }

        public Image ImagePressed { get; set; }

        // Drawn over the state image: centred without text, left of the text otherwise.
        public Image TImage { get; set; }

        public bool ShowBorder { get; set; }

        protected override void OnMouseEnter(System.EventArgs e)
        {
            this.hover = true;
            this.Invalidate();
            base.OnMouseEnter(e);
        }

        protected override void OnMouseLeave(System.EventArgs e)
        {
            this.hover = false;
            this.Invalidate();
            base.OnMouseLeave(e);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            this.pressed = e.Button == MouseButtons.Left;
            this.Invalidate();
            base.OnMouseDown(e);
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            this.pressed = false;
            this.Invalidate();
            base.OnMouseUp(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            this.OnPaintBackground(e);
            Graphics g = e.Graphics;
            g.SmoothingMode = SmoothingMode.AntiAlias;
            Image back = (this.pressed ? this.ImagePressed ?? this.ImageHover : null) ?? (this.hover ? this.ImageHover : null) ?? this.ImageNormal;
            using (GraphicsPath path = this.CornersInfo.GetPath(new RectangleF(0, 0, this.Width - 1, this.Height - 1)))
            {
                if (back != null)
                {
                    g.SetClip(path);
                    g.DrawImage(back, this.ClientRectangle);
                    g.ResetClip();
                }
                Rectangle textBounds = this.ClientRectangle;
                if (this.TImage != null)
                {
                    int x = this.Text.Length == 0 ? (this.Width - this.TImage.Width) / 2 : this.Padding.Left + 4;
                    g.DrawImage(this.TImage, x, (this.Height - this.TImage.Height) / 2, this.TImage.Width, this.TImage.Height);
                    textBounds = Rectangle.FromLTRB(x + this.TImage.Width, 0, this.Width, this.Height);
                }
                TextRenderer.DrawText(g, this.Text, this.Font, textBounds, this.Enabled ? this.ForeColor : SystemColors.GrayText, TextFormatFlags.HorizontalCenter | TextFormatFlags.VerticalCenter);
                if (this.ShowBorder)
                {
                    using (var pen = new Pen(this.BorderColor))
                    {
                        g.DrawPath(pen, path);
                    }
                }
            }
        }
    }
}
