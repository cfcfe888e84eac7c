/*
 * Gives the program's file views their Windows shell helpers: cached OS version checks,
 * file-association lookup, thumbnails and shell icons at several sizes, a drive-usage bar,
 * extension classification, zip extraction, shortcut target lookup and finding an unused "name
 * (n)" file path. The static constructor sets ProgressVisualStyleRenderer once, and GetDriveMeter
 * returns null whenever it stayed null. Icon requests go from GetBitmap to a per-size cache from
 * GetDictionary and then to a SysImageList lookup chosen by size, with IconToBitmap rescaling and
 * falling back to a 48-pixel crop when the scaled image looks empty. FindPathWithANotExistsName
 * shares a per-directory holder map, so concurrent searches in one folder take turns.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Drawing.Imaging;
using XSystem.Drawing;
using System.Windows.Forms.VisualStyles;
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using XSystem.Core;
using XSystem.Skin;
using RenroVik.Localization.Logger;
using System.Text;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using ICSharpCode.SharpZipLib.Zip;
using System.Threading;
using BorderStyle = System.Windows.Forms.BorderStyle;

namespace RenroVik
{
    public static partial class Utils
    {
        

        public static Icon[] notifyingServerRunningIcons = new Icon[] { Properties.Resources._1, Properties.Resources._2, Properties.Resources._3, Properties.Resources._4 };
        /// <summary>
        /// Stays null unless the static constructor finds progress-bar visual styles on Vista or
        /// later; GetDriveMeter checks it before drawing anything.
        /// </summary>
        public static VisualStyleRenderer ProgressVisualStyleRenderer = null;

        /// <summary>
        /// SetThreadExecutionState flags: ES_CONTINUOUS keeps a state in force until the next call,
        /// and ES_SYSTEM_REQUIRED keeps the system from sleeping.
        /// </summary>
        public const uint ES_CONTINUOUS = 0x80000000;
        public const uint ES_SYSTEM_REQUIRED = 0x00000001;
        [DllImport("kernel32.dll")]
        public static extern uint SetThreadExecutionState(uint esFlags);

        /// <summary>
        /// SHGetFolderPath writes a special folder path, chosen by nFolder, into lpszPath, so the
        /// caller must give a StringBuilder with room for MAX_PATH characters.
        /// </summary>
        [DllImport("shfolder.dll", EntryPoint = "SHGetFolderPath", CharSet = CharSet.Auto)]
        internal static extern int SHGetFolderPath(IntPtr hwndOwner, int nFolder, IntPtr hToken, int dwFlags, System.Text.StringBuilder lpszPath);

        /// <summary>
        /// Lazily filled results of the version checks; null means not computed yet.
        /// </summary>
        static bool? isWinVistaOrHigher;
        static bool? isWinXPOrHigher;

        static Utils()
        {

            // All three checks are needed: IsSupported is false when visual styles are off, and
            // the VisualStyleRenderer constructor throws if the element is not defined.
            if (VisualStyleRenderer.IsSupported && IsWinVistaOrHigher() && VisualStyleRenderer.IsElementDefined(VisualStyleElement.ProgressBar.Bar.Normal))
            {
                ProgressVisualStyleRenderer = new VisualStyleRenderer(VisualStyleElement.ProgressBar.Bar.Normal);
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsWinVistaOrHigher()
        {
            if (!isWinVistaOrHigher.HasValue)
            {
                OperatingSystem OS = System.Environment.OSVersion;
                // Major version 6 or above counts, so Windows 7 (6.1) gives true; platforms other
                // than Win32NT give false.
                isWinVistaOrHigher = (OS.Platform == PlatformID.Win32NT) && (OS.Version.Major >= 6);
            }
            return isWinVistaOrHigher.Value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static bool IsWinXPOrHigher()
        {
            if (!isWinXPOrHigher.HasValue)
            {
                OperatingSystem OS = System.Environment.OSVersion;
                // The minor number matters only for major 5: Windows 2000 (5.0) gives false, XP
                // (5.1) gives true, and every 6.x gives true.
                isWinXPOrHigher = (OS.Platform == PlatformID.Win32NT) && ((OS.Version.Major > 5) || ((OS.Version.Major == 5) && (OS.Version.Minor >= 1)));
            }
            return isWinXPOrHigher.Value;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        [DllImport("shell32.dll", EntryPoint = "FindExecutable")]
        static extern long FindExecutable(string lpFile, string lpDirectory, System.Text.StringBuilder lpResult);

        [MethodImpl(MethodImplOptions.NoInlining)]
        static string FindExecutable(string path)
        {
            // The shell writes the associated executable's path into this 1024-character buffer.
            System.Text.StringBuilder sb = new System.Text.StringBuilder(1024);
            long retVal = 0;
            try
            {
                retVal = FindExecutable(path, string.Empty, sb);
            }
            catch (TypeLoadException)
            {
                // Without shell32 (not Windows) the call cannot be made: retVal stays 0, an error
                // code.
            }
            if (retVal < 32)//it's an error code
                return string.Empty;
            // On success the buffer holds the full path of the program associated with the file.
            return sb.ToString();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static ProgramInfo GetProgramInfo(string filePath)
        {
            // Both an error and a missing association give an empty string, so null from this
            // method means no program is known for the file.
            string pgmPath = FindExecutable(filePath);
            if (!string.IsNullOrEmpty(pgmPath))
            {
                ProgramInfo pgmInfo = new ProgramInfo();
                pgmInfo.Name = Path.GetFileNameWithoutExtension(pgmPath);
                // This is the icon of the associated program, not of the document.
                pgmInfo.Icon = Icon.ExtractAssociatedIcon(pgmPath);
                return pgmInfo;
            }
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static StartupTypes GetStartupType()
        {
            // The setting is stored as an integer and cast with no check, so a number outside
            // StartupTypes comes back as an unnamed enum value instead of an error.
            return (StartupTypes)Properties.Settings.Default.StartupType;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Bitmap GetThumbnail(string filePath, IconsSizes size)
        {
            // The enum's numeric value is used as the box edge in pixels; Default borrows Normal's
            // value.
            int edge = (int)IconsSizes.Normal;
            if (size != IconsSizes.Default)
                edge = (short)size;

            // Only an extension that is exactly "jpg" after the dot is trimmed takes the decode
            // path; ".JPG" or ".jpeg" go to ImageExtractor instead.
            string ext = Path.GetExtension(filePath).Trim('.');
            if (ext == "jpg")
            {
                // The stream is closed in finally even when decoding throws; each return inside
                // the using block has already built its Bitmap before the image and stream are
                // released.
                FileStream fs = null;
                try
                {
                    fs = new FileStream(filePath, FileMode.Open, FileAccess.Read);
                    using (var img = (Bitmap)Image.FromStream(fs))
                    {
                        // Images already within the bounds are returned unscaled. Larger ones are
                        // scaled to fit inside the box, keeping their aspect ratio. Either way the
                        // result is a copy that no longer needs the stream.
                        if (img.Width <= edge && img.Height <= edge)
                            return new Bitmap(img);

                        return ResizeImage(img, new Size(edge, edge));
                    }
                }
                finally
                {
                    if (fs != null)
                        fs.Close();
                }
            }
            else
                return ImageExtractor.ExtractImage(filePath, new Size(edge, edge), preserveAspectRatio: true);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static Bitmap ResizeImage(Image imgToResize, Size size)
        {
            int sourceWidth = imgToResize.Width;
            int sourceHeight = imgToResize.Height;

            float ratio = 0;
            float nPercentW = 0;
            float nPercentH = 0;

            // The smaller of the two ratios is used so that the result fits both limits: 800x600
            // into 96x96 gives 0.12 and 0.16, so the ratio is 0.12 and the result is 96x72.
            nPercentW = ((float)size.Width / (float)sourceWidth);
            nPercentH = ((float)size.Height / (float)sourceHeight);

            if (nPercentH < nPercentW)
                ratio = nPercentH;
            else
                ratio = nPercentW;

            // The casts truncate toward zero, so a dimension can come out one pixel under the
            // exact scaled size.
            int destWidth = (int)(sourceWidth * ratio);
            int destHeight = (int)(sourceHeight * ratio);

            Bitmap result = new Bitmap(destWidth, destHeight);
            using (Graphics g = Graphics.FromImage(result))
            {
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.High;
                g.DrawImage(imgToResize, 0, 0, destWidth, destHeight);
            }
            return result;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static LimitedDictionary<string, Bitmap> GetDictionary(IconsSizes iconSize)
        {
            // The lock makes concurrent callers for one size get the same dictionary; the first
            // request for a size creates it with capacity MAX_COUNT.
            lock (CachedIcons)
            {
                if (CachedIcons.TryGetValue(iconSize, out var dict))
                    return dict;
                CachedIcons[iconSize] = new LimitedDictionary<string, Bitmap>(MAX_COUNT);
                return CachedIcons[iconSize];
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static Bitmap GetBitmap(LimitedDictionary<string, Bitmap> dictionary, string key)
        {
            // On a miss TryGetValue leaves bitmap null, and the caller reads that as "not cached".
            dictionary.TryGetValue(key, out var bitmap);
            return bitmap;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static string GetBitmapKey(FileSystemInfo fs)
        {
            // Directories are keyed by full path, so each folder gets its own entry; files are
            // keyed by extension, so "C:\a\x.txt" and "D:\y.txt" share the ".txt" bitmap.
            bool isDir = (fs.Attributes & FileAttributes.Directory) == FileAttributes.Directory;
            if (isDir)
                return fs.FullName;
            return fs.Extension;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static string GetBitmapKeyEx(XSystem.IO.FileSystemInfoEx fs)
        {
            bool isDir = (fs.Attributes & FileAttributes.Directory) == FileAttributes.Directory;
            if (isDir)
                return fs.FullName;
            return fs.Extension;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Bitmap GetBitmap(FileSystemInfo fileSysteminfo, IconsSizes iconSize, bool isRefresh, bool canSaveInCache = true)
        {
            // An XSystem.IO info object supplies its own PIDL; a plain FileSystemInfo has its path
            // turned into one further down.
            var fileSysInfoEx = fileSysteminfo as XSystem.IO.FileSystemInfoEx;

            Bitmap bitmap = null;

            // Cache lookup, icon loading and the cache write all happen under one lock, so icon
            // loads from different threads run one at a time.
            lock (lockable)
            {
                var dictionary = GetDictionary(iconSize);
                var key = fileSysInfoEx != null ? GetBitmapKeyEx(fileSysInfoEx) : GetBitmapKey(fileSysteminfo);
                string path = fileSysInfoEx != null ? fileSysInfoEx.FullName : fileSysteminfo.FullName;

                // isRefresh skips the cache read so the icon is loaded again; the new bitmap is
                // still stored under the same key when caching is allowed.
                if (!isRefresh)
                    bitmap = GetBitmap(dictionary, key);

                if (bitmap == null)
                {
                    var pidl = fileSysInfoEx != null ? fileSysInfoEx.PIDL : XSystem.IO.FileSystemInfoEx.PathToPIDL(path);
                    // Without a PIDL the shell cannot resolve the path, and null is returned
                    // before the cache is touched.
                    if (pidl == null)
                        return null;

                    IntPtr ptr = pidl.Ptr;

                    // Smallest uses the small list unscaled, Small scales the large icon to 24,
                    // and Normal uses the large list as it is. Before Vista every bigger size
                    // falls back to the extra-large list; from Vista on, Large uses that list and
                    // Larger, ExtraLarge and Largest scale the jumbo icon to 64, 96 and 128. Any
                    // other value returns null without caching.
                    if (iconSize == IconsSizes.Smallest)
                        bitmap = GetSmallIcon(ptr).ToBitmap();
                    else if (iconSize == IconsSizes.Small)
                        bitmap = IconToBitmap(GetLargeIcon(ptr), new Size(24, 24));
                    else if (iconSize == IconsSizes.Normal)
                        bitmap = GetLargeIcon(ptr).ToBitmap();
                    else if (!IsWinVistaOrHigher() || iconSize == IconsSizes.Large)
                        bitmap = GetExtraLargeIcon(ptr).ToBitmap();
                    else if (iconSize == IconsSizes.Larger)
                        bitmap = IconToBitmap(GetJumboIcon(ptr), new Size(64, 64));
                    else if (iconSize == IconsSizes.ExtraLarge)
                        bitmap = IconToBitmap(GetJumboIcon(ptr), new Size(96, 96));
                    else if (iconSize == IconsSizes.Largest)
                        bitmap = IconToBitmap(GetJumboIcon(ptr), new Size(128, 128));
                    else
                        return null;
                }

                // Passing false lets a caller get a bitmap without storing it.
                if (canSaveInCache)
                    dictionary.Add(key, bitmap);
            }

            return bitmap;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static Bitmap IconToBitmap(Icon ic, Size sz)
        {
            // A null icon throws here rather than producing a blank bitmap.
            if (ic == null)
                throw new NullReferenceException("Icon");

            // The icon is drawn on a cleared, transparent canvas of the requested size, so any
            // area it does not cover stays fully transparent.
            Bitmap bm = new Bitmap(sz.Width, sz.Height);
            using (var g = Graphics.FromImage(bm))
            {
                g.Clear(Color.Transparent);
                g.DrawIcon(ic, new Rectangle(0, 0, sz.Width, sz.Height));
            }

            // Only sizes above 48 (64, 96 and 128 here) are checked. If the center pixel and a
            // point three quarters across and down are both fully transparent, the scaled image
            // counts as empty and the icon's own top-left 48x48 area is used instead; at 96x96 the
            // probes are (48,48) and (72,72).
            if (bm.Height > 48)
            {
                var center = new Point(bm.Width / 2, bm.Height / 2);

                // Because of &&, ConfirmBlankness runs only after the center pixel has already
                // matched BLANK_COLOR.
                if (bm.GetPixel(center.X, center.Y) == BLANK_COLOR && ConfirmBlankness(bm, center))
                    bm = CropImage(ic.ToBitmap(), new Size(48, 48));
            }

            return bm;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static bool ConfirmBlankness(Bitmap bitmap, Point center)
        {
            // Probes at 1.5 times the center coordinates, which is three quarters of the way along
            // each axis.
            if (bitmap.GetPixel(center.X + center.X / 2, center.Y + center.Y / 2) != BLANK_COLOR)
                return false;
            return true;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static Bitmap CropImage(Bitmap source, Size size)
        {
            // The source and destination rectangles are equal, so pixels are copied unscaled from
            // the source's top-left corner; any part of size beyond the source stays transparent.
            Bitmap bmp = new Bitmap(size.Width, size.Height);
            Rectangle rect = new Rectangle(0, 0, size.Width, size.Height);

            using (Graphics g = Graphics.FromImage(bmp))
            {
                g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.High;
                g.DrawImage(source, rect, rect, GraphicsUnit.Pixel);
            }
            return bmp;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static Icon GetSmallIcon(IntPtr ptr)
        {
            // Each call makes a new SysImageList for the requested size, looks up the item's index
            // by its PIDL and extracts that entry as an Icon; the three methods below differ only
            // in the list size.
            var sli = new SysImageList(SysImageListSize.smallIcons);
            return sli.Icon(sli.IconIndex(ptr: ptr, fAddOverlay: true));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static Icon GetLargeIcon(IntPtr ptr)
        {
            var sli = new SysImageList(SysImageListSize.largeIcons);
            return sli.Icon(sli.IconIndex(ptr: ptr, fAddOverlay: true));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static Icon GetExtraLargeIcon(IntPtr ptr)
        {
            var sli = new SysImageList(SysImageListSize.extraLargeIcons);
            return sli.Icon(sli.IconIndex(ptr: ptr, fAddOverlay: true));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static Icon GetJumboIcon(IntPtr ptr)
        {
            var sli = new SysImageList(SysImageListSize.jumbo);
            return sli.Icon(sli.IconIndex(ptr: ptr, fAddOverlay: true));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static Bitmap GetDriveMeter(long freeSpace, long totalSpace)
        {
            // With no renderer there is no meter, and callers get null.
            if (Utils.ProgressVisualStyleRenderer == null)
                return null;

            try
            {
                // The fill uses state 4 normally and state 2 when under 9.5 percent is free: 5 GB
                // free of 100 GB is 5 percent, giving 2, while 20 GB gives 4.
                int colorID = 4;
                // This is the free share in percent; a totalSpace of 0 gives 0.
                float percentage = GetPercentage(freeSpace, totalSpace);
                if (percentage < 9.5F)
                    colorID = 2;

                return RenderProgressImage(percentage, colorID);
            }
            catch (Exception ex)
            {
                // Any failure while drawing is logged and treated the same as having no meter.
                Main.LoggingList.AppendLogAndSet(ex);
                return null;
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static Bitmap RenderProgressImage(float percentage, int colorID)
        {
            // The meter is always a fixed 156x13 image.
            var bmp = new Bitmap(156, 13);

            // The panel is never shown: DrawToBitmap below raises its Paint handler with a
            // Graphics that draws into bmp.
            Panel panel = new Panel { BorderStyle = BorderStyle.None, Width = bmp.Width, Height = bmp.Height, BackColor = Color.White };
            panel.Paint += delegate (object s, PaintEventArgs e2)
            {
                // The filled width is the used share, not the free one: 25 percent free fills 75
                // percent of 156, which is 117 pixels.
                int fillCount = GetPercentageValue(bmp.Width, 100F - percentage);

                // The first SetParameters and DrawBackground pair paints the full-width track; the
                // second paints the fill over fillCount pixels in the chosen state. The renderer
                // is shared static state and keeps the last parameters set here.
                Utils.ProgressVisualStyleRenderer.SetParameters("ProgressBar", 11, 2);
                Utils.ProgressVisualStyleRenderer.DrawBackground(e2.Graphics, new Rectangle(0, 0, bmp.Width, bmp.Height));

                Utils.ProgressVisualStyleRenderer.SetParameters("ProgressBar", 5, colorID);
                Utils.ProgressVisualStyleRenderer.DrawBackground(e2.Graphics, new Rectangle(0, 0, fillCount, bmp.Height));
            };

            panel.DrawToBitmap(bmp, new Rectangle(0, 0, bmp.Width, bmp.Height));
            // The finished bitmap does not depend on the panel, so the panel can be disposed
            // before returning.
            panel.Dispose();

            return bmp;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static int GetPercentageValue(double value, float percentage)
        {
            // The cast truncates toward zero, so 99.9 becomes 99.
            return (int)(value * percentage / 100.0);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        static float GetPercentage(double value, double maxValue)
        {
            // A zero maximum returns 0 instead of dividing; nothing clamps the result, so a value
            // above the maximum gives more than 100.
            if (maxValue == 0) return 0;
            return (float)(value * 100.0 / maxValue);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsImage(string pathOrName)
        {
            // The lowercased extension gets a trailing ";" so the substring test matches whole
            // list entries: ".mp" becomes ".mp;", which is not inside ".mp3;". A name with no
            // extension becomes just ";", which every list contains, so it is rejected explicitly.
            string extension = Path.GetExtension(pathOrName).ToLower() + ";";
            return extension != ";" && IMAGES_EXTENSIONS.Contains(extension);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsVideo(string pathOrName)
        {
            // Applies the same whole-entry test as IsImage to the video list.
            string extension = Path.GetExtension(pathOrName).ToLower() + ";";
            return extension != ";" && VIDEOS_EXTENSIONS.Contains(extension);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsAudio(string pathOrName)
        {
            string extension = Path.GetExtension(pathOrName).ToLower() + ";";
            // Applies the same whole-entry test to the audio list.
            return extension != ";" && AUDIOS_EXTENSIONS.Contains(extension);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool IsSubtitle(string pathOrName)
        {
            string extension = Path.GetExtension(pathOrName).ToLower() + ";";
            // Applies the same whole-entry test to the subtitle list, which includes ".txt".
            return extension != ";" && SUBTITLES_EXTENSIONS.Contains(extension);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static bool CanStream(string pathOrName)
        {
            string extension = Path.GetExtension(pathOrName).ToLower() + ";";
            // True when the extension is in any of the four lists, so images and subtitles count
            // here as well as video and audio.
            return extension != ";" && (VIDEOS_EXTENSIONS.Contains(extension) || AUDIOS_EXTENSIONS.Contains(extension) || SUBTITLES_EXTENSIONS.Contains(extension) || IMAGES_EXTENSIONS.Contains(extension));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static Size GetImageDimension(string filePath)
        {
            try
            {
                // The image is loaded only to read its size and then disposed; any failure gives
                // 0x0, which callers must read as unknown.
                var img = XSystem.Drawing.Utils.LoadImage(filePath);
                var size = img.Size;

                img.Dispose();
                return size;
            }
            catch (Exception) { }

            return new Size(0, 0);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static void Unzip(string filePath, string targetDirPath)
        {
            // The target is created when it is missing, and its full path gets a trailing
            // separator so that the prefix check below cannot match a sibling folder such as
            // "out2" when the target is "out".
            if (!Directory.Exists(targetDirPath))
                Directory.CreateDirectory(targetDirPath);
            string targetFullPath = Path.GetFullPath(targetDirPath);
            if (!targetFullPath.EndsWith(Path.DirectorySeparatorChar.ToString()))
                targetFullPath += Path.DirectorySeparatorChar;
            using (ZipInputStream zipInputStream = new ZipInputStream(File.OpenRead(filePath)))
            {
                ZipEntry theEntry;
                while ((theEntry = zipInputStream.GetNextEntry()) != null)
                {
                    Console.WriteLine(theEntry.Name);
                    string directoryName = Path.GetDirectoryName(theEntry.Name);
                    string fileName = Path.GetFileName(theEntry.Name);
                    // Each entry is resolved to an absolute path, and entries that land outside
                    // the target, such as "../x.txt", are skipped; the second condition lets
                    // through an entry that resolves to the target directory itself.
                    string entryFullPath = Path.GetFullPath(Path.Combine(targetDirPath, theEntry.Name));
                    if (!entryFullPath.StartsWith(targetFullPath, StringComparison.OrdinalIgnoreCase)
                        && !string.Equals(entryFullPath + Path.DirectorySeparatorChar, targetFullPath, StringComparison.OrdinalIgnoreCase))
                        continue;
                    if (directoryName.Length > 0)
                    {
                        // The entry's directories are created under targetDirPath before its file
                        // is written.
                        Directory.CreateDirectory(Path.Combine(targetDirPath, directoryName));
                    }
                    // Directory entries have an empty file name, so they only create folders.
                    if (fileName != string.Empty)
                    {
                        using (FileStream streamWriter = File.Create(entryFullPath))
                        {

                            // Copies the current entry in 2048-byte chunks; Read returns 0 at the
                            // end of this entry, and GetNextEntry then moves to the next one.
                            int size = 2048;
                            byte[] data = new byte[2048];
                            while (true)
                            {
                                size = zipInputStream.Read(data, 0, data.Length);
                                if (size > 0)
                                {
                                    streamWriter.Write(data, 0, size);
                                }
                                else
                                {
                                    break;
                                }
                            }
                        }
                    }
                }
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static string GetShortcutTargetFile(string shortcutFilename)
        {
            try
            {
                // The ShellLink object is loaded as a file through IPersistFile in read mode (0),
                // then read through IShellLinkW to get its target into a MAX_PATH buffer with no
                // GetPath flags. Any failure is logged, and null is returned.
                ShellLink link = new ShellLink();
                ((IPersistFile)link).Load(shortcutFilename, 0u);

                StringBuilder sb = new StringBuilder(MAX_PATH);

                WIN32_FIND_DATAW wfd = new WIN32_FIND_DATAW();
                ((IShellLinkW)link).GetPath(sb, sb.Capacity, out wfd, 0);

                return sb.ToString();
            }
            catch (Exception ex)
            {
                CoreTools.WriteError(ex);
            }
            return null;
        }

        /// <summary>
        /// ComImport with a Guid makes "new ShellLink()" create that COM object; it has no members
        /// because it is used only through the interfaces below.
        /// </summary>
        [ComImport, Guid("00021401-0000-0000-C000-000000000046")]
        class ShellLink
        {
        }

        /// <summary>
        /// These interfaces are IUnknown-based, so their method order must match the COM vtable;
        /// reordering members would make calls reach the wrong slot.
        /// </summary>
        [ComImport, Guid("0000010c-0000-0000-c000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IPersist
        {
            [MethodImpl(MethodImplOptions.PreserveSig)]
            void GetClassID(out Guid pClassID);
        }

        [ComImport, Guid("0000010b-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IPersistFile : IPersist
        {
            /// <summary>
            /// GetClassID is declared again with new because a COM interop interface does not take
            /// vtable slots from its base, and this slot has to come first.
            /// </summary>
            new void GetClassID(out Guid pClassID);
            [MethodImpl(MethodImplOptions.PreserveSig)]
            int IsDirty();
            [MethodImpl(MethodImplOptions.PreserveSig)]
            void Load([In, MarshalAs(UnmanagedType.LPWStr)] string pszFileName, uint dwMode);
            [MethodImpl(MethodImplOptions.PreserveSig)]
            void Save([In, MarshalAs(UnmanagedType.LPWStr)] string pszFileName, [In, MarshalAs(UnmanagedType.Bool)] bool fRemember);
            [MethodImpl(MethodImplOptions.PreserveSig)]
            void SaveCompleted([In, MarshalAs(UnmanagedType.LPWStr)] string pszFileName);
            [MethodImpl(MethodImplOptions.PreserveSig)]
            void GetCurFile([In, MarshalAs(UnmanagedType.LPWStr)] string ppszFileName);
        }
        /// <summary>
        /// Methods are listed in vtable order; GetPath is the only one called in this file.
        /// </summary>
        [ComImport, Guid("000214F9-0000-0000-C000-000000000046"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        interface IShellLinkW
        {
            void GetPath([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszFile, int cchMaxPath, out WIN32_FIND_DATAW pfd, SLGP_FLAGS fFlags);
            void GetIDList(out IntPtr ppidl);
            void SetIDList(IntPtr pidl);
            void GetDescription([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszName, int cchMaxName);
            void SetDescription([MarshalAs(UnmanagedType.LPWStr)] string pszName);
            void GetWorkingDirectory([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszDir, int cchMaxPath);
            void SetWorkingDirectory([MarshalAs(UnmanagedType.LPWStr)] string pszDir);
            void GetArguments([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszArgs, int cchMaxPath);
            void SetArguments([MarshalAs(UnmanagedType.LPWStr)] string pszArgs);
            void GetHotkey(out short pwHotkey);
            void SetHotkey(short wHotkey);
            void GetShowCmd(out int piShowCmd);
            void SetShowCmd(int iShowCmd);
            void GetIconLocation([Out, MarshalAs(UnmanagedType.LPWStr)] StringBuilder pszIconPath, int cchIconPath, out int piIcon);
            void SetIconLocation([MarshalAs(UnmanagedType.LPWStr)] string pszIconPath, int iIcon);
            void SetRelativePath([MarshalAs(UnmanagedType.LPWStr)] string pszPathRel, int dwReserved);
            void Resolve(IntPtr hwnd, SLR_FLAGS fFlags);
            void SetPath([MarshalAs(UnmanagedType.LPWStr)] string pszFile);
        }
        /// <summary>
        /// The fields mirror the native find-data layout, with each FILETIME as a 64-bit long;
        /// GetPath fills this struct.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Auto)]
        struct WIN32_FIND_DATAW
        {
            public uint dwFileAttributes;
            public long ftCreationTime;
            public long ftLastAccessTime;
            public long ftLastWriteTime;
            public uint nFileSizeHigh;
            public uint nFileSizeLow;
            public uint dwReserved0;
            public uint dwReserved1;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = MAX_PATH)]
            public string cFileName;
            [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 14)]
            public string cAlternateFileName;
        }
        /// <summary>
        /// Flag values for GetPath; the call in this file passes 0, which sets none of them.
        /// </summary>
        [Flags]
        enum SLGP_FLAGS
        {
            SLGP_SHORTPATH = 0x1,
            SLGP_UNCPRIORITY = 0x2,
            SLGP_RAWPATH = 0x4
        }
        [Flags]
        enum SLR_FLAGS
        {
            SLR_NO_UI = 0x1,
            SLR_ANY_MATCH = 0x2,
            SLR_UPDATE = 0x4,
            SLR_NOUPDATE = 0x8,
            SLR_NOSEARCH = 0x10,
            SLR_NOTRACK = 0x20,
            SLR_NOLINKINFO = 0x40,
            SLR_INVOKE_MSI = 0x80
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static FileInfo FindPathWithANotExistsName(FileInfo fi)
        {
            // For files, tries numbered names up to "(1000)".
            return (FileInfo)FindPathWithANotExistsName(fi, 1000, false);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        internal static FileSystemInfo FindPathWithANotExistsName(FileSystemInfo fsi, int maxCount, bool isDirectory)
        {
            // Only files are handled; asking for a directory throws.
            if (isDirectory)
                throw new NotImplementedException();

            var dirPath = ((FileInfo)fsi).DirectoryName;

            IntHolder holder;

            // Every search in a directory shares one holder, whose Count is how many searches are
            // using it; the finally block lowers it and removes the entry when it reaches zero.
            lock (PathSearchLockingObject)
            {
                if (!SEARCHING_FULL_PATHS.TryGetValue(dirPath, out holder))
                    holder = SEARCHING_FULL_PATHS[dirPath] = new IntHolder();
                holder.Count += 1;
            }

            try
            {
                var name = Path.GetFileNameWithoutExtension(fsi.Name);
                var extension = fsi.Extension;

                // Locking the holder makes searches in the same directory run one at a time, so
                // two callers cannot both find and claim the same free name.
                lock (holder)
                {
                    // Tries "name (2).ext", "name (3).ext" and so on up to maxCount: for
                    // "report.txt" with "report (2).txt" present, the result is "report (3).txt".
                    for (int f = 2; f <= maxCount; f++)
                    {
                        var candidate = new FileInfo(Path.Combine(dirPath, $"{name} ({f}){extension}"));

                        if (!candidate.Exists)
                        {
                            try
                            {
                                // Creating an empty file claims the name before the lock is
                                // released; a failure to create it is ignored, and the candidate
                                // is returned anyway.
                                candidate.Create().Close();
                            }
                            catch (Exception) { }

                            return candidate;
                        }
                    }

                    // Once the numbered names run out, up to 100 attempts use the current DateTime
                    // ticks, with a 10 ms sleep between tries so the number changes; if every one
                    // exists, the method returns null.
                    for (int f = 0; f < 100; f++)
                    {
                        if (f > 0)
                            Thread.Sleep(10);
                        var ticks = DateTime.Now.Ticks;
                        var candidate = new FileInfo(Path.Combine(dirPath, $"{name} ({ticks}){extension}"));

                        if (!candidate.Exists)
                        {
                            try
                            {
                                candidate.Create().Close();
                            }
                            catch (Exception) { }

                            return candidate;
                        }
                    }
                }
            }
            finally
            {
                lock (PathSearchLockingObject)
                {
                    holder.Count -= 1;

                    if (holder.Count == 0)
                        SEARCHING_FULL_PATHS.Remove(dirPath);
                }
            }

            return null;
        }

        /// <summary>
        /// The capacity given to each per-size icon dictionary.
        /// </summary>
        const int MAX_COUNT = 500;

        static Dictionary<IconsSizes, LimitedDictionary<string, Bitmap>> CachedIcons = new Dictionary<IconsSizes, LimitedDictionary<string, Bitmap>>();

        /// <summary>
        /// Every entry, the last one included, ends with ";", which the whole-entry substring test
        /// depends on.
        /// </summary>
        const string IMAGES_EXTENSIONS = ".png;.gif;.jpg;.jpeg;.bmp;";
        const string VIDEOS_EXTENSIONS = ".mpeg;.mpg;.3gp;.flv;.avi;.mp4;.m4v;.mkv;.wmv;";
        const string AUDIOS_EXTENSIONS = ".mp3;.m4a;.aac;.amr;.wav;.ogg;.wma;";
        const string SUBTITLES_EXTENSIONS = ".ssa;.ass;.smi;.srt;.txt;.sub;.mpl;.psb;";

        /// <summary>
        /// The lock object GetBitmap uses.
        /// </summary>
        private static string lockable = "";

        /// <summary>
        /// Read-only mode value, equal to the 0u passed to Load.
        /// </summary>
        const uint STGM_READ = 0x00000000;
        const int MAX_PATH = 260;

        /// <summary>
        /// Fully transparent black; IconToBitmap compares sampled pixels against it.
        /// </summary>
        private static Color BLANK_COLOR = Color.FromArgb(0, 0, 0, 0);

        /// <summary>
        /// A reference box for the per-directory count, so it can be changed in place and also
        /// serve as the lock for that directory.
        /// </summary>
        public class IntHolder
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            public IntHolder()
            {
            }

            public int Count
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get;

                [MethodImpl(MethodImplOptions.NoInlining)]
                set;
            }
        }

        /// <summary>
        /// Guards SEARCHING_FULL_PATHS and every change to a holder's Count.
        /// </summary>
        internal static object PathSearchLockingObject = "";

        /// <summary>
        /// Keys ignore case, so "C:\Dir" and "c:\dir" share one holder.
        /// </summary>
        internal static Dictionary<string, IntHolder> SEARCHING_FULL_PATHS = new Dictionary<string, IntHolder>(StringComparer.OrdinalIgnoreCase);
    }
}
