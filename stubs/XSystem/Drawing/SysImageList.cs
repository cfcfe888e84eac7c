// Stand-in for the Windows shell's system image lists (XSystem.Drawing.SysImageList): one icon for
// folders and one for files, drawn at the list's size. The item pointer is the "PIDL" made by
// XSystem.IO.FileSystemInfoEx.PathToPIDL: a GCHandle on the item's full path.
using System;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;

namespace XSystem.Drawing
{
    public enum SysImageListSize
    {
        smallIcons,
        largeIcons,
        extraLargeIcons,
        jumbo
    }

    public class SysImageList
    {
        private const int FolderIndex = 0;
        private const int FileIndex = 1;
        private static readonly int[] Sizes = { 16, 32, 48, 256 };
        private readonly int size;

        public SysImageList(SysImageListSize size)
        {
            this.size = Sizes[(int)size];
        }

        // There are no overlays (shortcut arrows, shares) here, so fAddOverlay changes nothing.
        public int IconIndex(IntPtr ptr, bool fAddOverlay)
        {
            string path = GCHandle.FromIntPtr(ptr).Target as string;
            return path != null && Directory.Exists(path) ? FolderIndex : FileIndex;
        }

        public Icon Icon(int index)
        {
            if (index != FolderIndex && index != FileIndex)
            {
                throw new ArgumentOutOfRangeException(nameof(index));
            }
            float s = this.size;
            using (var bitmap = new Bitmap(this.size, this.size))
            {
                using (var g = Graphics.FromImage(bitmap))
                using (var pen = new Pen(Color.FromArgb(96, 96, 96), Math.Max(1, s / 16)))
                {
                    if (index == FolderIndex)
                    {
                        // A manila folder: a tab above a wide body.
                        using (var brush = new SolidBrush(Color.FromArgb(230, 190, 90)))
                        {
                            g.FillRectangle(brush, s * 0.06f, s * 0.16f, s * 0.38f, s * 0.16f);
                            g.FillRectangle(brush, s * 0.06f, s * 0.26f, s * 0.88f, s * 0.6f);
                        }
                        g.DrawRectangle(pen, s * 0.06f, s * 0.26f, s * 0.88f, s * 0.6f);
                    }
                    else
                    {
                        // A white page with its top-right corner folded.
                        PointF[] page = { new PointF(s * 0.2f, s * 0.06f), new PointF(s * 0.6f, s * 0.06f), new PointF(s * 0.8f, s * 0.26f), new PointF(s * 0.8f, s * 0.94f), new PointF(s * 0.2f, s * 0.94f) };
                        g.FillPolygon(Brushes.White, page);
                        g.DrawPolygon(pen, page);
                        g.DrawLines(pen, new[] { page[1], new PointF(s * 0.6f, s * 0.26f), page[2] });
                    }
                }
                return System.Drawing.Icon.FromHandle(bitmap.GetHicon());
            }
        }
    }
}
