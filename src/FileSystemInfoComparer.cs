/*
 * Orders file system entries by name using StringLogicalComparer; a null sorts before any entry,
 * and two nulls are equal.
 */
using System.Collections.Generic;
using System.IO;

namespace RenroVik {
    public class FileSystemInfoComparer : IComparer<FileSystemInfo> {

        public int Compare(FileSystemInfo x, FileSystemInfo y) {
            if (x == null && y == null) {
                return 0;
            }
            if (x == null) {
                return -1;
            }
            if (y == null) {
                return 1;
            }
            return StringLogicalComparer.Compare(x.Name, y.Name, false);
        }
    }
}
