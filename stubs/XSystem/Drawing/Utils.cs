// Stand-in for the XSystem.Drawing library's Utils: loads an image without keeping its file locked.
using System.Drawing;
using System.IO;

namespace XSystem.Drawing
{
    public static class Utils
    {
        public static Bitmap LoadImage(string path)
        {
            // The decoded image is copied into a new bitmap so the file is closed on return.
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
            using (var image = Image.FromStream(stream))
            {
                return new Bitmap(image);
            }
        }
    }
}
