using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Text;
using ICSharpCode.SharpZipLib.Zip;
using XSystem.IO;
using Xunit;

namespace RenroVik.Tests
{
    public class UtilsTests : IDisposable
    {
        private readonly string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

        public UtilsTests()
        {
            Directory.CreateDirectory(this.dir);
        }

        public void Dispose()
        {
            Directory.Delete(this.dir, true);
        }

        private string NewFile(string name, string text = "x")
        {
            string path = Path.Combine(this.dir, name);
            File.WriteAllText(path, text);
            return path;
        }

        private string NewImage(string name, int width, int height, ImageFormat format)
        {
            string path = Path.Combine(this.dir, name);
            using (Bitmap bitmap = new Bitmap(width, height))
                bitmap.Save(path, format);
            return path;
        }

        [Fact]
        public void IconsComeAtEachSizeCachedByExtensionForFilesAndByPathForFolders()
        {
            // A random extension keeps icons cached by other tests from answering here.
            string ext = "." + Guid.NewGuid().ToString("N").Substring(0, 6);
            FileInfo file = new FileInfo(this.NewFile("a" + ext));
            FileSystemInfoEx folder = new FileSystemInfoEx(Directory.CreateDirectory(Path.Combine(this.dir, "f1")).FullName);
            foreach (IconsSizes size in new[] { IconsSizes.Smallest, IconsSizes.Small, IconsSizes.Normal, IconsSizes.Large })
                foreach (FileSystemInfo item in new FileSystemInfo[] { file, folder })
                    Assert.Equal(new Size((int)size, (int)size), Utils.GetBitmap(item, size, false).Size);

            Bitmap fileIcon = Utils.GetBitmap(file, IconsSizes.Normal, false);
            // Files with the same extension share one cached bitmap.
            Assert.Same(fileIcon, Utils.GetBitmap(new FileInfo(this.NewFile("b" + ext)), IconsSizes.Normal, false));
            Bitmap folderIcon = Utils.GetBitmap(folder, IconsSizes.Normal, false);
            // Folders are cached by path, so a second folder gets its own bitmap.
            Assert.NotSame(folderIcon, Utils.GetBitmap(Directory.CreateDirectory(Path.Combine(this.dir, "f2")), IconsSizes.Normal, false));
            // Refresh replaces the cached entry, and later calls return the new one.
            Bitmap refreshed = Utils.GetBitmap(folder, IconsSizes.Normal, true);
            Assert.NotSame(folderIcon, refreshed);
            Assert.Same(refreshed, Utils.GetBitmap(folder, IconsSizes.Normal, false));
            // A missing folder gives null rather than an exception.
            Assert.Null(Utils.GetBitmap(new DirectoryInfo(Path.Combine(this.dir, "missing")), IconsSizes.Normal, false));
        }

        [Fact]
        public void ThumbnailsFitTheBoxAndDimensionsAreZeroForNonImages()
        {
            string large = this.NewImage("large.jpg", 400, 200, ImageFormat.Jpeg);
            // Held open for reading, as while the streaming server sends it.
            using (File.Open(large, FileMode.Open, FileAccess.Read, FileShare.Read))
                Assert.Equal(new Size(32, 16), Utils.GetThumbnail(large, IconsSizes.Default).Size);
            // An image smaller than the box is not enlarged: 20×10 stays 20×10.
            Assert.Equal(new Size(20, 10), Utils.GetThumbnail(this.NewImage("small.jpg", 20, 10, ImageFormat.Jpeg), IconsSizes.Normal).Size);
            Assert.Equal(new Size(48, 24), Utils.GetThumbnail(this.NewImage("wide.png", 400, 200, ImageFormat.Png), IconsSizes.Large).Size);
            string text = this.NewFile("notes.txt", "not an image");
            Assert.Null(Utils.GetThumbnail(text, IconsSizes.Normal));

            Assert.Equal(new Size(400, 200), Utils.GetImageDimension(large));
            // A file that is not an image gives Size.Empty.
            Assert.Equal(Size.Empty, Utils.GetImageDimension(text));
        }

        [Fact]
        public void UnzipWritesOnlyTheEntriesInsideTheTarget()
        {
            string zip = Path.Combine(this.dir, "a.zip");
            using (ZipOutputStream stream = new ZipOutputStream(File.Create(zip)))
                foreach (string name in new[] { "good.txt", "sub/inner.txt", "../evil.txt", "../out-x/sibling.txt" })
                {
                    stream.PutNextEntry(new ZipEntry(name));
                    byte[] data = Encoding.UTF8.GetBytes("data of " + name);
                    stream.Write(data, 0, data.Length);
                }

            string target = Path.Combine(this.dir, "out");
            Utils.Unzip(zip, target);
            Assert.Equal("data of good.txt", File.ReadAllText(Path.Combine(target, "good.txt")));
            Assert.Equal("data of sub/inner.txt", File.ReadAllText(Path.Combine(target, "sub", "inner.txt")));
            // Nothing is written beside the target folder.
            Assert.Equal(new[] { "a.zip", "out" }, Directory.GetFileSystemEntries(this.dir).Select(Path.GetFileName).OrderBy(n => n));
        }

        [Fact]
        public void FreeNamesAreNumberedFromTwoAndReserved()
        {
            FileInfo original = new FileInfo(this.NewFile("name.ext"));
            // Three concurrent calls must get three different names numbered from 2, each reserved
            // by creating the file.
            string[] names = Enumerable.Range(0, 3).AsParallel().WithDegreeOfParallelism(3)
                .Select(i => Utils.FindPathWithANotExistsName(original).Name).OrderBy(n => n).ToArray();
            Assert.Equal(new[] { "name (2).ext", "name (3).ext", "name (4).ext" }, names);
            Assert.All(names, n => Assert.True(File.Exists(Path.Combine(this.dir, n))));
            // With these arguments the suffix is a number of at least ten digits.
            Assert.Matches(@"^name \(\d{10,}\)\.ext$", Utils.FindPathWithANotExistsName(original, 4, false).Name);
            // No reservation is left behind once the calls return.
            Assert.Empty(Utils.SEARCHING_FULL_PATHS);
        }

        [Fact]
        public void MediaKindsAreToldApartByTheWholeExtension()
        {
            // Extensions match regardless of case.
            Assert.True(Utils.IsImage("/p/Photo.JPG") && Utils.IsVideo("clip.mkv") && Utils.IsAudio("song.mp3") && Utils.IsSubtitle("film.srt"));
            Assert.False(Utils.IsImage("clip.mp4") || Utils.IsVideo("song.mp3") || Utils.IsAudio("film.srt") || Utils.IsSubtitle("photo.png"));
            // Only a whole extension counts. A partial one or a bare name without a dot does not.
            Assert.False(Utils.IsVideo("x.mp") || Utils.IsVideo("x.p4") || Utils.IsImage("png"));
            Assert.True(new[] { "a.png", "a.avi", "a.wav", "a.sub" }.All(Utils.CanStream));
            // CanStream accepts every image, video, audio and subtitle kind, and nothing else.
            Assert.False(Utils.CanStream("setup.exe") || Utils.CanStream("mp4"));
        }

        [Fact]
        public void WindowsOnlyCallsEndInNullWithoutCrashing()
        {
            string file = this.NewFile("doc.txt");
            // These calls return null for such input instead of throwing.
            Assert.Null(Utils.GetProgramInfo(file));
            Assert.Null(Utils.GetShortcutTargetFile(file));
            Assert.Null(Utils.GetDriveMeter(10, 100));
        }
    }
}
