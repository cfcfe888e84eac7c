// Stand-in for the XSystem.IO library's FileSystemInfoEx: a file or folder together with its shell item id (PIDL).
// FullName, Extension and Attributes are FileSystemInfo's own, read from the real file system.
using System.IO;

namespace XSystem.IO
{
    public class FileSystemInfoEx : FileSystemInfo
    {
        private PIDL pidl;

        public FileSystemInfoEx(string path)
        {
            this.OriginalPath = path;
            this.FullPath = Path.GetFullPath(path);
        }

        public override string Name
        {
            get
            {
                string name = Path.GetFileName(this.FullPath.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
                return name.Length > 0 ? name : this.FullPath;
            }
        }

        public override bool Exists
        {
            get
            {
                return File.Exists(this.FullPath) || Directory.Exists(this.FullPath);
            }
        }

        public PIDL PIDL
        {
            get
            {
                if (this.pidl == null)
                {
                    this.pidl = new PIDL(this.FullPath);
                }
                return this.pidl;
            }
        }

        public override void Delete()
        {
            if (Directory.Exists(this.FullPath))
            {
                Directory.Delete(this.FullPath);
            }
            else
            {
                File.Delete(this.FullPath);
            }
        }

        /// <summary>
        /// Returns null when nothing exists at the path.
        /// </summary>
        public static PIDL PathToPIDL(string path)
        {
            string fullPath = Path.GetFullPath(path);
            if (!File.Exists(fullPath) && !Directory.Exists(fullPath))
            {
                return null;
            }
            return new PIDL(fullPath);
        }
    }
}
