using System.IO;
using System.Windows.Forms;

namespace RenroVik  {
      ///<summary>
      ///This class represents an Icon on the TopBar of the main application.
      ///</summary>
      public class TopBarIcon  {

            private string _path;
        private bool _isDirectory;
        private FileSystemInfo _fileSystemInfo;


        public string Path
        {
            get
            {
                return _path;
            }
            set
            {
                _path = value;
            }

        }

        public bool IsDirectory
        {
            get {
                return this._isDirectory;
            }
            set {
                this._isDirectory = value;
            }
        }

        public FileSystemInfo FileSystemInfo
        {
            get {
                return this._fileSystemInfo;
            }
            set {
                this._fileSystemInfo = value;
            }
        }

        /// <summary>
        /// Returns Path only while FileSystemInfo is null; once FileSystemInfo is set, Path no
        /// longer affects the result.
        /// </summary>
        public string GetFullName() {
            if(FileSystemInfo == null) {
                return Path;
            }
            else {
                // The cast makes the call bind to FileSystemInfoEx's own FullName rather than the
                // member seen through a FileSystemInfo reference.
                if(FileSystemInfo is XSystem.IO.FileSystemInfoEx) {
                    return ( (XSystem.IO.FileSystemInfoEx)FileSystemInfo ).FullName;
                }
                else {
                    return FileSystemInfo.FullName;
                }
            }
        }
    }//class
}//ns
