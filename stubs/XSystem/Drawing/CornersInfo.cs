// Stand-in for the XSystem.Drawing library's CornersInfo: the radii of a shape's four corners.
using System.Drawing;
using System.Drawing.Drawing2D;

namespace XSystem.Drawing
{
    public class CornersInfo
    {
        private readonly float topLeft, topRight, bottomRight, bottomLeft;

        public CornersInfo(float radius)
            : this(radius, radius, radius, radius)
        {
        }

        public CornersInfo(float topLeft, float topRight, float bottomRight, float bottomLeft)
        {
            this.topLeft = topLeft;
            this.topRight = topRight;
            this.bottomRight = bottomRight;
            this.bottomLeft = bottomLeft;
        }

        internal GraphicsPath GetPath(RectangleF r)
        {
            var path = new GraphicsPath();
            AddCorner(path, r.Left, r.Top, this.topLeft, 180, 0, 0);
            AddCorner(path, r.Right, r.Top, this.topRight, 270, -1, 0);
            AddCorner(path, r.Right, r.Bottom, this.bottomRight, 0, -1, -1);
            AddCorner(path, r.Left, r.Bottom, this.bottomLeft, 90, 0, -1);
            path.CloseFigure();
            return path;
        }

        // (x, y) is the corner point; (dx, dy) say which way the arc's square lies from it.
        private static void AddCorner(GraphicsPath path, float x, float y, float radius, float startAngle, int dx, int dy)
        {
            if (radius <= 0)
            {
                path.AddLine(x, y, x, y);
                return;
            }
            float d = radius * 2;
            path.AddArc(x + dx * d, y + dy * d, d, d, startAngle, 90);
        }
    }
}
