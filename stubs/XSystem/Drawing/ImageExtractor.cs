// Stand-in for the XSystem.Drawing library's ImageExtractor (the Windows shell's thumbnail
// extractor): an image file scaled into the size, null for a file that is not an image.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;

namespace XSystem.Drawing
{
    public static class ImageExtractor
    {
        public static Bitmap ExtractImage(string path, Size size, bool preserveAspectRatio)
        {
            Bitmap image;
            try
            {
                image = Utils.LoadImage(path);
            }
            catch (ArgumentException)
            {
                // GDI+ could not decode the file.
                return null;
            }
            using (image)
            {
                float ratio = Math.Min((float)size.Width / image.Width, (float)size.Height / image.Height);
                Size target = preserveAspectRatio
                    ? new Size(Math.Max(1, (int)Math.Round(image.Width * ratio)), Math.Max(1, (int)Math.Round(image.Height * ratio)))
                    : size;
                var result = new Bitmap(target.Width, target.Height);
                using (var g = Graphics.FromImage(result))
                {
                    g.InterpolationMode = InterpolationMode.HighQualityBicubic;
                    g.DrawImage(image, 0, 0, target.Width, target.Height);
                }
                return result;
            }
        }
    }
}
